using UnityEngine;

public class SetCatagoryAudio : MonoBehaviour
{
    /// <summary>
    /// Plays no sound. It sets the Music category to full volume.
    /// </summary>
    public void Click()
    {
        AudioController.SetCategoryVolume("Music", 1f);
    }
}
