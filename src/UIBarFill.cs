using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar filled to value over max, with an optional "value/max" label.
/// </summary>
public class UIBarFill : MonoBehaviour
{
    public Image fillImage;
    public Text valueLabel;

    int maxValue;
    int value;

    public void SetMaxValue(int maxValue)
    {
        this.maxValue = maxValue;
        Refresh();
    }

    public void SetValue(int value)
    {
        this.value = value;
        Refresh();
    }

    void Refresh()
    {
        fillImage.fillAmount = maxValue == 0 ? 0f : (float)value / maxValue;

        if (valueLabel)
        {
            valueLabel.text = value + "/" + maxValue;
        }
    }
}
