using System;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using Firebase.Analytics;
using UnityEngine;
using Xunit;

/// <summary>The progress the persistent managers keep: wallet, boxes, skin parts, daily deals, achievements,
/// special events and local notifications.</summary>
public partial class CoreTests
{
    static RewardManager Rewards { get { return SpeedwayGameManager.Instance.rewardsMan; } }

    static bool Logged(int since, string eventName, string parameter, string value)
    {
        return FirebaseAnalytics.LoggedEvents.Skip(since).ToArray()
            .Any(e => e.Key == eventName && e.Value.Any(p => p.Name == parameter && p.Value == value));
    }

    [Fact]
    public void TheBootLoadsTheSavedWalletBoxesAndQueueAndALightResetLoadsThemOnce()
    {
        SpeedwayGameManager gm = BootOnMap(() =>
        {
            StickPlayerPrefs.SetInt("HardCurrencyVal", 77);
            StickPlayerPrefs.SetInt("SoftCurrencyVal", 300);
            StickPlayerPrefs.SetString("BoxSlot_BoxID_0", "box_rookie_01");
            StickPlayerPrefs.SetDate("BoxSlot_OpenTime_0", DateTime.Now.AddMinutes(-1));
            StickPlayerPrefs.SetInt("BoxSlot_BoxType_1", 1);
            StickPlayerPrefs.SetString("StickSprintBoxAwards_0", "box_store_02");
            StickPlayerPrefs.SetInt("VehicleParts_skin_car_3", 2);
        });

        Assert.Equal(77, Rewards.hardCurrencyVal);
        Assert.Equal(300, Rewards.softCurrencyVal);
        Assert.True(Rewards.boxSlots[0].readyToOpen);
        Assert.Equal("box_champ_01", Rewards.boxSlots[1].boxData.BoxID);
        Assert.False(Rewards.boxSlots[1].isUnlocking);
        Assert.False(Rewards.boxSlots[2].hasBox);
        Assert.Equal(new[] { "box_store_02" }, Rewards.toBeAwardedBoxes);
        Assert.Equal(2, Rewards.GetSkinDisplayaData("skin_car_3").currentNumber);

        gm.StartCoroutine(gm.DoLighterReset());
        Assert.True(Play.Until(() => gm.sceneMan.isAsyncLoading, 5f));
        Assert.True(Play.Until(() => OnMap(gm), 20f));

        Assert.Equal(new[] { "box_store_02" }, Rewards.toBeAwardedBoxes);
        Assert.Equal(StickJsonData.Skins.DataCount, Rewards.skinDisplayData.Count);
    }

    [Fact]
    public void CurrencyIsEarnedAndSpentWithItsAnalyticsAndExperienceRaisesTheLevel()
    {
        BootOnMap();
        int logged = FirebaseAnalytics.LoggedEvents.Count;
        int soft = Rewards.softCurrencyVal;

        Rewards.AddReward(RewardType.Soft_Currency, 12000, "Sprint", "52");
        Rewards.SpendReward(RewardType.Soft_Currency, 500, "Store", "tile");
        Rewards.SpendReward(RewardType.Hard_Currency, 100000, "Store", "box");
        Rewards.AddReward(RewardType.ExperiencePoints, 260);

        Assert.Equal(soft + 11500, StickPlayerPrefs.GetInt("SoftCurrencyVal"));
        Assert.Equal(RewardManager.ValueToAbbreviatedValue(soft + 11500), MetaMapManager.Instance.metaRewardsUI.softCurrencyText.text);
        Assert.Equal(0, Rewards.GetCurrencyValue(RewardType.Hard_Currency));
        Assert.True(Logged(logged, "Earn", "VirtualCurrencyAmount", "12000"));
        Assert.True(Logged(logged, "Burn", "BurnType", "Store"));
        Assert.Equal(3, SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel);
        Assert.Equal("12k", RewardManager.ValueToAbbreviatedValue(12000));
        Assert.Equal("12.3k", RewardManager.ValueToAbbreviatedValue(12345));
        Assert.Equal("250k", RewardManager.ValueToAbbreviatedValue(250400));
        Assert.Equal("1.5m", RewardManager.ValueToAbbreviatedValue(1500000));
        Assert.Equal("9999", RewardManager.ValueToAbbreviatedValue(9999));
    }

