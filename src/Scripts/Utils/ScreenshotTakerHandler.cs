/*
 * Captures a square crop of what a given camera renders, saves it as a PNG in the temporary cache,
 * and can share or delete it. TakeScreenShot is a coroutine that waits for the end of the frame,
 * renders the camera into a temporary texture, crops it and writes the file. The screenshot type
 * picks both the crop adjustments and the file name. GetScreenShot, ShareScreenShot and
 * DeleteScreenShot work on that texture and file, so they come after a finished capture.
 */
using System.Collections;
using UnityEngine;
using System.IO;

public class ScreenshotTakerHandler
{
    private const string VictoryFileLocation = "/StickSprintVictoryScreenshot.png";
    private const string ProfileFileLocation = "/StickSprintProfileScreenshot.png";

    private Camera _screenShotCamera;

    private Texture2D _screenshot;

    private ScreenShotTypes _screenShotType;

    // Share Screnshot statics
    private const string ShareMessage = "Can you beat my time? Download #sticksprint now!";
    private const string ShareURL = "https://share.example/r/sprint/share/";

    public ScreenshotTakerHandler(Camera screenShotCamera, ScreenShotTypes screenShotType)
    {
        _screenShotCamera = screenShotCamera;
        _screenShotType = screenShotType;
    }

    public IEnumerator TakeScreenShot()
    {
        // The capture runs only after the frame ends, so this must be started as a coroutine.
        yield return new WaitForEndOfFrame();
        takeScreenShot();
    }

    private void takeScreenShot()
    {
        RenderTexture renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
        renderTexture.name = "ScreenshotTakerhandler";
        // The camera renders into the temporary texture, which is made active so ReadPixels reads
        // from it. All three are reset or released after the copy.
        _screenShotCamera.targetTexture = renderTexture;
        _screenShotCamera.Render();
        RenderTexture.active = renderTexture;

        const float targetRatio = 0.4864865f;
        const float targetBaseRatio = 0.5625f;

        // The crop starts as a square whose side is the screen width scaled by targetRatio. For
        // example, 1080x1920 has aspect 0.5625, so the side is (int)(1080 × 0.4864865 / 0.5625) =
        // 934, placed at x 73, y 493.
        int yOffset = Screen.width;
        int xOffset = yOffset;
        float screenshotAspectRatio = (float)Screen.width / Screen.height;

        if (screenshotAspectRatio > targetRatio)
        {
            float xScalar = targetRatio / screenshotAspectRatio;
            yOffset = (int)(yOffset * xScalar);
            xOffset = yOffset;
        }
        else
        {
            // For screens whose aspect is at or below targetRatio, the scale is the fixed
            // targetRatio / targetBaseRatio, about 0.865 of the width.
            float yScalar = targetRatio / targetBaseRatio;
            yOffset = (int)(yOffset * yScalar);
            xOffset = yOffset;
        }

        int xCord = (int)(Screen.width / 2f - xOffset / 2f);
        int yCord = (int)((Screen.height - yOffset) / 2f);

        if(_screenShotType == ScreenShotTypes.Profile)
        {
            // Profile shots move the crop and shrink it by fixed fractions of the screen size, so
            // the square becomes a rectangle.
            yCord = (int)(Screen.height / 2f - 0.11230469f * Screen.height);
            yOffset -= (int)(0.03173828f * Screen.height);
            xOffset -= (int)(0.05721831f * Screen.width);
            xCord += (int)(0.028609155f * Screen.width);
        }
        
        _screenshot = new Texture2D(xOffset, yOffset, TextureFormat.RGB24, false);
        _screenshot.ReadPixels(new Rect(xCord, yCord, xOffset, yOffset), 0, 0);
        _screenshot.Apply();
        
        RenderTexture.active = null;
        _screenShotCamera.targetTexture = null;
        RenderTexture.ReleaseTemporary(renderTexture);

        byte[] fileBytes = _screenshot.EncodeToPNG();
        // Overwrites any earlier file of the same type; the texture stays in memory for
        // GetScreenShot until DeleteScreenShot.
        File.WriteAllBytes(GetFileLocation(), fileBytes);   
    }

    public string GetFileLocation()
    {
        string filePath = string.Empty;

        string fileLocation = string.Empty;
        switch (_screenShotType)
        {
            case ScreenShotTypes.Profile:
                {
                    fileLocation = ProfileFileLocation;
                    break;
                }
            case ScreenShotTypes.Victory:
                {
                    fileLocation = VictoryFileLocation;
                    break;
                }
        }

        // The path is rebuilt on each call, so capture, share and delete all point to the same
        // file for this type.
        filePath = Application.temporaryCachePath + fileLocation;
        return filePath;
    }


    public Texture2D GetScreenShot()
    {
        return _screenshot;
    }

    public void ShareScreenShot(bool winValid)
    {
        // Shares the saved file, so a capture must have finished first; the share is logged as
        // Victory or Loss according to winValid.
        NativeSharePlugin.ShareContent(GetFileLocation(), string.Empty, ShareMessage, ShareURL);

        string result = "Victory";
        if (!winValid)
        {
            result = "Loss";
        }
        AnalyticsManager.Instance.LogEventWithParameters("Shared_Sprint", new System.Collections.Generic.Dictionary<string, string>()
        {
            { "SprintResult", result}
        }, true);
    }

    public void DeleteScreenShot()
    {
        // Frees the texture and removes the file if it exists.
        UnityEngine.Object.Destroy(_screenshot);
        
        if (File.Exists(GetFileLocation()))
        {
            File.Delete(GetFileLocation());
        }
    }
    
}
