using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The achievements panel: one row per achievement of the AchievementsManager, each with its progress, stars and
/// collect button.
/// </summary>
public class AchievementPanelUI : SprintUIScreen
{
    public SingleAchievementUI achievementUIPrefab;
    public RectTransform achievementParent;
    public float yPerAchievement = 300f;

    [NonSerialized] public List<SingleAchievementUI> allAchievementPrefabs = new List<SingleAchievementUI>();

    public void SetupAchievementUI()
    {
        for (int i = 0; i < allAchievementPrefabs.Count; i++)
        {
            Destroy(allAchievementPrefabs[i].gameObject);
        }
        allAchievementPrefabs.Clear();

        List<AchievementReference> achievements = SpeedwayGameManager.Instance.achievementsManager.allAchievements;
        for (int i = 0; i < achievements.Count; i++)
        {
            SingleAchievementUI achievementUI = Instantiate(achievementUIPrefab, achievementParent);
            achievementUI.gameObject.SetActive(true);
            achievementUI.thisRT.anchoredPosition = new Vector2(0f, -yPerAchievement * i);
            achievementUI.SetupThisUI(achievements[i]);
            achievementUI.collectButton.onClick.AddListener(achievementUI.CollectThisAchievement);
            allAchievementPrefabs.Add(achievementUI);
        }

        achievementParent.sizeDelta = new Vector2(achievementParent.sizeDelta.x, yPerAchievement * achievements.Count);
    }

    public void UpdateAchievementUI()
    {
        for (int i = 0; i < allAchievementPrefabs.Count; i++)
        {
            allAchievementPrefabs[i].UpdateAchievementUI();
        }
    }

    public override void EnableUIScreen()
    {
        base.EnableUIScreen();
        UpdateAchievementUI();
    }
}
