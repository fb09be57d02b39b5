using UnityEngine;
using UnityEngine.UI;

public class IconChanger : MonoBehaviour
{
    public Sprite androidReplacementImage;
    private void Start()
    {
        GameObject g = gameObject;
        Image s = g.GetComponent<Image>();
        s.sprite = androidReplacementImage;
    }
}
