/*
 * Connects to Google Play Games, opens leaderboards, submits scores and shares a screenshot with a
 * score message. A screenshot can be asked for at once or after a countdown.
 * TriggerScreenshotCountdown loads screenshotTriggerTime, and Update counts it down. Once it drops
 * below zero, Update asks the ScreenCapturer for a frame, which comes back through
 * RecieveScreenshot. SubmitScore stores the last score for that message, which is shared along
 * with GameManager's high score.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames;

public class SocialHandler : MonoBehaviour
{

    public string leaderboardID_iOS = "Highscore";
    public ScreenCapturer screenCapturer;
    public float screenshotTriggerTime = 0.0f;

    bool authenticated = false;
    Texture2D screenshot;
    float triggerCounter = 0;
    internal int lastScore = 0;

    #region android

    void Start()
    {
		StartCoroutine(ConnectToGoogle());
    }

    IEnumerator ConnectToGoogle()
    {
        // Yielding null makes activation and sign-in happen one frame after Start.
        yield return null;
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) =>
        {
            Debug.Log("Google play authentication success = " + success);
        });
    }
    
    #endregion

    void Update()
    {
        // The counter fires once, on the frame it first goes negative, then rests at 0. With a
        // trigger time of 1.5 the shot is taken about 1.5 s later, and with a trigger time of 0 it
        // never fires.
        if (triggerCounter < 0f)
        {
            RequestScreenshot();
            triggerCounter = 0f;
        }
        else if (triggerCounter > 0f)
        {
            triggerCounter -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Stores the outcome of a sign-in attempt in authenticated.
    /// </summary>
    void ProcessAuthentication(bool success)
    {
        if (success)
        {
            authenticated = true;
            Debug.Log("Authenticated with GameCenter");
        }
        else
        {
            Debug.Log("Failed to authenticate with GameCenter");
            authenticated = false;
        }
    }

    public void OpenLeaderboards()
    {
        Debug.Log("OpenLeaderboards()");
        // If the user is signed in, the Play Games leaderboard opens directly; otherwise sign-in
        // runs first, and the general leaderboard UI opens on success.
        if (Social.localUser.authenticated)
        {
            Debug.Log("User authenticated");
            PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
        }
        else
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    Debug.Log("Login Worked");
                    Social.ShowLeaderboardUI();
                }
                else
                {
                    Debug.Log("Authentication failed.");
                }
            });
        }
    }

    public void SubmitScore(int score)
    {
        // The score is stored before reporting, so the share text uses it whatever the report
        // result is.
        lastScore = score;
        Social.ReportScore(score, "YOUR_LEADERBOARD_ID", (bool success) =>
        {
            Debug.Log("Score successfully submitted = " + success);
        });
    }

    public void TriggerScreenshotCountdown()
    {
        triggerCounter = screenshotTriggerTime;
    }

    public void RequestScreenshot()
    {
        screenCapturer.CaptureScreen(RecieveScreenshot);        
    }

    public void RecieveScreenshot(Texture2D image)
    {
        SPShareUtility.ShareMedia("Bouncy Bits", "I bounced over " + lastScore + " bits. My top is " + GameManager.HiScore + "! #bouncybits", image);
        Debug.Log("I bounced over " + lastScore + " bits. My top is " + GameManager.HiScore + "! #bouncybits");
    }

    IEnumerator CaptureScreenshot()
    {
        yield return new WaitForEndOfFrame();

        Application.CaptureScreenshot(Application.persistentDataPath + "/screenshot.png");

        // LoadImage resizes the texture to the decoded image, so the 4x4 size does not matter.
        Texture2D image = new Texture2D(4, 4);

        System.IO.FileStream fs = new System.IO.FileStream(Application.persistentDataPath + "/screenshot.png", System.IO.FileMode.Open, System.IO.FileAccess.Read);
        byte[] imageData = new byte[fs.Length];
        fs.Read(imageData, 0, (int)fs.Length);

        image.LoadImage(imageData);

        SPShareUtility.ShareMedia("Bouncy Bits", "I bounced over " + lastScore + " bits. My top is " + GameManager.HiScore + "! #bouncybits", image);
        Debug.Log("I bounced over " + lastScore + " bits. My top is " + GameManager.HiScore + "! #bouncybits");
    }

    /// <summary>
    /// The callback type ScreenCapturer uses to hand back the captured texture.
    /// </summary>
    public delegate void ScreenshotReciever(Texture2D shot);
}
