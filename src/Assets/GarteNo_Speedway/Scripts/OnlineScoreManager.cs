using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace GarteNo.Sprint.Rewards
{
    /// <summary>
    /// Sends the player's finished run (time and replay) to the online scores of the track.
    /// </summary>
    public class OnlineScoreManager : MonoBehaviour
    {
        public ScoreManager scoreMan;

        public void SendScoreOnline()
        {
            EventsManager eventsMan = SpeedwayGameManager.Instance.eventsMan;
            ReplayRecorder recorder = SprintGameplayManager.Instance.GhostCarMan.replayRecorder;
            ResourceDriverData playerDriver = StickJsonData.Drivers.GetData<ResourceDriverData>(0);

            OnlineScoreFormat score = new OnlineScoreFormat();
            score.uniqueSprintID = eventsMan.currentSprintID;
            score.trackID = eventsMan.activeSprintData.TrackID;
            score.userID = SystemInfo.deviceUniqueIdentifier;
            score.userName = StickPlayerPrefs.GetString("StickPlayerName", playerDriver.DriverNickname);
            score.deviceID = SystemInfo.deviceUniqueIdentifier;
            score.deviceModel = SystemInfo.deviceModel;
            score.pbTime = scoreMan.FinishTime;
            score.leftStart = recorder.wasLeftStart;
            score.rightStart = recorder.wasRightStart;
            score.textureID = SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID;
            score.raceNum = StickPlayerPrefs.GetString("StickPlayerNum", playerDriver.RaceNumber);
            score.pbDataPoints = new List<SimpleReplayDataPoint>(recorder.allSimpleReplayPoints);

            StartCoroutine(SendScore(JsonUtility.ToJson(score)));
        }

        IEnumerator SendScore(string scoreJson)
        {
            string url;
            string authCode = string.Empty;
            if (BuildInfo.IsReleaseBuild)
            {
                url = "https://www.sprint-scores.example/api/sprint/score/save";
            }
            else
            {
                url = "https://dev1.sprint-scores.example/api/sprint/score/save";
                authCode = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("USERNAME_PLACEHOLDER:PASSWORD_PLACEHOLDER"));
            }

            using (UnityWebRequest www = UnityWebRequest.Post(url, scoreJson))
            {
                www.SetRequestHeader("Authorization", authCode);

                yield return www.Send();

                if (www.isError)
                {
                    Debug.Log("Online score not sent: " + url);
                }
            }
        }
    }
}
