/*
 * Wraps Google Play Games sign-in, leaderboards and achievements. SetupSocial must run first: it
 * configures the platform to request an ID token, activates it and starts sign-in. The other
 * methods check the signed-in state and quietly do nothing when it is false. Leaderboard and
 * achievement IDs come from the game's city and achievement data, looked up by the caller's key.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

/// <summary>
/// SocialHandler
/// This class acts as an extension to the Google Play Games SDK
/// </summary>
public class SocialHandler : MonoBehaviour
{
    public void SetupSocial()
    {
                PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                                                                 .RequestServerAuthCode(false)
                                                                .RequestIdToken()
                                        .Build();

                PlayGamesPlatform.InitializeInstance(config);

                // Recommended for debugging:
                PlayGamesPlatform.DebugLogEnabled = true;

                // Activate the Google Play Games platform
                PlayGamesPlatform.Activate();

                //Authenticate Local User
               if(Social.localUser.authenticated == false)
               {
                    // The callback ignores the success flag, so the analytics user property is set
                    // whether or not sign-in worked.
                    Social.localUser.Authenticate((bool success) =>
                    {
                AnalyticsManager.Instance.SetPlatformUserProperty();
                    
                    });
               }
    }

    public void ShowLeaderboard(string cityID)
    {
        if (Social.localUser.authenticated)
        {
            string leaderboardId = string.Empty;

            leaderboardId = StickJsonData.Cities.GetData<ResourceCityData>(cityID).LB_Google;

            PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId);
        }
    }

    public static string GetUserID()
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            return PlayGamesPlatform.Instance.localUser.id;
        }

        // Callers get an empty string, not null, when no user is signed in.
        return string.Empty;
    }

    public void ShowAchievements()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
    }

    public void ReportScoreToLeaderboard(string cityID, float finishTime)
    {
        if (Application.isEditor) { return; }

        string leaderboardId = string.Empty;

        // The city lookup runs before the sign-in check, so it happens even when the score is not
        // sent.
        leaderboardId = StickJsonData.Cities.GetData<ResourceCityData>(cityID).LB_Google;

        if (Social.localUser.authenticated)
        {
            // Seconds become whole milliseconds, truncated toward zero: 12.3456 s is reported as
            // 12345.
            Social.ReportScore((int) (finishTime * 1000), leaderboardId, (bool success) =>
            {
            });
        }
    }

    public void ReportAchievementProgress(string achievementID, float progress, int achievementLevel)
    {
        if (Application.isEditor) { return; }

        // Zero progress is dropped before any lookup. The value is later truncated to an int, so
        // 0.5 passes this check yet increments by 0.
        if (progress == 0f) { return; }

        string achieveID = string.Empty;
        // Only level 1 maps to an ID. Any other level leaves achieveID empty, and nothing is
        // reported.
        switch (achievementLevel)
        {
            case 1:
                achieveID = StickJsonData.Achievements.GetData<ResourceAchievementData>(achievementID).AchievementGoogle_1;
                break;
            default:
                break;
        }

        if (achieveID != string.Empty)
        {
            if (Social.localUser.authenticated)
            {
                PlayGamesPlatform.Instance.IncrementAchievement(achieveID, (int) progress, (bool success) =>
                {
                    if (success)
                        Debug.Log("Succesfully Incremented Achievements");
                    else
                        Debug.Log("Failed To Increment Achievement");
                });
            }
        }
    }
}
