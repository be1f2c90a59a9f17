/*
 * Backs a developer panel that release builds hide. Its buttons open and close the panel, wipe
 * saved data and reset onboarding or the game, advance the day and grant currency. Both resets
 * clear and save StickPlayerPrefs, set onboarding state on SpeedwayGameManager, relaunch settings
 * and start DoLighterReset as a coroutine.
 */
using UnityEngine;
using TMPro;

public class DevOptions : MonoBehaviour
{
    [SerializeField]
    private GameObject _devOptionsParent;

    [SerializeField]
    private GameObject _devPanel;

    [SerializeField]
    private TextMeshProUGUI _inEditorVideoEncodingLabel;

    private void Start()
    {
        if (BuildInfo.IsReleaseBuild)
        {
            _devOptionsParent.SetActive(false);
        }
        else
        {
            _devOptionsParent.SetActive(true);
            setInEditorVideoEncodingText();
        }
    }

    public void OpenCloseDev()
    { 
        if(_devPanel.activeSelf)
        {
            _devPanel.SetActive(false);
        }
        else
        {
            _devPanel.SetActive(true);
        }
    }

    public void SkipToEndOfOnBoarding()
    {
        StickPlayerPrefs.DeleteAll();
        StickPlayerPrefs.Save(true, true);

        // Unlike ResetDataAndGame, this always turns onboarding on and sets its dev state to
        // OnBoarding_Completed.
        SpeedwayGameManager.Instance.onBoardingMan.doOnboarding = true;
        SpeedwayGameManager.Instance.onBoardingMan.devOBState = OnBoardingProgress.OnBoarding_Completed;

        SpeedwayGameManager.Instance.settingsMan.LaunchSettings();

        // The coroutine runs on this component, so it stops if this object is disabled or
        // destroyed first.
        StartCoroutine(SpeedwayGameManager.Instance.DoLighterReset());
    }

    public void ResetDataAndGame()
    {
        StickPlayerPrefs.DeleteAll();
        StickPlayerPrefs.Save(true, true);

        // Onboarding restarts from player profile setup only if it was already switched on.
        if(SpeedwayGameManager.Instance.onBoardingMan.doOnboarding)
        {
            SpeedwayGameManager.Instance.onBoardingMan.devOBState = OnBoardingProgress.Player_Profile_Setup;

            SpeedwayGameManager.Instance.sceneMan.DoResetOnBoarding = true;
        }


        SpeedwayGameManager.Instance.settingsMan.LaunchSettings();

        StartCoroutine(SpeedwayGameManager.Instance.DoLighterReset());
    }

    public void ResetDayButton()
    {
        SpeedwayGameManager.Instance.TickOverDay();
    }

    public void GiveTokens()
    {
        // Adds 1000 hard currency, with both string arguments empty.
        SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.Hard_Currency, 1000, string.Empty, string.Empty);
    }

    public void ToggleInEditorVideoEncoding()
    {
    }

    private void setInEditorVideoEncodingText()
    {
        _inEditorVideoEncodingLabel.text = "In-Editor Video Encoding Enabled: " + StickSprintGameplayRecorder.Debug_DoInEditorVideoEncoding;
    }
}
