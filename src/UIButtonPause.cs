/*
 * Toggles a pause state that swaps the pause and play icons, sets Time.timeScale to 0 or 1 and
 * copies the state to GameManager.Paused. Disabling the button blocks toggling, and pausing the
 * application pauses the game automatically unless an AdMobWrapper ad is current.
 */
using UnityEngine;

public class UIButtonPause : MonoBehaviour
{
    [HideInInspector] public bool isPaused;
    bool disabled;

    public GameObject btnMenu;
    public GameObject imgPause;
    public GameObject imgPlay;

    void Awake()
    {
        imgPause.SetActive(true);
        imgPlay.SetActive(false);
        btnMenu.SetActive(false);
    }

    public void TogglePause()
    {
        // While disabled, every toggle is ignored, including the automatic one from
        // OnApplicationPause.
        if (disabled)
        {
            return;
        }

        isPaused = !isPaused;

        imgPause.SetActive(!isPaused);
        imgPlay.SetActive(isPaused);
        Time.timeScale = isPaused ? 0 : 1;

        GameManager.Paused = isPaused;
    }

    public void DisablePauseButton()
    {
        disabled = true;
        imgPause.SetActive(false);
    }

    public void EnablePauseButton()
    {
        disabled = false;
        imgPause.SetActive(true);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // This only ever pauses, never resumes, and only when neither an interstitial nor a banner
        // from AdMobWrapper is current.
        if (pauseStatus
            && ! isPaused
            && ! AdMobWrapper.currentInterstitialShowing
            && AdMobWrapper.currentBanner == null)
        {
            TogglePause();
        }
    }

    void OnEnable()
    {
        SyncButton();
    }
    
    /// <summary>
    /// Redraws the icons from isPaused without changing time, so the button matches the state after
    /// being re-enabled.
    /// </summary>
    public void SyncButton()
    {
        imgPause.SetActive(!isPaused);
        imgPlay.SetActive(isPaused);
    }
}