    [Fact]
    public void NutsPastEachGachaStepBecomeXPBoxesAndAdvanceTheStep()
    {
        BootOnMap();
        SprintPlayerProfile profile = SpeedwayGameManager.Instance.sprintPlayerProfile;

        Rewards.AddReward(RewardType.Nuts, 45);
        Assert.True(Rewards.CheckTokensForGacha());

        Assert.Equal(15, Rewards.currentXPVal);
        Assert.Equal(2, StickPlayerPrefs.GetInt("StickSprintGachaTokenProgressIndex"));
        Assert.Equal(30, Rewards.currentGachaReward.Gacha);
        Assert.Equal(2f, profile.GetTrackedStatValue(StatTrackingActionType.XP_Level, VehicleType.None, 0));
        Assert.False(Rewards.CheckTokensForGacha());
    }

    [Fact]
    public void ARaceBoxFillsAFreeSlotUnlocksOnATimerAndOpensWhenFastTracked()
    {
        BootOnMap();
        int hard = Rewards.hardCurrencyVal = 100;
        int soft = Rewards.softCurrencyVal;

        Rewards.AddReward_BoxSlot("rookieBoxArray");
        Assert.Equal("box_rookie_01", StickPlayerPrefs.GetString("BoxSlot_BoxID_0"));
        Assert.Equal(1, StickPlayerPrefs.GetInt("BoxArrayIndex_rookieBoxArray"));
        Rewards.BeginUnlockingBox(0);
        Assert.True(Rewards.boxSlots[0].isUnlocking);
        Assert.InRange((StickPlayerPrefs.GetDate("BoxSlot_OpenTime_0") - DateTime.Now).TotalMinutes, 14.9, 15);
        int cost = Rewards.GetBoxUnlockCost_New(0);
        Assert.Equal(15, cost);

        Rewards.FastTrackAvailableBoxInSlot_New(0);

        Assert.Equal(hard - cost, StickPlayerPrefs.GetInt("HardCurrencyVal"));
        Assert.True(Rewards.softCurrencyVal > soft);
        Assert.False(Rewards.boxSlots[0].hasBox);
        Assert.False(StickPlayerPrefs.HasKey("BoxSlot_BoxID_0"));
    }

    [Fact]
    public void ABoxWaitingInASlotBecomesReadyWhenItsTimeComesAndFullSlotsTakeNoMoreBoxes()
    {
        BootOnMap(() =>
        {
            for (int i = 0; i < 4; i++) StickPlayerPrefs.SetString("BoxSlot_BoxID_" + i, "box_pro_01");
            StickPlayerPrefs.SetDate("BoxSlot_OpenTime_2", DateTime.Now.AddSeconds(1));
        });
        Assert.True(Rewards.boxSlots[2].isUnlocking);

        Rewards.AddReward_BoxSlot("rookieBoxArray");
        Assert.Equal(0, StickPlayerPrefs.GetInt("BoxArrayIndex_rookieBoxArray"));
        System.Threading.Thread.Sleep(1100);
        Host.Execute("frames 1");

        Assert.True(Rewards.boxSlots[2].readyToOpen);
        Assert.All(Rewards.boxSlots, slot => Assert.Equal("box_pro_01", slot.boxData.BoxID));
    }

    [Fact]
    public void TheDailyBoxOpensOnceADayAndRemindsThePlayerWhenTheNextIsReady()
    {
        SpeedwayGameManager gm = BootOnMap();
        int soft = Rewards.softCurrencyVal;

        Rewards.OpenDailyGacha(true);

        Assert.True(Rewards.hasCollectedLastDailyBox);
        DateTime next = StickPlayerPrefs.GetDate("LastDailyBoxCollectionTime");
        Assert.InRange((next - DateTime.Now).TotalHours, 23.9, 24);
        Assert.True(Rewards.softCurrencyVal > soft);
        Host.Execute("focus off");
        Assert.Contains(NotificationManager.Scheduled, n => n.Value.Message == StickJsonData.Constants.Get("local_notif_daily").Value);
    }

