using UnityEngine;
using UnityEngine.UI;

public class VersionNumber : MonoBehaviour
{

    void Awake()
    {
        // Fails at once with the object name when no Text component is attached, since the label
        // cannot be set otherwise.
        Text uiLabel = gameObject.GetComponent<Text>();

        // Do a null check to avoid errors
        if (uiLabel == null)
        {
            throw new UnityException("Could not find UILabel attached to GameObject '" + gameObject.name + "'");
        }

        // Set the text to the current version
        uiLabel.text = "v"+CurrentBundleVersion.version;
    }
}
