/*
 * Tracks tutorial state in two layers: a linear OnBoardingProgress value, advanced one enum step
 * at a time and saved only at checkpoint states, and lists of completed extra sections, each saved
 * under its own numbered key. SetupOnBoarding must run first. It rebuilds both layers from prefs
 * or, when an inspector dev state is set, deletes every pref and replays the matching rewards and
 * sprints through ResetOnBoardingSaveFlow. The panel Spawn methods create the overlay managers
 * that SpawnExtraOBState fills with section prefabs, and CompleteOBSection records each finished
 * step.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class OnBoardingManager : MonoBehaviour
{
	/// <summary>
	/// Current main progress. Only certain checkpoint values are written to prefs, so after a
	/// reload the flow resumes from the last checkpoint that was saved.
	/// </summary>
	[Header("On Boarding states")]
	[ShowOnly]
	public OnBoardingProgress progressOB_perm;
	/// <summary>
	/// Step of the extra section currently spawned; reset to None when that section completes.
	/// </summary>
	[ShowOnly]
	public ExtraOnBoardingSteps currentActiveStep;
	/// <summary>
	/// Inspector override: any value other than None makes SetupOnBoarding discard the save, delete
	/// all prefs and rebuild state as if the player had reached this point.
	/// </summary>
	public OnBoardingProgress devOBState;
	/// <summary>
	/// Inspector override for a single extra section: when not None, steps 1 up to one below it are
	/// marked as shown, so RunNextOBState spawns this step next.
	/// </summary>
	public ExtraOnBoardingSteps devOBState_currentActiveStep;
	/// <summary>
	/// Extra steps completed in order. Each entry's index is also the suffix of its save key, and
	/// Count + 1 is taken as the next step to run.
	/// </summary>
	[ShowOnly]
	public List<ExtraOnBoardingSteps> shownSteps = new List<ExtraOnBoardingSteps>();
	/// <summary>
	/// Post-onboarding steps already completed, saved under their own indexed key series.
	/// </summary>
	[ShowOnly]
	public List<ExtraOnBoardingSteps> shownSteps_postOB = new List<ExtraOnBoardingSteps>();
	/// <summary>
	/// True while the main flow or an extra section is still running; CompleteOBSection can clear
	/// it even before progress reaches OnBoarding_Completed.
	/// </summary>
	[ShowOnly]
	public bool inOnBoarding_perm;

	public bool doOnboarding = true;	//helper flag to easily switch onboarding on and off

	[NonSerialized]
	public ResourceSprintData sprint1;
	[NonSerialized]
	public ResourceSprintData sprint2;
	[NonSerialized]
	public ResourceSprintData sprint3;

	/// <summary>
	/// Prefabs for extra sections, matched by extraOBStepState rather than list position; Count is
	/// also taken as the number of extra steps, numbered 1 to Count.
	/// </summary>
	[Header("OB Sections")]
	[SerializeField]
	List<OnBoardingSection> allOBSections = new List<OnBoardingSection>();
	/// <summary>
	/// Prefabs for sections that can appear after onboarding; completing one of these writes to the
	/// postOB key series instead.
	/// </summary>
	[SerializeField]
	List<OnBoardingSection> allOBSections_postOB = new List<OnBoardingSection>();

	[Header("References")]
	[SerializeField]
	OnBoardingGameManager obGameManagerPrefab = null;
	/// <summary>
	/// Live overlay created once by SpawnOBGamePanels; in-race sections are parented under it.
	/// </summary>
	[NonSerialized]
	public OnBoardingGameManager obGameMan = null;

	[SerializeField]
	OnBoardingMapManager obMapManagerPrefab = null;
	/// <summary>
	/// Live overlay created once by SpawnOBMapPanels; map sections are parented under it, and it is
	/// notified when a section completes.
	/// </summary>
	[NonSerialized]
	public OnBoardingMapManager obMapMan = null;

	[SerializeField]
	HelperPanelUI helperUIPrefab = null;


	// set overall on boarding progress (e.g. loading, finished first race, finish second race etc)
	// and specific steps for extra on boarding steps (Daily box, running certain level, revenge race pre crash cutscene etc), posting in the map at the right time

	//-- manager states
	public static bool IsInOnboarding()
	{
		// Reads the saved prefs instead of instance fields, so it gives an answer even before
		// SetupOnBoarding has run.
		OnBoardingProgress onboardingProgress = OnBoardingManager.getOnBoardingProgress();
		return IsInOnboarding(onboardingProgress);
	}

	/// <summary>
	/// Every value other than OnBoarding_Completed counts as in onboarding, None included.
	/// </summary>
	public static bool IsInOnboarding(OnBoardingProgress onboardingProgress)
	{
		return onboardingProgress != OnBoardingProgress.OnBoarding_Completed;
	}

	/// <summary>
	/// Completion is also read from the key "ExtraOnBoardingSteps_9". CompleteOBSection writes keys
	/// at index shownSteps.Count, so that key exists once ten extra steps are saved, even if the
	/// progress key was never set to completed. Without either key, GetInt's default 0 is cast to
	/// the enum.
	/// </summary>
	private static OnBoardingProgress getOnBoardingProgress()
	{
		if (StickPlayerPrefs.HasKey("ExtraOnBoardingSteps_9"))
			return OnBoardingProgress.OnBoarding_Completed;
		else
			return (OnBoardingProgress)StickPlayerPrefs.GetInt("OnBoardingProgress", 0);
	}

    /// <summary>
    /// Rebuilds in-memory state from prefs. With doOnboarding false it loads nothing and leaves the
    /// player out of onboarding. The dev overrides are applied last, so they replace whatever was
    /// loaded.
    /// </summary>
    public void SetupOnBoarding()
    {
		if (doOnboarding)
		{
			//main onboarding states
			if (StickPlayerPrefs.HasKey("OnBoardingProgress"))
			{
				progressOB_perm = OnBoardingManager.getOnBoardingProgress();

				if (progressOB_perm != OnBoardingProgress.OnBoarding_Completed)
					inOnBoarding_perm = true;
				else
				{
					inOnBoarding_perm = false;
					
					// Marks every extra step from 1 to allOBSections.Count as shown, so
					// RunNextOBState has nothing left and HasRunOBState returns true for each of
					// them.
					shownSteps.Clear();
					for (int i = 1; i <= allOBSections.Count; i++)
						shownSteps.Add((ExtraOnBoardingSteps)i);

				}
			}
			else
			{
				// No progress key means a first launch. inOnBoarding_perm must be true before
				// MoveOnBoardingForwardOne, which ignores calls otherwise; that call then moves
				// progress one step past None.
				inOnBoarding_perm = true;
				progressOB_perm = OnBoardingProgress.None;
				MoveOnBoardingForwardOne();
			}

			//get the saved post on boarding sections which have been shown
			for (int i = 0; StickPlayerPrefs.HasKey("ExtraOnBoardingSteps_postOB_" + i); i++)
				shownSteps_postOB.Add((ExtraOnBoardingSteps)StickPlayerPrefs.GetInt("ExtraOnBoardingSteps_postOB_" + i));

			//extra onboarding states;
			if (inOnBoarding_perm)
			{
				// Reads keys 0, 1, 2… until the first missing one, so the list matches the save
				// only when the keys were written without gaps. These steps are loaded only while
				// still in onboarding.
				for (int i = 0; StickPlayerPrefs.HasKey("ExtraOnBoardingSteps_" + i); i++)
					shownSteps.Add((ExtraOnBoardingSteps)StickPlayerPrefs.GetInt("ExtraOnBoardingSteps_" + i));

				//check that state 9 didn't come in after and complete onboarding in part 1
				if (shownSteps.Count < allOBSections.Count)
					inOnBoarding_perm = true;
			}

			//if using the dev on boarding, prevent extra onboarding steps
			if (devOBState != OnBoardingProgress.None)
			{
				shownSteps.Clear();
				// The dev state replaces the loaded one. shownSteps is emptied first so that,
				// unless the state is completed, ResetOnBoardingSaveFlow replays progress-based
				// rewards rather than per-step ones.
				progressOB_perm = devOBState;

				if (progressOB_perm != OnBoardingProgress.OnBoarding_Completed)
				{
					inOnBoarding_perm = true;
				}
				else
				{
					inOnBoarding_perm = false;

					shownSteps.Clear();
					shownSteps_postOB.Clear();
					for (int i = 1; i <= allOBSections.Count; i++)
						shownSteps.Add((ExtraOnBoardingSteps)i);
				}



				//delete all save files to make sure the correct flags are set in this save state
				ResetOnBoardingSaveFlow();
				// All prefs were just deleted, so the progress key is rewritten here. Only
				// checkpoint states are written, so a non-checkpoint dev state leaves no progress
				// key and the next launch takes the first-launch path.
				SaveOnBoardingProgress();
			}

			//same for "dev ob - current sub section" debug state
			if (devOBState_currentActiveStep != ExtraOnBoardingSteps.None)
			{
                shownSteps.Clear();
				shownSteps_postOB.Clear();
				// Example: a dev step of 5 adds steps 1 to 4, so shownSteps.Count + 1 in
				// RunNextOBState gives 5.
				for (int i = 1; i < (int)devOBState_currentActiveStep; i++)
					shownSteps.Add((ExtraOnBoardingSteps)i);

				// Forces a fixed main progress, so ResetOnBoardingSaveFlow replays every threshold
				// that the enum places at or below it before this section runs.
				progressOB_perm = OnBoardingProgress.Fifth_Map_Appearance_3c;
				inOnBoarding_perm = true;

				ResetOnBoardingSaveFlow();
				SaveOnBoardingProgress();
			}
		}
		else
		{
			// With onboarding switched off, progress and steps stay at their defaults and nothing
			// is read from prefs.
			inOnBoarding_perm = false;
		}
	}



	//-- spawn objects
	public void SpawnOBMapPanels()
	{
		//spawn the onboarding map object
		if (obMapMan == null)
		{
			//in parent/child to break out of the slide panel
			obMapMan = Instantiate(obMapManagerPrefab, MetaMapManager.Instance.mapUIMan.transform.GetChild(0).transform);
			// Built only while obMapMan is null and parented under the map UI's first child. The
			// dev overlay is then moved to last sibling so that Unity draws it on top.
			obMapMan.gameObject.SetActive(true);

			//set the over lay to the last one, so that faders appear correctly
			MetaMapManager.Instance.mapUIMan.devParentOBJ.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Same pattern for the race HUD: a single instance beside gameHudObj, with the dev overlay
	/// kept as last sibling so it draws above it.
	/// </summary>
	public void SpawnOBGamePanels()
	{
		if (obGameMan == null)
		{
			obGameMan = Instantiate(obGameManagerPrefab, SprintGameplayManager.Instance.gameHudObj.transform.parent);
			obGameMan.gameObject.SetActive(true);

			//set the over lay to the last one, so that faders appear correctly
			SprintGameplayManager.Instance.DevParentOBJ.transform.SetAsLastSibling();
		}
	}

	//-- manager saving
	public void MoveOnBoardingForwardOne()
	{
		// Ignored when not in onboarding, so calls after completion neither change progress nor
		// send analytics.
		if (inOnBoarding_perm)
		{
			//update progress
			if (progressOB_perm == OnBoardingProgress.Final_Map_Appearance)
			{
				// Final_Map_Appearance jumps straight to OnBoarding_Completed instead of to the
				// next enum value, and clears inOnBoarding_perm.
				progressOB_perm = OnBoardingProgress.OnBoarding_Completed;
				inOnBoarding_perm = false;
			}
			else
			{
				// Relies on the enum's declared order: the next state is the current value plus
				// one, so value 4 becomes 5.
				int progressNum = (int)progressOB_perm;
				progressNum++;
				progressOB_perm = (OnBoardingProgress)progressNum;
			}

			// The event uses step 0 and the new progress value; progress 5 sends "OB_00_005".
			SendAnalytics(0, (int)progressOB_perm);

			SaveOnBoardingProgress();
		}
    }

	/// <summary>
	/// Sets any state directly, even a backwards one and even when not in onboarding; it is saved
	/// only if it is a checkpoint.
	/// </summary>
	public void UpdateOnBoardingState(OnBoardingProgress nextProgress)
	{
		progressOB_perm = nextProgress;
		SendAnalytics(0, (int)progressOB_perm);

		SaveOnBoardingProgress();
	}

	/// <summary>
	/// Only the listed checkpoints are saved, and any other state stays in memory only, so a
	/// restart resumes from the last checkpoint written. OnBoarding_Completed is saved too, with a
	/// different first Save argument.
	/// </summary>
	public void SaveOnBoardingProgress()
    {
		//save progress
		if (progressOB_perm == OnBoardingProgress.Loading_Complete ||
			progressOB_perm == OnBoardingProgress.First_Race_PreRace ||
			progressOB_perm == OnBoardingProgress.First_Race_Finish_Win ||
			progressOB_perm == OnBoardingProgress.Second_Race_Finish_Win ||
			progressOB_perm == OnBoardingProgress.First_Map_Appearance ||
			progressOB_perm == OnBoardingProgress.Finished_Level_1_rookie ||
			progressOB_perm == OnBoardingProgress.Finished_Level_1_pro ||
			progressOB_perm == OnBoardingProgress.Box_Unlock_Waiting ||
			progressOB_perm == OnBoardingProgress.Box_Unlock_Ready_To_Open ||
			progressOB_perm == OnBoardingProgress.Box_Earned_To_Edit ||
			progressOB_perm == OnBoardingProgress.Level_Up_2 ||
			progressOB_perm == OnBoardingProgress.Base_Unlocked_1 ||
			progressOB_perm == OnBoardingProgress.Return_To_Map_3a3b ||
			progressOB_perm == OnBoardingProgress.Map_Appearance_3b ||
			progressOB_perm == OnBoardingProgress.Finished_Level_1_elite ||
			progressOB_perm == OnBoardingProgress.Fourth_Map_Appearance_box ||
			progressOB_perm == OnBoardingProgress.Level_2_Unlocked || 
			progressOB_perm == OnBoardingProgress.Finished_Level_2_rookie || 
			progressOB_perm == OnBoardingProgress.Fifth_Map_Appearance_3b || 
			progressOB_perm == OnBoardingProgress.Fifth_Map_Appearance_3c ||
			progressOB_perm == OnBoardingProgress.Map_Box_Fast_Track ||
			progressOB_perm == OnBoardingProgress.Final_Map_Appearance
			)
		{
			StickPlayerPrefs.SetInt("OnBoardingProgress", (int)progressOB_perm);
			StickPlayerPrefs.Save(false, false);
		}
		else if (progressOB_perm == OnBoardingProgress.OnBoarding_Completed)
		{
			StickPlayerPrefs.SetInt("OnBoardingProgress", (int)progressOB_perm);
			StickPlayerPrefs.Save(true, false);
		}
    }

	//save 'BEFORE' on boarding is finished - e.g. between races
	public void SaveOnBoardingProgress(OnBoardingProgress forcedSaveState)
	{
		//save progress
		StickPlayerPrefs.SetInt("OnBoardingProgress", (int)forcedSaveState);
		// Writes the given state whatever it is, bypassing the checkpoint list, and leaves
		// progressOB_perm unchanged.
		StickPlayerPrefs.Save(false, false);
	}

	/// <summary>
	/// Every case opens the main menu. The early race states first move progress to
	/// First_Map_Appearance, so onboarding resumes on the map.
	/// </summary>
	public void ContinueTutorial()
	{
		switch (progressOB_perm)
		{
			case OnBoardingProgress.Loading_Complete:
				SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);
				break;
			case OnBoardingProgress.First_Race_PreRace:
			case OnBoardingProgress.First_Race_RollStart:
			case OnBoardingProgress.First_Race_Finish_Win:
			case OnBoardingProgress.Second_Race_RollStart:
				UpdateOnBoardingState(OnBoardingProgress.First_Map_Appearance);
				SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);
				break;
			// All other states, Loading_Complete included, open the menu without changing
			// progress.
			default:
				SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);
				break;
		}
	}

	public void SendAnalytics(int step, int subsectionNum)
	{
		//format as 2 digit step
		string stepString = step.ToString("00");
		//format as 3 digit step
		string subsection = subsectionNum.ToString("000");

		//combine
		string eventName = "OB_" + stepString + "_" + subsection;

		// Example: step 0 with subsection 17 gives "OB_00_017"; a value wider than its format is
		// printed in full.
		AnalyticsManager.Instance.LogEventWithParameters(eventName, new Dictionary<string, string>(), true);
	}

	/// <summary>
	/// Adds a third two-digit part, so (1, 12, 3) gives "OB_01_012_03".
	/// </summary>
	public void SendAnalytics(int step, int subsectionNum, int subSubSectionNum)
	{
		//format as 2 digit step
		string stepString = step.ToString("00");
		//format as 3 digit step
		string subsection = subsectionNum.ToString("000");
		//format as 2 digit
		string finalSubsection = subSubSectionNum.ToString("00");

		//combine
		string eventName = "OB_" + stepString + "_" + subsection + "_" + finalSubsection;

		AnalyticsManager.Instance.LogEventWithParameters(eventName, new Dictionary<string, string>(), true);
	}



	//-- extra sections (after base onboarding)
	public void RunNextOBState()
	{
		// Assumes extra steps are completed in numeric order: with three shown, step 4 comes next.
		// Once Count reaches allOBSections.Count, nothing is spawned.
		int nextStep = shownSteps.Count + 1;

		if (nextStep <= allOBSections.Count)
			SpawnExtraOBState((ExtraOnBoardingSteps)nextStep);
	}

	//check if a state has been shown	
	public bool HasRunOBState(ExtraOnBoardingSteps stepCheck)
	{
		// Searches the main list and then the post-onboarding list, so a step counts as run if it
		// appears in either one.
		for (int i = 0; i < shownSteps.Count; i++)
		{
			if (shownSteps[i] == stepCheck)
				return true;
		}

		for (int i = 0; i < shownSteps_postOB.Count; i++)
		{
			if (shownSteps_postOB[i] == stepCheck)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Precondition: obMapMan must already exist in the menu state and obGameMan in the game state,
	/// both created by the panel Spawn methods.
	/// </summary>
	public void SpawnExtraOBState(ExtraOnBoardingSteps step)
	{
		//show map state if in map
		for (int i = 0; i < allOBSections.Count; i++)
		{
			if (allOBSections[i].extraOBStepState == step)
			{
				// Only the Menu and Game states create a prefab. In any other state nothing is
				// spawned, but currentActiveStep is still set.
				if (SpeedwayGameManager.Instance.sceneMan.currentGameState == GameState.Menu)
				{
					// If more than one prefab matches the step, each one is instantiated and
					// activeOBSection keeps the last.
					obMapMan.activeOBSection = Instantiate(allOBSections[i], obMapMan.transform);
					obMapMan.activeOBSection.gameObject.SetActive(true);
				}
				else if (SpeedwayGameManager.Instance.sceneMan.currentGameState == GameState.Game)
				{
					obGameMan.activeOBSection = Instantiate(allOBSections[i], obGameMan.transform);
					obGameMan.activeOBSection.gameObject.SetActive(true);
				}

				currentActiveStep = step;
			}
		}

		//post on boarding
		for (int i = 0; i < allOBSections_postOB.Count; i++)
		{
			// Post-onboarding sections are looked up the same way, so a step that appears in both
			// lists is spawned twice.
			if (allOBSections_postOB[i].extraOBStepState == step)
			{
				if (SpeedwayGameManager.Instance.sceneMan.currentGameState == GameState.Menu)
				{
					obMapMan.activeOBSection = Instantiate(allOBSections_postOB[i], obMapMan.transform);
					obMapMan.activeOBSection.gameObject.SetActive(true);
				}
				else if (SpeedwayGameManager.Instance.sceneMan.currentGameState == GameState.Game)
				{
					obGameMan.activeOBSection = Instantiate(allOBSections_postOB[i], obGameMan.transform);
					obGameMan.activeOBSection.gameObject.SetActive(true);
				}

				currentActiveStep = step;
			}
		}
	}

	//completing a section here will allow it to appear post-onboarding
	//so it should store it in a unique ID on the device
	//and prevent it from displaying and updating after the fact

	public void CompleteOBSection(ExtraOnBoardingSteps step, bool remainInOnBoarding = false)
	{
		// The main list is checked first, so a step found in both lists is recorded only there; a
		// step found in neither list changes nothing.
		if (allOBSections.Exists(x => x.extraOBStepState == step))
		{
			// The key index is the list count before the add, which gives contiguous keys 0, 1, 2…
			// for SetupOnBoarding to read back. Index 9 also makes getOnBoardingProgress report
			// completion.
			StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_" + shownSteps.Count, (int)step);
			StickPlayerPrefs.Save(false, false);

			shownSteps.Add(step);
			// With the default argument this ends onboarding, so MoveOnBoardingForwardOne is
			// ignored until the flag is set again.
			inOnBoarding_perm = remainInOnBoarding;

			currentActiveStep = ExtraOnBoardingSteps.None;

			// The map overlay is notified only if it exists; a section completed in a race is
			// recorded without any manager callback.
			if (obMapMan != null)
				obMapMan.CompleteOBSection();
		}
		else if (allOBSections_postOB.Exists(x => x.extraOBStepState == step))
		{
			// Same save rule with a separate key series, read back by the postOB loop in
			// SetupOnBoarding.
			StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_postOB_" + shownSteps_postOB.Count, (int)step);
			StickPlayerPrefs.Save(false, false);

			shownSteps_postOB.Add(step);
			inOnBoarding_perm = remainInOnBoarding;

			currentActiveStep = ExtraOnBoardingSteps.None;

			if (obMapMan != null)
				obMapMan.CompleteOBSection();
		}
	}

	/// <summary>
	/// Deletes every pref, then replays the game-side effects of each stage up to progressOB_perm,
	/// so jumping to a dev state leaves rewards, sprints, tiles and boxes as if those stages had
	/// been played. Each check compares the enum with &gt;=, so it depends on declared order, and
	/// the blocks run in written order.
	/// </summary>
	private void ResetOnBoardingSaveFlow()
	{
		//clear all save files
		StickPlayerPrefs.DeleteAll();

		//p1
		if (progressOB_perm >= OnBoardingProgress.Open_Daily_Box)
			SpeedwayGameManager.Instance.sprintPlayerProfile.LoadPlayerProfileData();
		if (progressOB_perm >= OnBoardingProgress.Second_Map_Appearance_ss5)
			SpeedwayGameManager.Instance.progressMan.SaveSprintCompletionResult(991, 1);
		if (progressOB_perm >= OnBoardingProgress.Third_Map_Appearance_ss5)
			SpeedwayGameManager.Instance.progressMan.SaveSprintCompletionResult(992, 1);

		//p2
		if (progressOB_perm >= OnBoardingProgress.Second_Map_Appearance)
		{
			// Each sprint replay follows one sequence: set up the sprint, complete it, save a
			// result, store its ID for the map animation, grant its rewards and clear the passed
			// data.
			SpeedwayGameManager.Instance.rewardsMan.LoadRewards();
			SpeedwayGameManager.Instance.eventsMan.SetupEventsManager();
			SpeedwayGameManager.Instance.eventsMan.SetupCurrentSprint(1);
			SpeedwayGameManager.Instance.eventsMan.SprintComplete();
			SpeedwayGameManager.Instance.progressMan.SaveSprintCompletionResult(1, 1);
			// The stored ID is read from activeSprintData, so this call must come after
			// SetupCurrentSprint.
			StickPlayerPrefs.SetInt("PrepSprintCompletionMapAnimation", SpeedwayGameManager.Instance.eventsMan.activeSprintData.SprintID);
			SpeedwayGameManager.Instance.eventsMan.AddRewardsForActiveEvent();
			SpeedwayGameManager.Instance.eventsMan.ClearPassedData();
		}
		if (progressOB_perm >= OnBoardingProgress.Third_Map_Appearance)
		{
			SpeedwayGameManager.Instance.rewardsMan.LoadRewards();
			SpeedwayGameManager.Instance.eventsMan.SetupEventsManager();
			SpeedwayGameManager.Instance.eventsMan.SetupCurrentSprint(2);
			SpeedwayGameManager.Instance.eventsMan.SprintComplete();
			SpeedwayGameManager.Instance.progressMan.SaveSprintCompletionResult(2, 1);
			StickPlayerPrefs.SetInt("PrepSprintCompletionMapAnimation", SpeedwayGameManager.Instance.eventsMan.activeSprintData.SprintID);
			SpeedwayGameManager.Instance.eventsMan.AddRewardsForActiveEvent();
			SpeedwayGameManager.Instance.eventsMan.ClearPassedData();
		}
		// Box slot 0 is started here, marked ready in the next block, and opened by the Level_Up_2
		// block, following the written order.
		if (progressOB_perm >= OnBoardingProgress.Box_Unlock_Waiting)
		{
			SpeedwayGameManager.Instance.rewardsMan.BeginUnlockingBox(0);
		}
		if (progressOB_perm >= OnBoardingProgress.Box_Unlock_Ready_To_Open)
		{
			SpeedwayGameManager.Instance.rewardsMan.SetBoxReadyToOpen(0);
		}
		if (progressOB_perm >= OnBoardingProgress.Level_Up_2)
		{
			SpeedwayGameManager.Instance.roadTileMan.SetupGrabTileData();
			SpeedwayGameManager.Instance.rewardsMan.OpenAvailableBoxInSlot_New(0, false);
		}
		if (progressOB_perm >= OnBoardingProgress.Base_Unlocked_1)
		{
			// Example: this builds the keys "SprintTileLoc_Type_-1_6" and
			// "SprintTileLoc_Surf_-1_6", and both are set to 1.
			string locType = string.Format("SprintTileLoc_Type_{0}_{1}", (-1), 6);
			string locSurf = string.Format("SprintTileLoc_Surf_{0}_{1}", (-1), 6);

			StickPlayerPrefs.SetInt(locType, 1);
			StickPlayerPrefs.SetInt(locSurf, 1);

			// The XP granted comes from the city's JSON data, not from a constant here.
			ResourceCityData cityData = StickJsonData.Cities.GetData<ResourceCityData>("b_1");
			SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.ExperiencePoints, cityData.XPReward, "CityBaseConnected", cityData.ID);
		}
		if (progressOB_perm >= OnBoardingProgress.Map_Appearance_3b)
		{
			SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateLevel();
		}
		// Spends the dock upgrade cost and grants its XP from data entry 1, then writes unlock
		// values 2, 1, 1, 1, 0, 0 for docks 1 to 6.
		if (progressOB_perm >= OnBoardingProgress.Box_Earned_To_Edit)
		{
			ResourceIdleEarnData dockData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(1);
			SpeedwayGameManager.Instance.rewardsMan.SpendReward(dockData.CurrencyType, dockData.UpgradeCost, "DockUpgrade", "b_1");
			SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.ExperiencePoints, dockData.XPReward, "DockUpgrade", "b_1");
			StickPlayerPrefs.SetInt("b_1_dock_unlocks_" + 1, 2);
			StickPlayerPrefs.SetInt("b_1_dock_unlocks_" + 2, 1);
			StickPlayerPrefs.SetInt("b_1_dock_unlocks_" + 3, 1);
			StickPlayerPrefs.SetInt("b_1_dock_unlocks_" + 4, 1);
			StickPlayerPrefs.SetInt("b_1_dock_unlocks_" + 5, 0);
			StickPlayerPrefs.SetInt("b_1_dock_unlocks_" + 6, 0);
		}

		//p3
		if (progressOB_perm >= OnBoardingProgress.Finished_Level_1_elite)
		{
			SpeedwayGameManager.Instance.rewardsMan.LoadRewards();
			SpeedwayGameManager.Instance.eventsMan.SetupEventsManager();
			SpeedwayGameManager.Instance.eventsMan.SetupCurrentSprint(3);
			SpeedwayGameManager.Instance.eventsMan.SprintComplete();
			SpeedwayGameManager.Instance.progressMan.SaveSprintCompletionResult(3, 1);
			StickPlayerPrefs.SetInt("PrepSprintCompletionMapAnimation", SpeedwayGameManager.Instance.eventsMan.activeSprintData.SprintID);
			SpeedwayGameManager.Instance.eventsMan.AddRewardsForActiveEvent();
			SpeedwayGameManager.Instance.eventsMan.ClearPassedData();
		}
		if (progressOB_perm >= OnBoardingProgress.Fourth_Map_Appearance_3a3b)
		{
			SpeedwayGameManager.Instance.rewardsMan.BeginUnlockingBox(0);
		}
		if (progressOB_perm >= OnBoardingProgress.Fourth_Map_Appearance_box)
		{
			string locType = string.Format("SprintTileLoc_Type_{0}_{1}", (0), 8);
			string locSurf = string.Format("SprintTileLoc_Surf_{0}_{1}", (0), 8);

			StickPlayerPrefs.SetInt(locType, 6);
			StickPlayerPrefs.SetInt(locSurf, 2);

			ResourceCityData cityData = StickJsonData.Cities.GetData<ResourceCityData>("c_st_13");
			SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.ExperiencePoints, cityData.XPReward, "CityBaseConnected", cityData.ID);
		}
		// Calls SetupCurrentSprint without the LoadRewards and SetupEventsManager calls that the
		// earlier sprint blocks make first.
		if (progressOB_perm >= OnBoardingProgress.Level_2_Unlocked)
		{
			//fake the info from sprint 127
			SpeedwayGameManager.Instance.eventsMan.SetupCurrentSprint(127);
			SpeedwayGameManager.Instance.eventsMan.SprintComplete();
			SpeedwayGameManager.Instance.progressMan.SaveSprintCompletionResult(127, 1);
			StickPlayerPrefs.SetInt("PrepSprintCompletionMapAnimation", SpeedwayGameManager.Instance.eventsMan.activeSprintData.SprintID);
			SpeedwayGameManager.Instance.eventsMan.AddRewardsForActiveEvent();
			SpeedwayGameManager.Instance.eventsMan.ClearPassedData();
		}

		//p4
		if (progressOB_perm >= OnBoardingProgress.Finished_Level_2_rookie)
		{

			// CheckTokensForGacha runs right after the 15-Nut grant, and one XP_Box is spent
			// before the box from "obBoxArray" is added.
			SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.Nuts, 15, string.Empty, string.Empty);
			SpeedwayGameManager.Instance.rewardsMan.CheckTokensForGacha();
			SpeedwayGameManager.Instance.rewardsMan.SpendReward(RewardType.XP_Box, 1, string.Empty, string.Empty);
			SpeedwayGameManager.Instance.rewardsMan.AddReward_BoxFromArray("obBoxArray");
			SpeedwayGameManager.Instance.roadTileMan.gachaAlgorithm.RewardBoxContents("box_ob_03_xp", false);
		}
		if (progressOB_perm >= OnBoardingProgress.Fourth_Map_Appearance)
		{
			string locType = string.Format("SprintTileLoc_Type_{0}_{1}", (4), 8);
			string locSurf = string.Format("SprintTileLoc_Surf_{0}_{1}", (4), 8);

			StickPlayerPrefs.SetInt(locType, 13);
			StickPlayerPrefs.SetInt(locSurf, 2);

			ResourceCityData cityData = StickJsonData.Cities.GetData<ResourceCityData>("c_sr_3");
			SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.ExperiencePoints, cityData.XPReward, "CityBaseConnected", cityData.ID);
		}


		//p5
		if (shownSteps.Count == 0)
		{
			// With no extra steps shown, rewards follow the main progress; otherwise each shown
			// extra step replays its own effect in the branch below.
			if (progressOB_perm >= OnBoardingProgress.Open_Daily_Gacha)
			{
				//open the gacha
				SpeedwayGameManager.Instance.rewardsMan.OpenDailyGacha(true);
			}
			// Grants hard currency equal to the slot 0 unlock cost right before fast-tracking that
			// slot.
			if (progressOB_perm >= OnBoardingProgress.Map_Box_Fast_Track)
			{
				//reward hc
				SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.Hard_Currency, SpeedwayGameManager.Instance.rewardsMan.GetBoxUnlockCost_New(0), string.Empty, string.Empty);
				SpeedwayGameManager.Instance.rewardsMan.FastTrackAvailableBoxInSlot_New(0);				
			}
		}
		else
		{
			//1st sprint completion
			if (shownSteps.Exists(x => x == ExtraOnBoardingSteps.Play_Wolf_Point))
			{
				// Each check tests membership, not position, so a step replays its effect wherever
				// it sits in shownSteps.
				SpeedwayGameManager.Instance.eventsMan.SetupCurrentSprint(52);
				SpeedwayGameManager.Instance.eventsMan.SprintComplete();
				SpeedwayGameManager.Instance.progressMan.SaveSprintCompletionResult(52, 1);
				StickPlayerPrefs.SetInt("PrepSprintCompletionMapAnimation", SpeedwayGameManager.Instance.eventsMan.activeSprintData.SprintID);
				SpeedwayGameManager.Instance.eventsMan.AddRewardsForActiveEvent();
				SpeedwayGameManager.Instance.eventsMan.ClearPassedData();
			}

			//2nd sprint completion
			if (shownSteps.Exists(x => x == ExtraOnBoardingSteps.First_Revenge_Race))
			{
				// The special event is set up by string ID, and its result is saved from
				// activeSprintData before SprintComplete, unlike the numeric-sprint blocks.
				SpeedwayGameManager.Instance.eventsMan.SetupCurrentSpecialEvent("se_rr_1");
				SpeedwayGameManager.Instance.progressMan.SaveSprintCompletionResult(SpeedwayGameManager.Instance.eventsMan.activeSprintData, 1);
				SpeedwayGameManager.Instance.eventsMan.SprintComplete();
				StickPlayerPrefs.SetInt("PrepSprintCompletionMapAnimation", SpeedwayGameManager.Instance.eventsMan.activeSprintData.SprintID);
				SpeedwayGameManager.Instance.eventsMan.AddRewardsForActiveEvent();
				SpeedwayGameManager.Instance.eventsMan.ClearPassedData();
				SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateLevel();
			}

			//daily gacha
			if (shownSteps.Exists(x => x == ExtraOnBoardingSteps.Open_Daily_Box))
			{
				SpeedwayGameManager.Instance.rewardsMan.OpenDailyGacha(true);
			}

			if (shownSteps.Exists(x => x == ExtraOnBoardingSteps.Connect_Bobby_Lake))
			{
				string locType = string.Format("SprintTileLoc_Type_{0}_{1}", (6), 9);
				string locSurf = string.Format("SprintTileLoc_Surf_{0}_{1}", (6), 9);

				StickPlayerPrefs.SetInt(locType, 3);
				StickPlayerPrefs.SetInt(locSurf, 1);

				ResourceCityData cityData = StickJsonData.Cities.GetData<ResourceCityData>("c_sc_10");
				SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.ExperiencePoints, cityData.XPReward, "CityBaseConnected", cityData.ID);
			}

			//achievements
			if (shownSteps.Exists(x => x == ExtraOnBoardingSteps.Achievement_Collect))
			{
				//create an ref to the relevant data
				ResourceAchievementData achievementData = StickJsonData.Achievements.GetData<ResourceAchievementData>("ach5");
				// Key example: for achievement ID X this writes "AchievementCollected_1_X" as
				// true, then grants the achievement's Reward1 as hard currency.
				string saveStr = string.Format("AchievementCollected_{0}_{1}", 1, achievementData.AchievementID);
				StickPlayerPrefs.SetBool(saveStr, true);
				SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.Hard_Currency, achievementData.Reward1, string.Empty, string.Empty);
			}

			//box fast tracking
			if (shownSteps.Exists(x => x == ExtraOnBoardingSteps.Fast_Track_Box))
			{
				// Same grant-then-fast-track pair as the progress-based branch, used here when the
				// step was recorded as shown.
				SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.Hard_Currency, SpeedwayGameManager.Instance.rewardsMan.GetBoxUnlockCost_New(0), string.Empty, string.Empty);
				SpeedwayGameManager.Instance.rewardsMan.FastTrackAvailableBoxInSlot_New(0);
			}
		}



	}
}
