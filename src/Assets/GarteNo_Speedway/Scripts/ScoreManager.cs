/*
 * Times the player's run and turns it into a placing, a personal best and a victory screen. While
 * isScoring is set, Update accumulates frame time into the run timer and pushes it to the HUD.
 * Before a run, PrepareThisSprintScores resets state. BeginScoring starts the timer,
 * EndPlayerScoring freezes the finish time, and EndScoring ranks the result, shows the matching
 * victory panel and checks for a best time. A new personal best is stored locally as a JSON ghost
 * replay keyed by track id, then posted together with the player's profile to a score service.
 */
using System.Collections.Generic;
using UnityEngine;
using GarteNo.Sprint.Rewards;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.Networking;

[RequireComponent(typeof(OnlineScoreManager))]
public class ScoreManager : MonoBehaviour
{
	public OnlineScoreManager onlineScoreMan;
	public SprintProgressManager sprintProgMan;
	public VictoryCelebration victoryJuice;
	public ReplayDataSaveLoad replaySaveLoad;
	public ReplayReplayer replayReplayer;
	public GameHUDDisplay hudDisplayScript;

	[Header("UI")]
	public VictoryPanelUI victoryUI;

	[Header("Scoring")]
	[Tooltip("Current score for this run")]
	[ShowOnly]
	private float currentTime;
	private float finishTime;
	private float runningTimer;
	[ShowOnly]
	public float personalBest;

	[System.NonSerialized]
	public ResourceSprintData activeSprintData;
	private string currentLevelID;
	private bool isScoring;
	public int currentBestPlacing;
	public int maxPointsVal;
	public int currentPoints;

	public float CurrentTime
	{
		// Rounds to two decimals. For example, 12.3456 becomes 1234.56, then 1235, then 12.35.
		get { return Mathf.Round(currentTime * 100f) / 100; }
	}
	public float FinishTime
	{
		get { return Mathf.Round(finishTime * 100f) / 100; }
	}
	public bool IsScoring { set { isScoring = value; } }

	private void Update()
	{
		if(isScoring)
		{
			runningTimer += Time.deltaTime;
			currentTime = runningTimer;
			hudDisplayScript.UpdateTime(currentTime);
		}
	}

