/*
 * Drives a two-state screenshot flow on the victory screen. EnableSSCameraMode opens the capture
 * view with the active sprint's city name and the current race time. TakeScreenshot asks the
 * victory camera to capture, and ShowScreenshot swaps to the preview showing the returned texture.
 * Sharing goes through the same camera, and OfferDoubleRewardPanel forwards to the game-over
 * victory panel's double-reward check.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VictorySSPreview : MonoBehaviour
{
    //Screenshot frame
    public SprintVictoryScreenshotCamera victorySSCam;

    [Space]
    public GameObject takeSSObj;

    public GameObject ssPreviewObj;
    public RawImage screenshotPreviewImage;
    public TextMeshProUGUI sprintNameText;
    public TextMeshProUGUI sprintTimeText;

    public void EnableSSCameraMode()
    {
        this.gameObject.SetActive(true);
        takeSSObj.SetActive(true);
        ssPreviewObj.SetActive(false);

        //always sprint here
        sprintNameText.text = SpeedwayGameManager.Instance.eventsMan.activeSprintData.FullCityName;
        sprintTimeText.text = SpeedwayTime.FloatToTimeString(SprintGameplayManager.Instance.ScoreMan.CurrentTime);
    }

    public void ShowScreenshot(Texture2D screenshot)
    {
        screenshotPreviewImage.texture = screenshot;

        ssPreviewObj.SetActive(true);
        takeSSObj.SetActive(false);
    }

    public void TakeScreenshot()
    {
        victorySSCam.DoTakeScreenshot(true);
    }

    public void ShareScreenshot()
    {
        victorySSCam.ShareScreenshot();
    }

    public void OfferDoubleRewardPanel()
    {
        SprintGameplayManager.Instance.gameOverUI.VictoryPanel.CheckForDoubeRewardsAD();
    }
}
