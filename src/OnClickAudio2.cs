/*
 * Click sets the Music category volume to 1, full volume.
 */
using UnityEngine;

public class OnClickAudio2 : MonoBehaviour
{
    public void Click()
    {
        AudioController.SetCategoryVolume("Music", 1f);
    }
}
