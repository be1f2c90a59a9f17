/*
 * Shows one three-tier achievement row. UpdateAchievementUI reads the tracked stat and the
 * achievement's collected and ready flags to pick the next tier's target and reward, the progress
 * bar, the description and the earned stars. CollectThisAchievement asks the achievements manager
 * to collect, plays the star and reward effects for the highest collected tier, and then refreshes
 * the row after a two-second delay. SetupThisUI must run first so that achieveRef is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SingleAchievementUI : MonoBehaviour
{
    public TextMeshProUGUI achievementNameText, achievementDescriptionText, achievementPrizeTokensText, achievementProgressText;
    public GameObject starEarnedObj_1, starEarnedObj_2, starEarnedObj_3, achievementIncompleteObj, achievementCompleteObj, achievementReadyToCollectObj;
    public RectTransform thisRT;
    [NonSerialized] public AchievementReference achieveRef;
    public SprintUIAnimationScript starRevealAni_1, starRevealAni_2, starRevealAni_3;
    public Image fillBarImage;

    public Button collectButton;
    
    /// <summary>
    /// Stores the reference and renders it immediately; every later refresh reads this same
    /// reference.
    /// </summary>
    public void SetupThisUI(AchievementReference aRef)
    {
        achieveRef = aRef;
        UpdateAchievementUI();
    }

    /// <summary>
    /// Renders the completed view when tier 3 is collected. Otherwise it shows the first
    /// uncollected tier: Target3 after tier 2, Target2 after tier 1, else Target1. The star objects
    /// mirror the three collected flags.
    /// </summary>
    public void UpdateAchievementUI()
    {
        int curTarget = 0;
        
        var count = (int) SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(achieveRef.achieveType, VehicleType.None, 0);

        if (achieveRef.collected3)
        {
            achievementCompleteObj.SetActive(true);
            achievementIncompleteObj.SetActive(false);
            achievementReadyToCollectObj.SetActive(false);
            
            var desc = achieveRef.achieveDataRef.CompletedDescription;
            // The completed description gets the raw stat count put in place of {PROGRESS}, while
            // the in-progress description below gets the tier target in place of {TARGET}.
            desc = desc.Replace("{PROGRESS}", count.ToString());

            achievementDescriptionText.text = desc;
        }
        else
        {
            
            achievementCompleteObj.SetActive(false);
            achievementIncompleteObj.SetActive(true);

            // The ready badge shows if any tier is ready to collect, regardless of which tier is
            // currently targeted.
            if (achieveRef.readyToCollect3 || achieveRef.readyToCollect2 || achieveRef.readyToCollect1)
            {
                achievementReadyToCollectObj.SetActive(true);
            }
            else
            {
                achievementReadyToCollectObj.SetActive(false);
            }
            

            if (achieveRef.collected2)
            {
                curTarget = achieveRef.achieveDataRef.Target3;
                achievementPrizeTokensText.text = SpeedwayGameManager.Instance.rewardsMan.GetCurrencyIconString(achieveRef.achieveDataRef.CurrencyType_3) + achieveRef.achieveDataRef.Reward3.ToString();
            }
            else if (achieveRef.collected1)
            {
                curTarget = achieveRef.achieveDataRef.Target2;
                achievementPrizeTokensText.text = SpeedwayGameManager.Instance.rewardsMan.GetCurrencyIconString(achieveRef.achieveDataRef.CurrencyType_2) + achieveRef.achieveDataRef.Reward2.ToString();
            }
            else
            {
                curTarget = achieveRef.achieveDataRef.Target1;
                achievementPrizeTokensText.text = SpeedwayGameManager.Instance.rewardsMan.GetCurrencyIconString(achieveRef.achieveDataRef.CurrencyType_1) + achieveRef.achieveDataRef.Reward1.ToString();
            }
            
            achievementProgressText.text = count + "/" + curTarget;
            
            // The fill is count divided by the target. For example, 7 of 10 gives 0.7; a count
            // above the target is limited by Image.fillAmount's 0 to 1 range.
            fillBarImage.fillAmount = (float) count/curTarget;
            
            var desc = achieveRef.achieveDataRef.Description;
            desc = desc.Replace("{TARGET}", curTarget.ToString());

            achievementDescriptionText.text = desc;
        }

        achievementNameText.text = achieveRef.achieveDataRef.Title;
        
        if (achieveRef.collected1)
        {
            starEarnedObj_1.SetActive(true);
        }
        else
        {
            starEarnedObj_1.SetActive(false);
        }

        if (achieveRef.collected2)
        {
            starEarnedObj_2.SetActive(true);
        }
        else
        {
            starEarnedObj_2.SetActive(false);
        }

        if (achieveRef.collected3)
        {
            starEarnedObj_3.SetActive(true);
        }
        else
        {
            starEarnedObj_3.SetActive(false);
        }
    }

    /// <summary>
    /// The branch is chosen from the collected flags as they stand after the manager call, checking
    /// tier 3 first, so only the highest collected tier animates and pays out.
    /// </summary>
    public void CollectThisAchievement()
    {
        SpeedwayGameManager.Instance.achievementsManager.CollectAchievement(achieveRef.achieveType);

        // Reward fly-to Y is 3100 minus the row's and its parent's anchored Y. For example, a row
        // at -400 under a parent at 200 gives 3300, and it is paired with a fixed X of 498.
        var tempY = 2750 - thisRT.anchoredPosition.y - this.transform.parent.gameObject.GetComponent<RectTransform>().anchoredPosition.y + 350;

        var targetPos = new Vector2(498, tempY);
        
        if (achieveRef.collected3)
        {
            starEarnedObj_3.SetActive(true);
            starRevealAni_3.BeginAnimation(true);
            // Pre-warms the currency's reward UI before both the currency and XP reward effects
            // are shown from the same target position.
            SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.PreWarmUIForTokens(achieveRef.achieveDataRef.CurrencyType_3);
            SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.ShowRewardsUIForCurrency(achieveRef.achieveDataRef.CurrencyType_3, achieveRef.achieveDataRef.Reward3, targetPos, false);
            SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.ShowRewardsUIForCurrency(RewardType.ExperiencePoints, achieveRef.achieveDataRef.XPReward_3, targetPos, false);
        }
        else if (achieveRef.collected2)
        {
            starEarnedObj_2.SetActive(true);
            starRevealAni_2.BeginAnimation(true);
            SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.PreWarmUIForTokens(achieveRef.achieveDataRef.CurrencyType_2);
            SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.ShowRewardsUIForCurrency(achieveRef.achieveDataRef.CurrencyType_2, achieveRef.achieveDataRef.Reward2, targetPos, false);
            SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.ShowRewardsUIForCurrency(RewardType.ExperiencePoints, achieveRef.achieveDataRef.XPReward_2, targetPos, false);
        }
        else if (achieveRef.collected1)
        {
            starEarnedObj_1.SetActive(true);
            starRevealAni_1.BeginAnimation(true);
            SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.PreWarmUIForTokens(achieveRef.achieveDataRef.CurrencyType_1);
            SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.ShowRewardsUIForCurrency(achieveRef.achieveDataRef.CurrencyType_1, achieveRef.achieveDataRef.Reward1, targetPos, false);
            SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.ShowRewardsUIForCurrency(RewardType.ExperiencePoints, achieveRef.achieveDataRef.XPReward_1, targetPos, false);
        }
        
        MetaMapManager.Instance.mapUIMan.mainMenuPanel.UpdateAcheivementNotif();

        // Refreshing waits for the coroutine so the star animation and reward effects can play
        // first.
        StartCoroutine(TurnButtonOnAgainOnDelay());
    }

    /// <summary>
    /// Hides the ready badge at once, refreshes the whole row after two seconds, and during
    /// onboarding tells the onboarding map that an achievement was collected.
    /// </summary>
    IEnumerator TurnButtonOnAgainOnDelay()
    {
        achievementReadyToCollectObj.SetActive(false);
        yield return new WaitForSeconds(2);
        UpdateAchievementUI();

        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckAchievementCollected();
        }
    }
}
