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
            StickPlayerPrefs.SetInt("VehicleParts_3", 2);
            StickPlayerPrefs.SetInt("StickSprintPresetTileVal", 1);
            StickPlayerPrefs.SetString("StickSprintPresetTileID_0", "d_s_e");
        });

        Assert.Equal(77, Rewards.hardCurrencyVal);
        Assert.Equal(300, Rewards.softCurrencyVal);
        Assert.True(Rewards.boxSlots[0].readyToOpen);
        Assert.Equal("box_champ_01", Rewards.boxSlots[1].boxData.BoxID);
        Assert.False(Rewards.boxSlots[1].isUnlocking);
        Assert.False(Rewards.boxSlots[2].hasBox);
        Assert.Equal(new[] { "box_store_02" }, Rewards.toBeAwardedBoxes);
        Assert.Equal(2, Rewards.GetSkinDisplayData("3").currentNumber);

        MetaMapManager.Instance.ResetDataAndGame();
        Assert.True(Play.Until(() => gm.sceneMan.isAsyncLoading, 5f));
        Assert.True(Play.Until(() => OnMap(gm), 20f));

        Assert.Equal(new[] { "box_store_02" }, Rewards.toBeAwardedBoxes);
        Assert.Equal(new[] { "d_s_e" }, Rewards.presetTileIDs);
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
        BootOnMap(() => StickPlayerPrefs.SetInt("HardCurrencyVal", 100));
        int hard = 100;
        int soft = Rewards.softCurrencyVal;

        Rewards.AddReward_BoxSlot("rookieBoxArray");
        Assert.Equal("box_rookie_01", StickPlayerPrefs.GetString("BoxSlot_BoxID_0"));
        Assert.Equal(1, StickPlayerPrefs.GetInt("BoxArrayIndex_rookieBoxArray"));
        Rewards.BeginUnlockingBox(0);
        Assert.True(Rewards.boxSlots[0].isUnlocking);
        Assert.InRange((StickPlayerPrefs.GetDate("BoxSlot_OpenTime_0") - DateTime.Now).TotalMinutes, 14.9, 15);
        int cost = Rewards.GetBoxUnlockCost_New(0);
        Assert.Equal(15, cost);

        int logged = FirebaseAnalytics.LoggedEvents.Count;
        Rewards.FastTrackAvailableBoxInSlot_New(0);

        Assert.True(Logged(logged, "Toolbox_Instant_Unlock", "CurrencySpent", "15"));
        Assert.True(Logged(logged, "Burn", "BurnType", "FastTrackBoxOpen"));
        Assert.InRange(StickPlayerPrefs.GetInt("HardCurrencyVal"), hard - cost, hard - cost + 5);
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
    public void ABoxReadiedWhileThePlayerWaitsLetsAnotherUnlockAndItsSlotTakesANewLockedBoxOnceOpened()
    {
        BootOnMap(() => StickPlayerPrefs.SetString("BoxSlot_BoxID_0", "box_rookie_01"));
        StickPlayerPrefs.SetDate("BoxSlot_OpenTime_0", DateTime.Now.AddSeconds(0.5));
        Rewards.LoadRewards();
        Assert.True(Rewards.CheckIfBoxSlotIsUnlocking());
        System.Threading.Thread.Sleep(600);
        Host.Execute("frames 1");

        Assert.True(Rewards.boxSlots[0].readyToOpen);
        Assert.False(Rewards.CheckIfBoxSlotIsUnlocking());
        Rewards.OpenAvailableBoxInSlot_New(0, false);
        Rewards.AddReward_BoxSlot("rookieBoxArray");
        Assert.Equal(15, Rewards.GetBoxUnlockCost_New(0));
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
        Assert.Equal(5, Rewards.GetSkinDisplayData(starter).currentNumber);
        SpeedwayGameManager.Instance.sprintPlayerProfile.ReceiveNewVehicleSkin("3");
        int soft = Rewards.softCurrencyVal;

        Rewards.AddSkinPart("5", 3);
        Assert.Equal(3, StickPlayerPrefs.GetInt("VehicleParts_5"));
        Assert.True(Rewards.GetSkinDisplayData("5").justReceivedFirstPart);
        Assert.Equal(soft, Rewards.softCurrencyVal);

        Rewards.AddSkinPart("3", 2);
        Assert.Equal(soft + 20, Rewards.softCurrencyVal);
        Rewards.AddSkinPart(starter, 1);
        Assert.Equal(soft + 30, Rewards.softCurrencyVal);
        Assert.Equal(5, StickPlayerPrefs.GetInt("VehicleParts_3"));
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

    [Fact]
    public void ADayThatTurnsOverBeforeTheMapIsLoadedDrawsTheNewDeals()
    {
        // a new process of the game: no map of an earlier launch in this test process
        typeof(MetaMapManager).GetField("s_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Play.Launch();
        SpeedwayGameManager gm = SpeedwayGameManager.Instance;
        Assert.True(Play.Until(() => gm.loadingComplete, 20f));
        Assert.Null(MetaMapManager.Instance);
        StickPlayerPrefs.DeleteKey("ActiveStoreTile_0");

        gm.TickOverDay();

        Assert.Equal(Rewards.activeDailyDeals[0].DealID.ToString(), StickPlayerPrefs.GetString("ActiveStoreTile_0"));
    }

    /// <summary>Saved keys of a player who won Shortlands' rookie sprint and holds a best run of its track, so that
    /// its head to head event can run (with the event given, as saved by an earlier session).</summary>
    static Action ShortlandsWon(string activeEvent = null, double availableInMinutes = 0)
    {
        return () =>
        {
            StickPlayerPrefs.SetInt("BestSprintPlacing_1", 1);
            StickPlayerPrefs.SetString("pb_GhostData_1", JsonUtility.ToJson(new GhostData { uniqueTrackId = 1, finishTime = 17.5f }));
            if (activeEvent == null) return;
            StickPlayerPrefs.SetString("ActiveSpecialEvent_se1", activeEvent);
            StickPlayerPrefs.SetDate("se1AvailableTime", DateTime.Now.AddMinutes(availableInMinutes));
        };
    }

    static SpecialEventCategoryBase HeadToHead
    {
        get { return SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Head_to_Head); }
    }

    [Fact]
    public void AStatPastItsTargetMakesItsAchievementReadyAndCollectingPaysItsTierOnce()
    {
        SpeedwayGameManager gm = BootOnMap(() => StickPlayerPrefs.SetFloat("TrackedStat_Crashed", 6));
        AchievementsManager achievements = gm.achievementsManager;
        Assert.Equal(1, achievements.AchievementsReadyToCollect());
        int hard = Rewards.hardCurrencyVal;

        gm.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Jump, 10);
        Assert.Equal(2, achievements.AchievementsReadyToCollect());

        MetaMapManager.Instance.mapUIMan.OpenAchievementsPanel();
        SingleAchievementUI crashRow = MetaMapManager.Instance.mapUIMan.achievementPanel.allAchievementPrefabs
            .First(row => row.achieveRef.achieveDataRef.AchievementID == "ach1");
        HostDevice.Click(crashRow.collectButton.gameObject);

        Assert.True(StickPlayerPrefs.GetBool("AchievementCollected_1_ach1"));
        Assert.Equal(hard + 10, StickPlayerPrefs.GetInt("HardCurrencyVal"));
        Assert.Equal(1f, gm.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Achievements, VehicleType.None, 0));
        Assert.Equal(1, achievements.AchievementsReadyToCollect());
        achievements.CollectAchievement(StatTrackingActionType.Crashed);
        Assert.Equal(hard + 10, StickPlayerPrefs.GetInt("HardCurrencyVal"));
    }

    [Fact]
    public void AnAchievementRowShowsItsTitleTargetProgressRewardAndStars()
    {
        SpeedwayGameManager gm = BootOnMap(() =>
        {
            StickPlayerPrefs.SetFloat("TrackedStat_Crashed", 12);
            StickPlayerPrefs.SetBool("AchievementCollected_1_ach1", true);
        });

        MetaMapManager.Instance.mapUIMan.OpenAchievementsPanel();
        SingleAchievementUI row = MetaMapManager.Instance.mapUIMan.achievementPanel.allAchievementPrefabs
            .First(r => r.achieveRef.achieveDataRef.AchievementID == "ach1");

        Assert.Equal("Crash Test", row.achievementNameText.text);
        Assert.Equal("Crash 25 times.", row.achievementDescriptionText.text);
        Assert.Equal("12/25", row.achievementProgressText.text);
        Assert.Equal(Rewards.GetCurrencyIconString(RewardType.Hard_Currency) + "20", row.achievementPrizeTokensText.text);
        Assert.Equal(12f / 25f, row.fillBarImage.fillAmount);
        Assert.True(row.starEarnedObj_1.activeSelf);
        Assert.False(row.starEarnedObj_2.activeSelf);
        Assert.False(row.achievementReadyToCollectObj.activeSelf);
    }

    [Fact]
    public void TheSpecialEventCategoriesLoadWithTheirEventsAndMoveOldSaveKeysOver()
    {
        SpeedwayGameManager gm = BootOnMap(() =>
        {
            StickPlayerPrefs.SetString("ActiveSpecialEvent_RR", "se_rr_1");
            StickPlayerPrefs.SetDate("RRAvailableTime", DateTime.Now.AddMinutes(10));
            StickPlayerPrefs.SetString("LastIDs_RR_0", "se_rr_0");
        });
        SpecialEventCategoryBase revenge = gm.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Revenge_Race);

        Assert.Equal(StickJsonData.SECategories.DataCount, Enum.GetValues(typeof(RaceFormats)).Cast<RaceFormats>()
            .Count(f => gm.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(f) != null));
        Assert.Equal("se_rr_1", revenge.CurrentActiveSE.SprintEventID);
        Assert.Equal(SpecialEventStatus.Waiting, revenge.CurrentStatus);
        Assert.Equal(new[] { "se_rr_0" }, revenge.LastIDs);
        Assert.Equal("se_rr_1", StickPlayerPrefs.GetString("ActiveSpecialEvent_se3"));
        Assert.False(StickPlayerPrefs.HasKey("ActiveSpecialEvent_RR"));
        Assert.False(StickPlayerPrefs.HasKey("LastIDs_RR_0"));
    }

    [Fact]
    public void ACityThatMeetsTheEventsPrerequisitesGetsTheHeadToHeadEvent()
    {
        BootOnMap(ShortlandsWon());
        CityBaseTileHandler shortlands = MetaMapManager.Instance.metaTileBuilder.GetCityWithID("c_sc_1");

        SpeedwayGameManager.Instance.eventsMan.specialEventsMan.DetermineCurrentSpecialEvents();

        Assert.Equal("se_h2h_1", HeadToHead.CurrentActiveSE.SprintEventID);
        Assert.Same(shortlands, HeadToHead.CityRef);
        Assert.Same(HeadToHead.CurrentActiveSE, shortlands.activeSpecialEvent);
        Assert.Equal(SpecialEventStatus.Unlocked, HeadToHead.CurrentStatus);
        Assert.Equal("se_h2h_1", StickPlayerPrefs.GetString("ActiveSpecialEvent_se1"));
        Assert.True(StickPlayerPrefs.GetBool("Head_to_HeadHasShard"));
        Assert.Null(SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Revenge_Race).CurrentActiveSE);

        StickPlayerPrefs.DeleteKey("pb_GhostData_1");
        HeadToHead.ExpireCurrentEvent();
        SpeedwayGameManager.Instance.eventsMan.specialEventsMan.DetermineCurrentSpecialEvents();
        Assert.Null(HeadToHead.CurrentActiveSE);
    }

    [Fact]
    public void WithNoFreshEventTheOldestInTheHistoryIsPickedAgain()
    {
        BootOnMap(() =>
        {
            ShortlandsWon()();
            StickPlayerPrefs.SetString("LastIDs_se1_0", "se_h2h_1");
        });

        Assert.Equal("se_h2h_1", HeadToHead.CurrentActiveSE.SprintEventID);
    }

    [Fact]
    public void TheMapLoadPicksTheEventAndShowsItInItsCityWithAnEventHistorySaved()
    {
        BootOnMap(() =>
        {
            ShortlandsWon()();
            StickPlayerPrefs.SetString("LastIDs_se1_0", "se_h2h_0");
        });

        Assert.Equal("se_h2h_1", HeadToHead.CurrentActiveSE.SprintEventID);
        Assert.True(MetaMapManager.Instance.metaTileBuilder.GetCityWithID("c_sc_1").activeSpecialEventObj_H2H.activeSelf);
        Assert.True(Play.Until(() => MetaMapManager.Instance.mapUIMan.mainMenuPanel.gameObject.activeSelf, 5f));
    }

    /// <summary>The head to head event saved to become available at the given time, loaded as the boot and the map load it.</summary>
    static void ReloadHeadToHead(DateTime available)
    {
        StickPlayerPrefs.SetString("ActiveSpecialEvent_se1", "se_h2h_1");
        StickPlayerPrefs.SetDate("se1AvailableTime", available);
        SpeedwayGameManager.Instance.eventsMan.SetupEventsManager();
        SpeedwayGameManager.Instance.eventsMan.specialEventsMan.DetermineCurrentSpecialEvents();
    }

    [Fact]
    public void AWaitingEventUnlocksWhenItsTimeComesAndExpiresAfterItsRun()
    {
        BootOnMap(ShortlandsWon("se_h2h_1", 20));
        Assert.Equal(SpecialEventStatus.Waiting, HeadToHead.CurrentStatus);

        ReloadHeadToHead(DateTime.Now.AddSeconds(0.4));
        System.Threading.Thread.Sleep(500);
        Host.Execute("frames 1");
        Assert.Equal(SpecialEventStatus.Unlocked, HeadToHead.CurrentStatus);

        ReloadHeadToHead(DateTime.Now.AddMinutes(-60).AddSeconds(0.4));
        Assert.Equal(SpecialEventStatus.Unlocked, HeadToHead.CurrentStatus);
        System.Threading.Thread.Sleep(500);
        Host.Execute("frames 1");

        Assert.Null(HeadToHead.CurrentActiveSE);
        Assert.Equal("se_h2h_1", StickPlayerPrefs.GetString("LastIDs_se1_0"));
        Assert.False(StickPlayerPrefs.HasKey("ActiveSpecialEvent_se1"));
        Assert.Null(MetaMapManager.Instance.metaTileBuilder.GetCityWithID("c_sc_1").activeSpecialEvent);
    }

    [Fact]
    public void AWaitingEventCanBeFastTrackedByWatchingAnAd()
    {
        BootOnMap(ShortlandsWon("se_h2h_1", 20));
        CityBaseTileHandler shortlands = MetaMapManager.Instance.metaTileBuilder.GetCityWithID("c_sc_1");
        Assert.True(HeadToHead.CanFastTrackWithAd());
        MetaMapManager.Instance.mapUIMan.cityUIPanel.currentCityRef = shortlands;

        MetaMapManager.Instance.mapUIMan.cityUIPanel.SpeedUpSpecialEventActivation();
        Host.Execute("frames 2");

        Assert.Equal(SpecialEventStatus.Unlocked, HeadToHead.CurrentStatus);
        Assert.InRange((DateTime.Now - StickPlayerPrefs.GetDate("se1AvailableTime")).TotalSeconds, 0, 5);
        Assert.False(HeadToHead.CanFastTrackWithAd());
    }

    [Fact]
    public void AnEventScheduledWithNoTimeYetIsUnlockedAtOnce()
    {
        BootOnMap();
        SpecialEventCategory category = new SpecialEventCategory { categoryFormat = RaceFormats.Head_to_Head, categoryID = "se1" };
        category.LoadAllSaveData();
        category.SetCurrentActiveSprint(StickJsonData.GetSpecialEvents(0).GetHead2Head("se_h2h_1"), MetaMapManager.Instance.metaTileBuilder.GetCityWithID("c_sc_1"));

        category.UpdateSpecialEventSchedule();

        Assert.True(category.isUnlocked);
        Assert.False(category.isInWaitingTime);
        Assert.InRange((DateTime.Now - StickPlayerPrefs.GetDate("se1AvailableTime")).TotalSeconds, 0, 5);
    }

    [Fact]
    public void AnOpenHeadToHeadShowsItsHelperOnTheMap()
    {
        BootOnMap(ShortlandsWon("se_h2h_1", -1));
        HelperPanelUI helper = MetaMapManager.Instance.mapUIMan.helperPanel;

        Assert.True(Play.Until(() => helper.gameObject.activeSelf, 5f));
        Assert.Equal("A head to head race is on!", helper.minPanel.helperText.text);

        // its city's panel shows the event's opponent and the player, each in its own display, and no tier's panel
        CityInfoUI panel = MetaMapManager.Instance.mapUIMan.cityUIPanel;
        MapTests.TapOnMap(MetaMapManager.Instance.metaTileBuilder.GetCityWithID("c_sc_1").transform.position);
        Assert.True(panel.h2hObj.activeInHierarchy);
        Assert.Equal(HeadToHead.CurrentActiveSE.OpponentDriver.DriverFirstName, panel.h2hDriverUI.driverFirstNameText.text);
        Assert.Equal("Player", panel.h2hDriverUI_player.driverFirstNameText.text);
        Assert.Same(panel.h2hObj.transform, panel.h2hDriverUI_player.transform.parent);
        Assert.DoesNotContain(new[] { panel.rookiePanel, panel.proPanel, panel.champPanel }, tier => tier.activeInHierarchy);
    }

    [Fact]
    public void WinningASpecialEventEndsItAndCountsIt()
    {
        SpeedwayGameManager gm = BootOnMap(ShortlandsWon("se_h2h_1", -1));
        int logged = FirebaseAnalytics.LoggedEvents.Count;

        gm.eventsMan.SetupCurrentSpecialEvent("se_h2h_1");
        gm.eventsMan.SprintComplete();

        Assert.True(Logged(logged, "Special_Event_Ended", "EventResult", "Stick_Challenge"));
        Assert.Null(HeadToHead.CurrentActiveSE);
        Assert.Null(MetaMapManager.Instance.metaTileBuilder.GetCityWithID("c_sc_1").activeSpecialEvent);
        Assert.Equal("se_h2h_1", StickPlayerPrefs.GetString("LastIDs_se1_0"));
        Assert.Equal(1f, gm.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.SpecialEvent1_Complete, VehicleType.None, 0));
    }

    [Fact]
    public void TheGlobalHeadToHeadAsksTheServerForAnOpponentAndKeepsItsReply()
    {
        SpeedwayGameManager gm = BootOnMap();
        NewSpecialEventsManager events = gm.eventsMan.specialEventsMan;
        SpecialEventCategoryBase global = events.GetSpecialEventCategoryForFormat(RaceFormats.Elimination_Race);
        string server = Play.NewDataDir();
        System.IO.Directory.CreateDirectory(server + "/api/sprint/social");
        string reply = "{\"ghostData\":{\"uniqueTrackId\":3,\"finishTime\":16.5}}";
        System.IO.File.WriteAllText(server + "/api/sprint/social/event", reply);
        Environment.SetEnvironmentVariable("GAME_SERVER_DIR", server);
        try
        {
            events.SocialChallengeRequest(events.GetSpecialEventForID("se_sc_1"));
            Host.Execute("frames 2");
        }
        finally { Environment.SetEnvironmentVariable("GAME_SERVER_DIR", null); }

        KeyValuePair<string, string> sent = UnityEngine.Networking.UnityWebRequest.SentRequests.Last();
        Assert.Equal("http://www.game-api.example/api/sprint/social/event", sent.Key);
        Assert.Contains("\"trackId\":3", sent.Value);
        Assert.Contains("\"pbTime\":17", sent.Value);
        Assert.Equal(16.5f, global.ReceiveData.ghostData.finishTime);
        Assert.Equal(reply, StickPlayerPrefs.GetString("social_event_data"));

        events.SocialChallengeRequest(events.GetSpecialEventForID("se_sc_1"));
        Host.Execute("frames 2");
        Assert.Equal("FalseData", StickPlayerPrefs.GetString("social_event_data"));
    }

    [Fact]
    public void LeavingTheAppSchedulesTheRemindersAndComingBackCancelsThem()
    {
        BootOnMap(() =>
        {
            StickPlayerPrefs.SetString("BoxSlot_BoxID_0", "box_pro_01");
            StickPlayerPrefs.SetString("ActiveSpecialEvent_se1", "se_h2h_1");
            StickPlayerPrefs.SetDate("se1AvailableTime", DateTime.Now.AddMinutes(20));
        });
        int logged = FirebaseAnalytics.LoggedEvents.Count;

        Host.Execute("focus off");

        Func<string, DateTime> at = message => NotificationManager.Scheduled.Single(n => n.Value.Message == StickJsonData.Constants.Get(message).Value).Key;
        Assert.InRange((at("local_notif_away_week") - DateTime.Now).TotalDays, 6.99, 7);
        Assert.InRange((at("local_notif_away_day") - DateTime.Now).TotalDays, 0.99, 1);
        Assert.InRange((at("local_notif_forgot") - DateTime.Now).TotalMinutes, 1439, 1440);
        Assert.InRange((at("local_notif_specialEvents") - DateTime.Now).TotalMinutes, 19, 20);
        Assert.All(NotificationManager.Scheduled, n => Assert.Equal("Stick Sprint", n.Value.Title));
        Assert.Equal(4, StickPlayerPrefs.GetInt("notificationsCount"));

        NotificationManager.TappedCallback = new NotificationCallback { Data = NotificationManager.Scheduled.First(n => n.Value.Message.StartsWith("Your speedway")).Value.CallbackData };
        Host.Execute("focus on");
        NotificationManager.TappedCallback = null;

        Assert.Empty(NotificationManager.Scheduled);
        Assert.True(Logged(logged, "Notification_Open", "NotificationID", "AwayDay"));
        Host.Quit();
        Assert.Equal(4, NotificationManager.Scheduled.Count);
    }

    [Fact]
    public void AnUpdateThatTookTilesOffTheMapShowsTheMapChangedNoticeUntilItsButtonClosesIt()
    {
        BootOnMap(() =>
        {
            StickPlayerPrefs.SetFloat("StickSprintcurrentVersionNumber", 2f);
            StickPlayerPrefs.SetInt("SprintTileLoc_Type_0_5", 99);
            StickPlayerPrefs.SetInt("SprintTileLoc_Surf_0_5", 1);
        });

        Assert.True(StickPlayerPrefs.migrationOccured);
        Assert.False(StickPlayerPrefs.HasKey("SprintTileLoc_Type_0_5"));
        Assert.True(Play.Until(() => MetaMapManager.Instance.mapUIMan.mainMenuPanel.gameObject.activeInHierarchy, 2f));
        NotificationsUI notices = UnityEngine.Object.FindObjectOfType<NotificationsUI>();
        SingleNotificationUI shown = notices.GetComponentsInChildren<SingleNotificationUI>().Single(n => n.gameObject.activeSelf);
        Assert.Equal("map_changed", shown.notificationID);

        HostDevice.Click(shown.transform.Find("CloseButton").gameObject);
        Host.Execute("frames 1");
        Assert.DoesNotContain(notices.GetComponentsInChildren<SingleNotificationUI>(), n => n.gameObject.activeSelf);
    }
}