    [Fact]
    public void AStoreBoxIsQueuedUnderItsOwnIdAndLeavesTheQueueWhenAwarded()
    {
        BootOnMap();

        Rewards.AddReward_StoreBox("box_store_01");
        Rewards.AddReward_StoreBox("box_store_02");
        Assert.Equal("box_store_01", StickPlayerPrefs.GetString("StickSprintBoxAwards_0"));
        Assert.Equal("box_store_02", StickPlayerPrefs.GetString("StickSprintBoxAwards_1"));

        Rewards.SpendReward("box_store_01", 1);

        Assert.Equal(new[] { "box_store_02" }, Rewards.toBeAwardedBoxes);
        Assert.Equal("box_store_02", StickPlayerPrefs.GetString("StickSprintBoxAwards_0"));
        Assert.False(StickPlayerPrefs.HasKey("StickSprintBoxAwards_1"));
    }

    [Fact]
    public void SkinPartsAddUpAndPartsOfAnOwnedSkinTurnIntoSoftCurrency()
    {
        BootOnMap();
        string starter = StickJsonData.Drivers.GetData<ResourceDriverData>(0).VehicleSkinID;
        Assert.Equal(5, Rewards.GetSkinDisplayaData(starter).currentNumber);
        SpeedwayGameManager.Instance.sprintPlayerProfile.ReceiveNewVehicleSkin("skin_car_3");
        int soft = Rewards.softCurrencyVal;

        Rewards.AddSkinPart("skin_racer_2", 3);
        Assert.Equal(3, StickPlayerPrefs.GetInt("VehicleParts_skin_racer_2"));
        Assert.True(Rewards.GetSkinDisplayaData("skin_racer_2").justReceivedFirstPart);
        Assert.Equal(soft, Rewards.softCurrencyVal);

        Rewards.AddSkinPart("skin_car_3", 2);
        Assert.Equal(soft + 20, Rewards.softCurrencyVal);
        Rewards.AddSkinPart(starter, 1);
        Assert.Equal(soft + 30, Rewards.softCurrencyVal);
        Assert.Equal(5, StickPlayerPrefs.GetInt("VehicleParts_skin_car_3"));
    }

    [Fact]
    public void PresetTilesAreKeptInOrderAndSpentFromTheFront()
    {
        BootOnMap();

        Rewards.AddReward_PresetTile("d_s_e", 2);
        Rewards.AddReward_PresetTile("a_c_w", 1);
        Rewards.SpendReward(RewardType.Preset_Tiles, 1);

        Assert.Equal(new[] { "d_s_e", "a_c_w" }, Rewards.presetTileIDs);
        Assert.Equal(2, StickPlayerPrefs.GetInt("StickSprintPresetTileVal"));
        Assert.Equal("a_c_w", StickPlayerPrefs.GetString("StickSprintPresetTileID_1"));
    }

    [Fact]
    public void AnApprovedTokenPackPurchaseAddsItsHardCurrencyAndADeclinedOneAddsNothing()
    {
        BootOnMap();
        ResourceHardCurrencyData pack = StickJsonData.HardCurrency.GetData<ResourceHardCurrencyData>(0);
        SingleTokenStoreUI item = Play.Spawn<SingleTokenStoreUI>("pack");
        item.hardRef = pack;
        int hard = Rewards.hardCurrencyVal;

        Rewards.AttemptToPurchaseTokens(item);
        Host.Execute("frames 2");
        Assert.Equal(hard, Rewards.hardCurrencyVal);

        UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchaseForTest = true;
        Rewards.AttemptToPurchaseTokens(item);
        Host.Execute("frames 2");
        Assert.Equal(hard + pack.Currency, StickPlayerPrefs.GetInt("HardCurrencyVal"));
    }

    [Fact]
    public void NineDailyDealsAreDrawnForThePlayersLevelAndKeptForTheDay()
    {
        BootOnMap();
        List<ResourceDailyDealData> deals = Rewards.activeDailyDeals.ToList();

        Assert.Equal(9, deals.Count);
        for (int k = 0; k < 9; k++)
        {
            Assert.Equal(k + 1, deals[k].Placement);
            Assert.Equal(deals[k].DealID.ToString(), StickPlayerPrefs.GetString("ActiveStoreTile_" + k));
            Assert.Equal(deals[k].Available, StickPlayerPrefs.GetInt("AvailableStore" + (k + 1)));
        }

        Rewards.SetupActiveDailyDeals();
        Assert.Equal(deals, Rewards.activeDailyDeals);
    }
}
