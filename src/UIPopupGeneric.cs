using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One popup for both kinds: an OK message or a Yes/No question. Title and message are given in
/// English and shown localised; a button hides the popup and runs its callback once.
/// </summary>
public class UIPopupGeneric : MonoBehaviour
{
    public delegate void PopupCallback();

    public Text titleLabel;
    public Text messageLabel;
    public GameObject okayButton;
    public GameObject yesButton;
    public GameObject noButton;

    PopupCallback okayCallback;
    PopupCallback yesCallback;
    PopupCallback noCallback;

    public void PopupOkay(string title, string message, PopupCallback callback)
    {
        okayCallback = callback;
        Show(title, message, true);
    }

    public void PopupConfirm(string title, string message, PopupCallback yes, PopupCallback no)
    {
        yesCallback = yes;
        noCallback = no;
        Show(title, message, false);
    }

    public void Okay()
    {
        Close(okayCallback);
    }

    public void Yes()
    {
        Close(yesCallback);
    }

    public void No()
    {
        Close(noCallback);
    }

    void Show(string title, string message, bool okay)
    {
        titleLabel.text = Localisation.GetLocalisedString(title);
        messageLabel.text = Localisation.GetLocalisedString(message);
        okayButton.SetActive(okay);
        yesButton.SetActive(!okay);
        noButton.SetActive(!okay);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears every callback first, so a second press runs nothing.
    /// </summary>
    void Close(PopupCallback callback)
    {
        okayCallback = yesCallback = noCallback = null;
        gameObject.SetActive(false);

        if (callback != null)
        {
            callback();
        }
    }
}
