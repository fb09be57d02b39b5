/*
 * Snaps the character select scroll view to this button, using the button's anchored x position.
 */
using UnityEngine;

public class CharacterButton : MonoBehaviour
{

    public void Clicked()
    {
        if (!rt)
        {
            rt = GetComponent<RectTransform>();
        }
        GameObject.Find("CharacterSelectScrollView").GetComponent<UIScrollViewSnap>().TapSnapPos = -(rt.anchoredPosition.x - 400);
    }

    private RectTransform rt;

}
