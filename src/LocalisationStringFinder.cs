using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows EnglishVersion in the chosen language on this object's Text, in the font that draws it.
/// </summary>
public class LocalisationStringFinder : MonoBehaviour
{
    public string EnglishVersion;

    private Text label;

    void Start()
    {
        LocaliseLabel();
    }

    /// <summary>
    /// May be called before this object's Awake (GameManager.Awake does), so the Text is looked
    /// up here. A font that GameManager has not set yet is left as it is.
    /// </summary>
    public void LocaliseLabel()
    {
        if (!label)
        {
            label = GetComponent<Text>();
        }

        label.text = Localisation.GetLocalisedString(EnglishVersion);

        Font font = GameManager.StandardFont;

        switch (GameManager.Language)
        {
            case Localisation.Lang.Thai:
                font = GameManager.ThaiFont;
                break;
            case Localisation.Lang.Arabic:
            case Localisation.Lang.Chinese:
            case Localisation.Lang.TradititionalChinese:
            case Localisation.Lang.Japanese:
            case Localisation.Lang.Korean:
            case Localisation.Lang.Russian:
                font = GameManager.ExtendedFont;
                break;
        }

        if (font)
        {
            label.font = font;
        }
    }
}
