/*
 * Tracks the idle earnings of one base linked to another city by a chain of road tiles. It earns
 * one unit per fixed interval up to a cap, and keeps its timers and amount in StickPlayerPrefs so
 * progress carries over while the game is closed. SetupEarner builds the storage keys and then
 * either restarts the timers or restores them, catching up on time that passed offline. DoEarning
 * turns wall-clock time since the last earn into whole earns. AddEarn clamps the amount at the
 * cap; reaching the cap from DoEarning calls EarningIsFull, which stops earning until
 * CollectEarnings resets everything.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BaseIdleEarners
{
    public IdleEarnManager idleMan;    
    public CityBaseConnection connectionRef;
    public CityBaseTileHandler thisBase;
    public string thisCityID;
    public string connectedCityID;
    public string connectedCityName;
    public string earningTimeRemainingString;
    public int secondsRemaining;
    public float earningCountdown_Seconds { get; private set; }
    public float earningTime_PerEarn;

    public float earningCap;
    public float earnTimePerTile_Seconds;
    public float currentEarnedAmount;    
    public bool isEarning;    
    public int testIndex;
    public DateTime startingTimer;
    public DateTime lastEarnTimer;
    public GameObject associatedHelmetPrefab;

    private string idleStartString;
    private string lastEarnString;
    private string currentIdleString;

    public void SetupEarner(bool doReset, int baseIndex = 0)
    {
        // The keys combine both city IDs, so connectedCityID and thisCityID must be set before
        // this runs; every prefs read and write in this class depends on these three keys.
        idleStartString = "IdleStartTimer_" + connectedCityID + "_" + thisCityID;
        lastEarnString = "LastEarnTimer_" + connectedCityID + "_" + thisCityID;
        currentIdleString = "CurrentIdleEarn_" + connectedCityID + "_" + thisCityID;

        // A reset discards any stored progress, starting both timers now with a zero amount.
        if(doReset)
        {
            startingTimer = DateTime.Now;
            lastEarnTimer = startingTimer;

            StickPlayerPrefs.SetDate(idleStartString, DateTime.Now);
            StickPlayerPrefs.SetDate(lastEarnString, DateTime.Now);
            currentEarnedAmount = 0;

            DetermineEarning();
        }
        else
        {            
            if(StickPlayerPrefs.HasKey(idleStartString))
            {                
                startingTimer = StickPlayerPrefs.GetDate(idleStartString);
                lastEarnTimer = StickPlayerPrefs.GetDate(lastEarnString, DateTime.Now);
            
                currentEarnedAmount = StickPlayerPrefs.GetFloat(currentIdleString);

                // DetermineEarning runs first so earningTime_PerEarn is set before the catch-up
                // divides by it, and again afterwards so secondsRemaining reflects the caught-up
                // amount.
                DetermineEarning();
                CheckEarnSinceLastLoad();
                DetermineEarning();
            }
            else
            {                           
                // No stored start key means this connection has never earned, so timers start now
                // and currentEarnedAmount keeps whatever value it already holds.
                startingTimer = DateTime.Now;
                lastEarnTimer = startingTimer;

                StickPlayerPrefs.SetDate(idleStartString, DateTime.Now);
                StickPlayerPrefs.SetDate(lastEarnString, DateTime.Now);

                DetermineEarning();
            }
        }

        earningCountdown_Seconds = 0;

        StickPlayerPrefs.SetFloat(currentIdleString, currentEarnedAmount);
        StickPlayerPrefs.Save();

        StartEarning();
    }

    private void CheckEarnSinceLastLoad()
    {
        // Counts whole earn intervals since the stored last-earn time: 95 s elapsed at 30 s per
        // earn gives 3 earns, and the timer moves forward 90 s so the leftover 5 s keeps counting.
        // checkComplete is false, so this catch-up never stops earning itself; StartEarning
        // decides that from the cap.
        TimeSpan timeSinceLastEarn = DateTime.Now - lastEarnTimer;
        float pendingCountdown = (float)timeSinceLastEarn.TotalSeconds;

        int numberOfEarnsSinceLastLoad = (int)(pendingCountdown / earningTime_PerEarn);
        
        if (numberOfEarnsSinceLastLoad > 0)
        {
            AddEarn(numberOfEarnsSinceLastLoad, false);
        }
        
        lastEarnTimer = lastEarnTimer.AddSeconds(numberOfEarnsSinceLastLoad * earningTime_PerEarn);
        StickPlayerPrefs.SetDate(lastEarnString, lastEarnTimer);
    }

    public void DetermineEarning()
    {
        // The interval grows with chain length. Example: 10 s per tile and 3 tiles give 30 s; with
        // cap 5, earned 2 and countdown 0, the fill is (5 − 2 − 1) × 30 = 60 and secondsRemaining
        // = 30 − 0 + 60 = 90, the time for the 3 earns still needed.
        earningTime_PerEarn = earnTimePerTile_Seconds * connectionRef.connectedChain.Count;

        float remainingBaseFill = (earningCap - currentEarnedAmount - 1) * earningTime_PerEarn;
        secondsRemaining = (int)(earningTime_PerEarn - earningCountdown_Seconds + remainingBaseFill);
    }

    public void StartEarning()
    {
        if (currentEarnedAmount < earningCap)
        {
            isEarning = true;
        }
    }

    public void DoEarning()
    {
        if (isEarning)
        {
            // Progress comes from wall-clock time rather than summed frame time, so calls may be
            // irregular, and several earns that fall due at once are added together.
            TimeSpan timeSinceLastEarn = DateTime.Now - lastEarnTimer;
            earningCountdown_Seconds = Mathf.Max(0, (float)timeSinceLastEarn.TotalSeconds);

            float remainingBaseFill = (earningCap - currentEarnedAmount - 1) * earningTime_PerEarn;
            secondsRemaining = (int)(earningTime_PerEarn - earningCountdown_Seconds + remainingBaseFill);

            if (earningCountdown_Seconds >= earningTime_PerEarn)
            {
                int numberOfEarns = (int)(earningCountdown_Seconds / earningTime_PerEarn);
                AddEarn(numberOfEarns, true);

                // If AddEarn just filled the base, EarningIsFull has already set lastEarnTimer to
                // now, so it is not advanced again.
                if (isEarning)
                {
                    lastEarnTimer = lastEarnTimer.AddSeconds(earningTime_PerEarn * numberOfEarns);
                }
                StickPlayerPrefs.SetDate(lastEarnString, lastEarnTimer);                
                StickPlayerPrefs.Save();                
            }
        }
    }

    public void AddEarn(int addAmount, bool checkComplete)
    {
        // The amount is clamped to earningCap and written to prefs but not saved here; SetupEarner
        // and DoEarning call Save.
        this.currentEarnedAmount += addAmount;

        if (this.currentEarnedAmount > this.earningCap)
        {
            this.currentEarnedAmount = this.earningCap;
        }

        StickPlayerPrefs.SetFloat(currentIdleString, this.currentEarnedAmount);

        if (checkComplete)
        {
            if (this.currentEarnedAmount >= this.earningCap)
            {
                EarningIsFull();
            }
        }

        if (thisBase != null)
        {
            thisBase.UpdateBaseFillAmount();
        }
    }

    public void EarningIsFull()
    {
        isEarning = false;
        this.currentEarnedAmount = this.earningCap;
        // Restarts the last-earn time at the moment the base filled and zeroes the countdown
        // display value.
        lastEarnTimer = DateTime.Now;
        StickPlayerPrefs.SetDate(lastEarnString, lastEarnTimer);
        secondsRemaining = 0;
    }

    public void CollectEarnings()
    {        
        // Zeroes the amount and restarts both timers, so callers must read currentEarnedAmount
        // before this call, as CollectAllBases does.
        SetupEarner(true);

        if (thisBase != null)
        {            
            thisBase.UpdateBaseFillAmount();
        }
    }
}
