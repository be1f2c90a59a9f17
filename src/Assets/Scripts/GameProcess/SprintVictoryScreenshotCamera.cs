/*
 * Captures a victory screenshot from a dedicated camera, shows it in a preview UI, and shares or
 * deletes it on request. Start must run first because it builds the handler that every later call
 * uses. ShareScreenshot passes on the win flag last set by ActivateVictoryCamera or
 * DoTakeScreenshot.
 */
using System.Collections;
using UnityEngine;

public class SprintVictoryScreenshotCamera : MonoBehaviour
{
    [Header("References")]
    public ScoreManager scoreMan;
    public Camera thisCamera;
    public VictoryCamera vicCamera;
    bool winValid=false;

    [Header("Screenshot variables")]
    public VictorySSPreview previewScreenshotUI;

    ScreenshotTakerHandler _screenShotHandler;
    public int screenshotWidth = 128;
    public int screenshotHeight = 128;
    
    void Start()
    {
        _screenShotHandler = new ScreenshotTakerHandler(thisCamera, ScreenShotTypes.Victory);
    }

    public void ActivateVictoryCamera(bool didWin)
    {
        vicCamera.Activate(didWin);
        winValid = didWin;
    }

    public void DoTakeScreenshot(bool didWin)
    {
        StartCoroutine(TakeScreenshot());
        winValid = didWin;
    }

    /// <summary>
    /// Waits for the handler's capture before asking for its image, so the preview is filled only
    /// after the capture yields back.
    /// </summary>
    IEnumerator TakeScreenshot()
    {
        yield return _screenShotHandler.TakeScreenShot();
        previewScreenshotUI.ShowScreenshot(_screenShotHandler.GetScreenShot());
    }

    public void ShareScreenshot()
    {
        _screenShotHandler.ShareScreenShot(winValid);
    }

    public void ClearScreenshot()
    {
        _screenShotHandler.DeleteScreenShot();
    }
}
