/*
 * Drives the post-race UI: it listens for the race crash events, shows the crash, restart, sharing
 * and victory panels, and routes the menu, continue and restart buttons to the scene manager.
 * Start wires the button listeners, caches every child Button (inactive ones included) and then
 * calls SetupGameOverUI, which hides all panels, re-shows the HUD objects in
 * objectsToHideOnGameOver and makes every cached button interactable again. Pressing a menu,
 * continue or restart button disables all cached buttons so a second tap can't start another
 * transition, and ReturnButtons undoes that. The gachaFromGrind flag records that the restart
 * panels were hidden for the gacha flow, so CheckReturnToMapFromGacha knows whether to restore
 * them or leave for the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;
using TMPro;

public class GameOverUI : MonoBehaviour
{
	public GameObject restartHomePanel;
	[Header("UI References")]
	public Button[] allRestartButtons;
	public Button[] allMenuButtons;
	public Button[] allContinueButtons;
	/// <summary>
	/// Panels that the gacha and grind flows hide and show together.
	/// </summary>
	public GameObject[] allRestartPanels;
	public Button continueToMapButton;
	public GameObject missionCollectibleIndicatorObj;

	[SerializeField] private Button acceptResultsButton;
	[SerializeField] private Button acceptRewardsButton;
	[SerializeField] private GameObject victoryPanel;
	[SerializeField] private GameObject crashPanelsParentObj;
	[SerializeField][Tooltip("Reference to the sharing panel")] private GameObject sharingPanel;
	[SerializeField] private GameObject crashPanel;
	public GameObject crashRestartPanel;
	public GameObject crashRestartTimerPanel;
	public GameObject crashTryAgainPanel;


	[System.NonSerialized] public bool CanShowSharing = true;

	[Header("Sprint Completion UI")]
	public GachaUIPanel gachaUI; 
	/// <summary>
	/// True from HideRestartDuringGacha until SetupGameOverUI, CheckReturnToMapFromGacha,
	/// ReturnFromGrind or ReturnFromGacha clears it.
	/// </summary>
	private bool gachaFromGrind;
	
	public TextMeshProUGUI crashSpecialEventTimerText;

	public GameObject restartWithHeadstartObj;

	/// <summary>
	/// Every Button under this object, inactive ones included, cached in Start; it must be filled
	/// before SetupGameOverUI, DisableAllOtherButtons or ReturnButtons run.
	/// </summary>
	private Button[] buttons;

	[SerializeField] public SprintUIAnimationScript gachaCollectButtonAni;
	[SerializeField] private TokenTickUpAnimation tokenTickUpAni;
	[SerializeField] private SprintUIAnimationScript doubleSEVideoDoneAnimation;
	/// <summary>
	/// SetupGameOverUI turns these back on, while ShowRaceResults and OpenRestartPanel (used by the
	/// crash, victory and delayed gacha paths) turn them off.
	/// </summary>
	[SerializeField][Tooltip("List of objects that are hidden after the player crashes (in particular some elements of Game HUD")] private List<GameObject> objectsToHideOnGameOver = new List<GameObject>();

	/// <summary>
	/// Looks the component up on each access instead of caching it.
	/// </summary>
	public VictoryPanelUI VictoryPanel => victoryPanel.GetComponent<VictoryPanelUI>();
	

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the static race events from calling
	/// into a disabled UI and avoids a second subscription when it is re-enabled.
	/// </summary>
	private void OnEnable()
	{
		RaceStateManager.raceCrashed += OpenCrashPanel;
		RaceStateManager.raceCrashComplete += OpenCrashEndPanel;
	}

	private void OnDisable()
	{
		RaceStateManager.raceCrashed -= OpenCrashPanel;
		RaceStateManager.raceCrashComplete -= OpenCrashEndPanel;
	}

	private void Start ()
	{
		// During onboarding the menu buttons are hidden and get no listeners; otherwise a click
		// starts the return to the main menu and then locks every button, in the order the
		// listeners are added.
		for (int i = 0; i < allMenuButtons.Length; i++)
		{
			if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
			{
				if (allMenuButtons[i] != null)
					allMenuButtons[i].gameObject.SetActive(false);
			}
			else
			{
				if (allMenuButtons[i] != null)
				{
					allMenuButtons[i].gameObject.SetActive(true);
					allMenuButtons[i].onClick.AddListener(ReturnToMainMenu);
					allMenuButtons[i].onClick.AddListener(DisableAllOtherButtons);
				}
			}
		}	
		

		for (int i = 0; i < allContinueButtons.Length; i++)
		{
			if (allContinueButtons[i] != null)
				allContinueButtons[i].onClick.AddListener(RevealRewards);	
		}
		
		for (int i = 0; i < allRestartButtons.Length; i++)
		{
			if (allRestartButtons[i] != null)
			{
				allRestartButtons[i].onClick.AddListener(DisableAllOtherButtons);
				// Buttons are locked before the restart call, since both listeners run on the same
				// click.
				allRestartButtons[i].onClick.AddListener(SpeedwayGameManager.Instance.sceneMan.RestartRace);
			}
		}
		
		// Cached after the listeners are wired; SetupGameOverUI just below reads this array, so
		// this line has to come first.
		buttons = gameObject.GetComponentsInChildren<Button>(true);
		
		SetupGameOverUI();
	}

	public void SetupGameOverUI()
	{
		// Cancels any pending victory, return-to-map or delayed restart coroutine so an older run
		// can't change the freshly reset UI later.
		StopAllCoroutines();
		crashPanelsParentObj.SetActive(false);
		sharingPanel.SetActive(false);
		victoryPanel.SetActive(false);
		crashPanel.SetActive(false);

		for (int i = 0; i < objectsToHideOnGameOver.Count; i++)
			objectsToHideOnGameOver[i].SetActive(true);
		
		gachaFromGrind = false;
		
		for (int i = 0; i < buttons.Length; i++)
			buttons[i].interactable = true;
	}

	public void ShowRaceResults()
	{
		for (int i = 0; i < objectsToHideOnGameOver.Count; i++)
			objectsToHideOnGameOver[i].SetActive(false);
		
		crashPanelsParentObj.SetActive(false);
	}

	public void NextLevelButtonActive()
	{
		
	}

	public void RestartButtonActive()
	{
		
	}

	private void OpenRestartPanel()
	{
		for (int i = 0; i < objectsToHideOnGameOver.Count; i++)
			objectsToHideOnGameOver[i].SetActive(false);
	}

	/// <summary>
	/// In PVP mode nothing here runs. All three crash sub-panels are cleared first, then only the
	/// restart panel may be shown: always in a special event or when onboarding is off, and during
	/// onboarding only once progressOB_perm passes 17 (18 shows it, 17 shows none of the three).
	/// </summary>
	private void OpenCrashPanel()
	{
		if(SprintGameplayManager.Instance.isPVPMode)
			return;
		
		sharingPanel.SetActive(false);
		victoryPanel.SetActive(false);
		
		crashTryAgainPanel.SetActive(false);
		crashRestartPanel.SetActive(false);
		crashRestartTimerPanel.SetActive(false);

		if (SpeedwayGameManager.Instance.eventsMan.activeSprintData.IsSpecialEvent)
			crashRestartPanel.SetActive(true);
		
		else if (SpeedwayGameManager.Instance.onBoardingMan.doOnboarding)
		{
			if((int)SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm > 17)
				crashRestartPanel.SetActive(true);
		}
		
		else if(!SpeedwayGameManager.Instance.onBoardingMan.doOnboarding)
			crashRestartPanel.SetActive(true);

		// Hides the HUD objects before the crash panel parent and the crash panel appear.
		OpenRestartPanel();
		crashPanelsParentObj.SetActive(true);
		crashPanel.SetActive(true);
		
	}

	

	private void OpenVictoryPanel()
	{
		StartCoroutine(VictoryOpenDelay());
	}

	/// <summary>
	/// Waits one frame before enabling the victory panel and hiding the HUD objects.
	/// </summary>
	private IEnumerator VictoryOpenDelay()
	{
		yield return null;
		victoryPanel.SetActive(true);		
		OpenRestartPanel();
	}

	/// <summary>
	/// Runs on raceCrashComplete: replaces the crash panel with the sharing panel, which is skipped
	/// only while inOnBoarding_perm is set and progress is 17 or lower.
	/// </summary>
	private void OpenCrashEndPanel()
	{
		crashPanel.SetActive(false);

		if (!SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm || (int)SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm > 17)
			OpenSharingPanel();
	}

	private void OpenSharingPanel()
	{
		sharingPanel.SetActive(true);
	}

	public GameObject LevelSelectButton => null; 

	public GameObject NextLevelButton => null; 

	public GameObject RestartButton => null;
	
	private void ReturnToMainMenu()
	{
		SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);
	}
	
	/// <summary>
	/// Locks every button first so continue can't be pressed again during the ad or the animation.
	/// An interstitial appears only if the handler allows a post-race one; PVP then goes straight
	/// to the main menu, while other modes play the collect animation and leave after its
	/// animationTimer.
	/// </summary>
	private void RevealRewards()
	{
		DisableAllOtherButtons();
		
		if (SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler.CanShowInterstitial(InterstitialType.PostRace))
			SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler.ShowInterstitial("race_win");

		if (SpeedwayGameManager.Instance.sceneMan.currentGameMode == SprintGameMode.PVP)
			SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);
		else if (SpeedwayGameManager.Instance.eventsMan.activeSprintData.IsSpecialEvent)
			StartCoroutine(ReturnToMapOnDelay(gachaCollectButtonAni.animationTimer));
		else
			StartCoroutine(ReturnToMapOnDelay(gachaCollectButtonAni.animationTimer));
	}
	
	/// <summary>
	/// WaitForSecondsRealtime ignores Time.timeScale, so the delay holds even if the game is paused
	/// or slowed.
	/// </summary>
	private IEnumerator ReturnToMapOnDelay(float delay)
	{
		gachaCollectButtonAni.BeginAnimation();
		yield return new WaitForSecondsRealtime(delay);

		SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);
	}

	/// <summary>
	/// With gachaFromGrind set, unlocks the buttons and runs ReturnFromGacha, which leaves for the
	/// main menu in a special event; the restart panels are then shown and the flag cleared.
	/// Without the flag, it goes straight to the main menu.
	/// </summary>
	public void CheckReturnToMapFromGacha()
	{
		if (gachaFromGrind)
		{
			ReturnButtons();
			
			ReturnFromGacha();
			
			for (int i = 0; i < allRestartPanels.Length; i++)
				allRestartPanels[i].SetActive(true);

			gachaFromGrind = false;
		}
		else
			SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);

	}

	/// <summary>
	/// Despite the name, sets each non-null panel's active state to doShow, so true shows them and
	/// false hides them.
	/// </summary>
	public void HideRestartPanels(bool doShow)
	{
		for (int i = 0; i < allRestartPanels.Length; i++)
		{
			if (allRestartPanels[i] != null)
				allRestartPanels[i].SetActive(doShow);
		}
	}

	/// <summary>
	/// Hides the restart panels, marks the gacha flow and, 15 real-time seconds later, hides the
	/// HUD objects unless SetupGameOverUI has stopped the coroutine first.
	/// </summary>
	public void HideRestartDuringGacha()
	{
		for (int i = 0; i < allRestartPanels.Length; i++)
		{
			if (allRestartPanels[i] != null)
				allRestartPanels[i].SetActive(false);
		}
		
		gachaFromGrind = true;
		
		StartCoroutine(OpenRestartOnDelay());
	}

	/// <summary>
	/// Special events leave for the main menu; other races restore the restart panels, unlock the
	/// buttons and clear the gacha flag.
	/// </summary>
	public void ReturnFromGrind()
	{
		if (SpeedwayGameManager.Instance.eventsMan.activeSprintData.IsSpecialEvent)
		{
			SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);
		}
		else
		{
			for (int i = 0; i < allRestartPanels.Length; i++)
				allRestartPanels[i].SetActive(true);
		
			ReturnButtons();
			
			gachaFromGrind = false;
		}
	}

	public void ReturnFromGacha()
	{
		if (SpeedwayGameManager.Instance.eventsMan.activeSprintData.IsSpecialEvent)
		{
			SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);
		}
		else
		{
			for (int i = 0; i < allRestartPanels.Length; i++)
				allRestartPanels[i].SetActive(true);
			
			gachaFromGrind = false;
		}
	}
	
	
	/// <summary>
	/// Picks the rewarded-video placement name from the active sprint's race format; formats not
	/// listed here show no video.
	/// </summary>
	public void DoubleSERewardsRewardedVideo()
	{
		switch (SpeedwayGameManager.Instance.eventsMan.activeSprintData.RaceFormat)
		{
			case RaceFormats.Revenge_Race:
				SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.ShowRewardedVideoButtonClicked("double_rewards_special_event_3");
				break;	
			
			case RaceFormats.Elimination_Race:
				SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.ShowRewardedVideoButtonClicked("double_rewards_special_event_2");
				break;
			
			case RaceFormats.Special_Event_4:
				SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.ShowRewardedVideoButtonClicked("double_rewards_special_event_4");
				break;
		}
	}

	public void DoDoubleSERewards()
	{
		ReturnButtons();
	}
	public void HeadstartVideo()
	{
		SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.ShowRewardedVideoButtonClicked("race_headstart");
	}

	/// <summary>
	/// The head-start flag is set before RestartRace so the restarted race can read it.
	/// </summary>
	public void RestartWithHeadstart()
	{
		SpeedwayGameManager.Instance.eventsMan.doHeadStart = true;
		SpeedwayGameManager.Instance.sceneMan.RestartRace();
	}

	/// <summary>
	/// Also disables the button that was just clicked, since it is among the cached buttons.
	/// </summary>
	public void DisableAllOtherButtons()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i] != null)
				buttons[i].interactable = false;
		}
	}

	public void ReturnButtons()
	{
		for (int i = 0; i < buttons.Length; i++)
			buttons[i].interactable = true;
	}
	
	/// <summary>
	/// OpenRestartPanel only hides the objectsToHideOnGameOver list; it does not show the restart
	/// panels.
	/// </summary>
	private IEnumerator OpenRestartOnDelay()
	{
		yield return new WaitForSecondsRealtime(15);
		
		OpenRestartPanel();
	}
}
