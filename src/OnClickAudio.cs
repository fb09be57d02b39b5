/*
 * Plays the audio entry with the configured id whenever Click is called.
 */
using UnityEngine;

public class OnClickAudio : MonoBehaviour 
{
    public string OnClickAudioId = string.Empty;

    public void Click()
    {
        AudioController.Play(OnClickAudioId);
    }
}
