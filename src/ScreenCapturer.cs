/*
 * Captures one camera frame into a texture on request. CaptureScreen stores the callback and sets
 * a flag. The next OnPostRender then starts a coroutine that waits for the end of the frame and
 * renders the camera into a screen-sized render texture. It reads that into an RGB texture and
 * passes it to the callback.
 */
using UnityEngine;
using System.Collections;

public class ScreenCapturer : MonoBehaviour
{
    private SocialHandler.ScreenshotReciever Reciever;
    private bool capture = false;

    void OnPostRender()
    {
        if (capture)
        {
            StartCoroutine(ReadPixels());
            // The flag is cleared at once, so each request starts only one capture.
            capture = false;
        }
    }

    public void CaptureScreen(SocialHandler.ScreenshotReciever Reciever)
    {
        this.Reciever = Reciever;
        capture = true;
    }

    IEnumerator ReadPixels()
    {
        yield return new WaitForEndOfFrame();

        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        camera.targetTexture = rt;
        camera.Render();

        RenderTexture.active = rt;

        Texture2D image = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        image.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);

        // The camera and the active target are reset before the temporary render texture is
        // destroyed.
        camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        Reciever(image);
    }
}