	public void PrepareThisSprintScores(ResourceSprintData sprintData)
	{
		// In PVP mode, state is reset only on the first run, so activeSprintData and personalBest
		// carry over from before. Other modes load the saved best placing and the track's personal
		// best.
		if(SprintGameplayManager.Instance.isPVPMode)
		{
			if(SprintGameplayManager.Instance.isFirstRun)
			{
				currentTime = 0;
				finishTime = 0;
				runningTimer = 0;
				currentBestPlacing = 0;
				isScoring = false;
				hudDisplayScript.ResetHUD();
			}
		}
		else
		{
			activeSprintData = sprintData;
			currentBestPlacing = SpeedwayGameManager.Instance.eventsMan.currentActiveSprintResult;
			personalBest = SpeedwayGameManager.Instance.progressMan.GetTrackPB(activeSprintData.TrackID);
			currentTime = 0;
			finishTime = 0;
			runningTimer = 0;
			isScoring = false;
			hudDisplayScript.ResetHUD();
		}
	}
	public void BeginScoring()
	{
		isScoring = true;
	}
	public void EndPlayerScoring()
    {
        isScoring = false;
        // EndScoring relies on this copy. If it never runs, finishTime stays 0.
        finishTime = currentTime;
    }
    public void EndScoring()
	{
		isScoring = false;		
		// A zero finish time is replaced by 999 before placing and display.
		if(finishTime == 0)
			finishTime = 999;

		DeterminePlacing();

        if (activeSprintData.IsSpecialEvent)
        {
            victoryUI.DisplaySpecialEventVictory(FinishTime, activeSprintData.Times, currentBestPlacing, activeSprintData.RaceFormat);
            CheckForBestScore();
        }
        else
        {
            float thisSprintsGoalTime = activeSprintData.Times;
            // The goal time includes the head-start delay when head start is on. For example,
            // Times 30 with delay 2 gives 32.
            if (SpeedwayGameManager.Instance.eventsMan.doHeadStart)
                thisSprintsGoalTime += activeSprintData.HeadStartDelay;
            
            victoryUI.DisplaySprintVictory(FinishTime, personalBest, thisSprintsGoalTime, currentBestPlacing, activeSprintData.Level);
            CheckForBestScore();
        }
    }
    public void EndScoringCrashed()
    {
        isScoring = false;
        // Dividing seconds by 60 records the time in minutes.
        SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Time, CurrentTime / 60, SpeedwayGameManager.Instance.eventsMan.activeSprintData.Vehicle, SpeedwayGameManager.Instance.eventsMan.currentSprintID);
    }
	private void CheckForBestScore()
	{
		// A personal best is recorded when the run is faster, or when no ghost is saved for the
		// track yet, so the first finish always counts. The PB time is saved even if
		// SavePBDataPoints returns early.
		if (FinishTime < personalBest || !StickPlayerPrefs.HasKey("pb_GhostData_" + activeSprintData.TrackID))
		{
			SavePBDataPoints();
			SpeedwayGameManager.Instance.progressMan.SaveTrackPB(activeSprintData.TrackID, FinishTime);
			victoryJuice.pbBroken = true;
		}

		// Scores go online only in debug builds and outside PVP mode.
		if (SpeedwayGameManager.Instance.doDevBuild && SpeedwayGameManager.Instance.sceneMan.currentGameMode != SprintGameMode.PVP)
		{
			onlineScoreMan.SendScoreOnline();
		}
	}

	/// <summary>
	/// Head-to-head and elimination races rank against the saved ghost's finish time, and other
	/// formats rank against the sprint's Times. Head start is added either way. Finishing at or
	/// under that value gives 1. Otherwise the result is compared with the last replay points minus
	/// 0.5 s: ReplayData2 gives 2, ReplayData1 gives 3, and anything slower gives 4. Without
	/// ReplayData2 the placing is 2. For example, check 30, finish 31 and ReplayData2 ending at 32:
	/// 31 ≤ 31.5, so placing is 2.
	/// </summary>
	private void DeterminePlacing()
	{
		int placing = 0;

		float placingCheck;
		if(SpeedwayGameManager.Instance.eventsMan.activeSprintData.RaceFormat == RaceFormats.Head_to_Head || SpeedwayGameManager.Instance.eventsMan.activeSprintData.RaceFormat == RaceFormats.Elimination_Race)
		{
			placingCheck = SpeedwayGameManager.Instance.eventsMan.m_h2hPBGhost.finishTime;
		}		
		else
			placingCheck = activeSprintData.Times;

		//determine ranking
		if (SpeedwayGameManager.Instance.eventsMan.doHeadStart)
			placingCheck += activeSprintData.HeadStartDelay;

		if(FinishTime <= placingCheck)
		{
			placing = 1;
		}
		else if(activeSprintData.ReplayData2 != null)
		{
			if(FinishTime <= activeSprintData.ReplayData2[activeSprintData.ReplayData2.Length - 1].timePoint - 0.5f)
			{
				placing = 2;
			}
			else if(FinishTime <= activeSprintData.ReplayData1[activeSprintData.ReplayData1.Length - 1].timePoint - 0.5f)
			{
				placing = 3;
			}
			else
			{
				placing = 4;
			}
		}
		else
		{
			placing = 2;
		}

		// Lower is better, so the stored best only moves down. A value of 0 means nothing has been
		// stored yet.
		if(placing < currentBestPlacing || currentBestPlacing == 0)
		{
			currentBestPlacing = placing;
			SpeedwayGameManager.Instance.eventsMan.currentActiveSprintResult = placing;
		}

		if (placing == 1)
			SprintGameplayManager.Instance.ResolveSprintResults(true);

		SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Time, CurrentTime / 60, SpeedwayGameManager.Instance.eventsMan.activeSprintData.Vehicle, SpeedwayGameManager.Instance.eventsMan.currentSprintID);
	}

	private void SavePBDataPoints()
    {
		// With no recorded points, nothing is saved locally and nothing is sent.
		if (SprintGameplayManager.Instance.GhostCarMan.replayRecorder.allSimpleReplayPoints.Count <= 0)
        {
			return;
        }
		
		GhostData ghostData = new GhostData();
        int pointsCount = SprintGameplayManager.Instance.GhostCarMan.replayRecorder.allSimpleReplayPoints.Count;
        // The ghost's finish time is the timePoint of the last recorded point.
        ghostData.finishTime = SprintGameplayManager.Instance.GhostCarMan.replayRecorder.allSimpleReplayPoints[pointsCount - 1].timePoint;
        ghostData.dataPoints = SprintGameplayManager.Instance.GhostCarMan.replayRecorder.allSimpleReplayPoints.ToArray();
		
		if (SprintGameplayManager.Instance.GhostCarMan.replayRecorder.wasLeftStart)
		{
			ghostData.startLane = GameStartLane.Left;
		}
		else
		{
			ghostData.startLane = GameStartLane.Right;
		}


        ghostData.uniqueTrackId = SpeedwayGameManager.Instance.eventsMan.currentTrackID;
		
		

        string ghostDataJsonString = JsonUtility.ToJson(ghostData);
        
        // Uses the same key prefix that CheckForBestScore tests, so a saved ghost stops
        // first-finish PB saves for this track.
        StickPlayerPrefs.SetString("pb_GhostData_" + ghostData.uniqueTrackId, ghostDataJsonString);
		
		StartCoroutine(SendPBData(ghostData));
    }
	
	/// <summary>
	/// Sends the new ghost with a player profile. The skin is set only while a gameplay manager
	/// exists. Nickname and race number come from prefs, falling back to the data of driver 0.
	/// </summary>
	private IEnumerator SendPBData(GhostData p_pbGhost)
	{
		SocialChallengeReceive pbData = new SocialChallengeReceive();
		pbData.playerProf = new PlayerProfile();
		pbData.playerProf.userID = SystemInfo.deviceUniqueIdentifier;
		pbData.playerProf.versionID = Application.version;
		
		if(SprintGameplayManager.Instance != null)
		{
			pbData.playerProf.currentSkin = SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID;
		}
		
		ResourceDriverData playerDriver = StickJsonData.Drivers.GetData<ResourceDriverData>(0);
		pbData.playerProf.raceNick = StickPlayerPrefs.GetString("StickPlayerName", playerDriver.DriverNickname);
		pbData.playerProf.raceNum = StickPlayerPrefs.GetString("StickPlayerNum", playerDriver.RaceNumber);
		pbData.playerProf.countryID = SpeedwayGameManager.Instance.sprintPlayerProfile.playerCountryCode;
		
		
		pbData.ghostData = p_pbGhost;
		
		string pvpGhostJson = JsonUtility.ToJson(pbData);

		string url = string.Empty;
		string authCode = string.Empty;
		// Release and non-release builds post to different endpoints. The Authorization header is
		// filled only for non-release builds and is sent empty otherwise.
		if (BuildInfo.IsReleaseBuild)
		{
			url = "https://www.sprint-scores.example/api/sprint/social/save";
		}
		else
		{
			url = "https://dev1.sprint-scores.example/api/sprint/social/save";
			authCode = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("USERNAME_PLACEHOLDER:PASSWORD_PLACEHOLDER"));
		}
		
		
		using (UnityWebRequest www = UnityWebRequest.Post(url, pvpGhostJson))
		{
			www.SetRequestHeader("Authorization", authCode);

			yield return www.Send();

			if (www.isError)
			{
			}
		}
    }
}
