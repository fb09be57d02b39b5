/*
 * On start, swaps the sibling Image's sprite for the assigned replacement sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconChanger : MonoBehaviour
{
    public Sprite androidReplacementImage;
    private void Start()
    {
        GetComponent<Image>().sprite = androidReplacementImage;
    }
}
