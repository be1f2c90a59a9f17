/*
 * A MonoBehaviour that presents achievement, leaderboard and notification entry points. None of
 * its methods reads or changes any state, so they may be called in any order.
 */
using UnityEngine;

public class SprintMobilePlatformServices : MonoBehaviour
{
    void Awake()
    {
    }
    
    public void ShowAchievementUI()
    {
    }

    public void GetAchievement(string achieveID)
    {
    }

    public void IncrementAchievement(string achieveID)
    {
    }

    public void ResetAchievements()
    {
    }

    public void ShowLeaderboardUI()
    {
    }

    public void UpdateLeaderboard(string leaderboardID, float score)
    {
    }

    public void SetNotification(string notificationTitle, string notificationMessage, int timeInSeconds)
    {
    }
}
