/*
 * Runs whole-map operations over every idle earner in the IdleEarnManager passed to the
 * constructor: collecting all bases into a single reward, checking or forcing full bases, and
 * scheduling a local notification for when they fill.
 */
using System;
using UnityEngine;

public class IdleEarnBaseInfo : MonoBehaviour
{
    private IdleEarnManager _idleEarnManager;

    public IdleEarnBaseInfo(IdleEarnManager idleEarnManager)
    {
        _idleEarnManager = idleEarnManager;
    }

    public void CollectAllBases()
    {
        float allEarnings = 0;
        for (int i = 0; i < _idleEarnManager.allIdleEarners.Count; i++)
        {
            // Each amount is read before CollectEarnings zeroes it; the float total is truncated
            // to an int for the reward and its display.
            allEarnings += _idleEarnManager.allIdleEarners[i].currentEarnedAmount;
            _idleEarnManager.allIdleEarners[i].CollectEarnings();
        }

        SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.Nuts, (int)allEarnings, "BaseCollected", "All");
        MetaMapManager.Instance.metaRewardsUI.ShowRewardsUIForCurrency(RewardType.Nuts, (int)allEarnings, new Vector2(498f, 1024f), true);
    }

    public bool CheckBasesAreAllFull()
    {
        bool allIsFull = true;

        // With no earners the answer is false; otherwise it is true only if every earner has
        // reached its cap.
        if (_idleEarnManager.allIdleEarners.Count == 0)
        {
            allIsFull = false;
        }

        for (int i = 0; i < _idleEarnManager.allIdleEarners.Count; i++)
        {
            if (_idleEarnManager.allIdleEarners[i].currentEarnedAmount < _idleEarnManager.allIdleEarners[i].earningCap)
            {
                allIsFull = false;
            }
        }

        return allIsFull;
    }

    public void FillAllBases()
    {
        for (int i = 0; i < _idleEarnManager.allIdleEarners.Count; i++)
        {
            // Adding the whole cap always reaches the cap through AddEarn's clamp, and
            // checkComplete true makes each earner stop earning.
            _idleEarnManager.allIdleEarners[i].AddEarn((int)_idleEarnManager.allIdleEarners[i].earningCap, true);
        }
    }

    public void CalculateFullTimerForNotifications()
    {
        int closestTimeTillFull = 0;

        for (int i = 0; i < _idleEarnManager.allIdleEarners.Count; i++)
        {
            // Keeps the largest secondsRemaining, the time until the last base fills: 90 s and 300
            // s give 300 s. If none is positive, nothing is scheduled.
            if (closestTimeTillFull < _idleEarnManager.allIdleEarners[i].secondsRemaining)
            {
                closestTimeTillFull = _idleEarnManager.allIdleEarners[i].secondsRemaining;
            }
        }

        if (closestTimeTillFull > 0)
        {
            var basesFullTime = DateTime.Now.AddSeconds(closestTimeTillFull);

            if (basesFullTime > DateTime.Now)
            {
                var constantData = StickJsonData.Constants.Get("local_notif_bases");

                // The notification is registered only when the local_notif_bases constant exists;
                // its value becomes the message.
                if (constantData != null)
                {
                    SpeedwayGameManager.Instance.LocalNotificationManager.RegisterNotification(new LocalNotificationData
                    {
                        ID = "BasesFull",
                        TriggerDate = basesFullTime,
                        Title = "Stick Sprint",
                        Message = constantData.Value
                    });
                }
            }
        }
    }
}
