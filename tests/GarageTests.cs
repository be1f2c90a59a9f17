using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The onboarding (main map steps, extra sections, in-race layer) and the garage, played as the player does.</summary>
public class GarageTests
{
    static OnBoardingManager OB { get { return SpeedwayGameManager.Instance.onBoardingMan; } }
    static OnBoardingSection MapSection { get { return OB.obMapMan.activeOBSection; } }

    /// <summary>A launch of the game whose save already holds what <paramref name="save"/> writes (a returning player).</summary>
    static void LaunchWithSave(Action save)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Play.NewDataDir());
        save();
        StickPlayerPrefs.Save();
        Host.Start();
    }

    /// <summary>A returning player at the main onboarding state given, with the first extra sections done.</summary>
    static void LaunchAt(OnBoardingProgress progress, int sectionsDone = 0, Action save = null)
    {
        LaunchWithSave(() =>
        {
            StickPlayerPrefs.SetInt("OnBoardingProgress", (int)progress);
            for (int i = 0; i < sectionsDone; i++) StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_" + i, i + 1);
            save?.Invoke();
        });
        UntilMapReady();
    }

    /// <summary>A player past the onboarding.</summary>
    static void LaunchPastOnboarding(Action save = null)
    {
        LaunchAt(OnBoardingProgress.OnBoarding_Completed, 10, save);
    }

    /// <summary>Runs the game until the map has loaded and shown its first step.</summary>
    static void UntilMapReady()
    {
        Assert.True(Play.Until(() => MetaMapManager.Instance != null && !MetaMapManager.Instance.inLoading, 120f));
        Host.Execute("wait 1");
    }

    static void UntilRace()
    {
        Assert.True(Play.Until(() => SprintGameplayManager.Instance != null && !SpeedwayGameManager.Instance.sceneMan.isAsyncLoading, 20f));
    }

    /// <summary>Taps an object, then lets the game run a second (a step takes taps half a second after it shows).</summary>
    static void Tap(string path)
    {
        Host.Execute("click " + path);
        Host.Execute("wait 1");
    }

    static bool Active(string name)
    {
        return HostDevice.AllObjects().Any(go => go.name == name && go.activeInHierarchy);
    }

    // ------------------------------------------------------------------ main onboarding

    [Fact]
    public void NewPlayerTapsThroughTheMapStepsToTheFirstRace()
    {
        Play.Launch();
        UntilMapReady();
        Assert.Equal(OnBoardingProgress.Player_Profile_Setup, OB.progressOB_perm);
        Assert.True(Active("Step_Player_Profile_Setup"));

        Tap("Step_Player_Profile_Setup");
        Assert.Equal(OnBoardingProgress.First_Map_Appearance, OB.progressOB_perm);
        Assert.Equal((int)OnBoardingProgress.First_Map_Appearance, StickPlayerPrefs.GetInt("OnBoardingProgress"));
        Assert.Equal("Rookie", StickPlayerPrefs.GetString("StickPlayerName"));
        Assert.Equal("c_sc_1", MetaMapManager.Instance.baseClickHandler.cityBaseIDForOnlyAvailableCityToClickOn);

        Tap("Step_First_Map_Appearance");
        Assert.Equal("c_sc_1", MetaMapManager.Instance.mapUIMan.cityUIPanel.currentCityRef.cityBaseID);
        Tap("Step_Focused_On_Level_1a");
        Tap("Step_Focused_On_Level_1b");
        Tap("Step_Focused_On_Level_1c");

        Assert.Equal(OnBoardingProgress.Playing_Level_1_rookie, OB.progressOB_perm);
        Assert.Equal(1, SpeedwayGameManager.Instance.eventsMan.currentSprintID);
        UntilRace();
        // the steps between are not saved: a relaunch would start again at the map's first step
        Assert.Equal((int)OnBoardingProgress.First_Map_Appearance, StickPlayerPrefs.GetInt("OnBoardingProgress"));
    }

    [Fact]
    public void TheNameTypedAtTheProfileStepIsSavedAndAnEmptiedFieldKeepsIt()
    {
        Play.Launch();
        UntilMapReady();
        Host.Execute("type playerNameField Speedy Bob");
        Host.Execute("type playerNameField");
        Assert.Equal("Speedy Bob", OB.obMapMan.playerNameText.text);

        Tap("Step_Player_Profile_Setup");
        Assert.Equal("Speedy Bob", StickPlayerPrefs.GetString("StickPlayerName"));
    }

    [Fact]
    public void StepsNeedTheirHalfSecondBeforeATapFinishesThem()
    {
        Play.Launch();
        UntilMapReady();
        Tap("Step_Player_Profile_Setup");

        Host.Execute("click Step_First_Map_Appearance");
        Host.Execute("click Step_Focused_On_Level_1a");
        Assert.Equal(OnBoardingProgress.Focused_On_Level_1a, OB.progressOB_perm);
        Assert.True(Active("Step_Focused_On_Level_1a"));

        Host.Execute("wait 1");
        Host.Execute("click Step_Focused_On_Level_1a");
        Assert.Equal(OnBoardingProgress.Focused_On_Level_1b, OB.progressOB_perm);
        Assert.False(Active("Step_Focused_On_Level_1a"));
    }

    [Fact]
    public void BootReadsTheSavedOnboardingState()
    {
        LaunchWithSave(() =>
        {
            StickPlayerPrefs.SetInt("OnBoardingProgress", (int)OnBoardingProgress.Finished_Level_1_pro);
            StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_0", 1);
            StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_1", 2);
            StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_postOB_0", (int)ExtraOnBoardingSteps.Rookie_Bobby_Lake);
        });
        Assert.True(Play.Until(() => SpeedwayGameManager.Instance.loadingComplete));
        Assert.Equal(OnBoardingProgress.Finished_Level_1_pro, OB.progressOB_perm);
        Assert.True(OB.inOnBoarding_perm);
        Assert.Equal(new[] { ExtraOnBoardingSteps.Rookie_Shortlands_Race, ExtraOnBoardingSteps.Pro_Shortlands_Race }, OB.shownSteps);
        Assert.True(OB.HasRunOBState(ExtraOnBoardingSteps.Rookie_Bobby_Lake));

        // the map carries on from there: the finished race's step moves on to the next map step
        UntilMapReady();
        Assert.Equal(OnBoardingProgress.Third_Map_Appearance, OB.progressOB_perm);
        Assert.True(Active("Step_Third_Map_Appearance"));

        // at the step after the first dock's upgrade, no dock's page is open: it moves on and buys nothing
        LaunchAt(OnBoardingProgress.Return_To_Map_3a3b, 2, () => StickPlayerPrefs.SetInt("SoftCurrencyVal", 500));
        Assert.Equal(OnBoardingProgress.Map_Appearance_3b, OB.progressOB_perm);
        Assert.Equal(500, StickPlayerPrefs.GetInt("SoftCurrencyVal"));

        // a save with the last section done is past the onboarding, whatever its main state
        LaunchWithSave(() =>
        {
            StickPlayerPrefs.SetInt("OnBoardingProgress", (int)OnBoardingProgress.Fifth_Map_Appearance_3c);
            StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_9", (int)ExtraOnBoardingSteps.Fast_Track_Box);
        });
        UntilMapReady();
        Assert.Equal(OnBoardingProgress.OnBoarding_Completed, OB.progressOB_perm);
        Assert.False(OB.inOnBoarding_perm);
        Assert.True(OB.obMapMan == null);
    }

    [Fact]
    public void ReturningDuringTheFirstRacesResumesAtTheFirstMapStep()
    {
        LaunchAt(OnBoardingProgress.First_Race_Finish_Win);

        Assert.Equal(OnBoardingProgress.First_Map_Appearance, OB.progressOB_perm);
        Assert.Equal((int)OnBoardingProgress.First_Map_Appearance, StickPlayerPrefs.GetInt("OnBoardingProgress"));
        Assert.True(Active("Step_First_Map_Appearance"));
    }

    [Fact]
    public void DevSkipToTheEndFakesTheSaveOfAFinishedOnboarding()
    {
        Play.Launch();
        UntilMapReady();

        Play.Spawn<DevOptions>("devOptions").SkipToEndOfOnBoarding();
        Assert.True(Play.Until(() => !OB.inOnBoarding_perm && MetaMapManager.Instance != null && !MetaMapManager.Instance.inLoading));

        Assert.Equal(OnBoardingProgress.OnBoarding_Completed, OB.progressOB_perm);
        Assert.Equal((int)OnBoardingProgress.OnBoarding_Completed, StickPlayerPrefs.GetInt("OnBoardingProgress"));
        Assert.Equal(10, OB.shownSteps.Count);
        Assert.Equal(3, StickPlayerPrefs.GetInt("SprintTileLoc_Type_6_9"));
        Assert.True(StickPlayerPrefs.GetBool("AchievementCollected_1_ach5"));
        Assert.Equal(1, StickPlayerPrefs.GetInt("BestSprintPlacing_3"));
    }

    [Fact]
    public void LastMapStepHandsTheMapBackToThePlayer()
    {
        LaunchAt(OnBoardingProgress.Final_Map_Appearance);
        Assert.True(Active("Step_Final_Map_Appearance"));
        Assert.True(MetaMapManager.Instance.playerClicker.canGrabTilesOnMap);

        Tap("Step_Final_Map_Appearance");

        Assert.Equal(OnBoardingProgress.OnBoarding_Completed, OB.progressOB_perm);
        Assert.False(OB.inOnBoarding_perm);
        Assert.False(OB.obMapMan.inOnBoarding);
        Assert.Equal((int)OnBoardingProgress.OnBoarding_Completed, StickPlayerPrefs.GetInt("OnBoardingProgress"));
        Assert.True(MetaMapManager.Instance.metaRewardsUI.hardCurrencyButton.interactable);
        Assert.Equal(string.Empty, MetaMapManager.Instance.baseClickHandler.cityBaseIDForOnlyAvailableCityToClickOn);
    }

    [Fact]
    public void EnteringEditModeFinishesTheBoxStepAndShowsWhereTheTileGoes()
    {
        LaunchAt(OnBoardingProgress.Box_Earned_To_Edit);
        Assert.True(Active("Step_Box_Earned_To_Edit"));

        Tap("editModeButton");

        Assert.Equal(OnBoardingProgress.Edit_Mode_1, OB.progressOB_perm);
        GameObject indicator = HostDevice.AllObjects().First(go => go.name.StartsWith("tileIndicatorPREFAB") && go.activeInHierarchy);
        Assert.Equal(new Vector3(-1f, 0.05f, 6f), indicator.transform.position);
        Assert.False(MetaMapManager.Instance.mapUIMan.editUIPanel.saveButton.interactable);
        Assert.False(MetaMapManager.Instance.playerClicker.canGrabTilesOnMap);
    }

    // ------------------------------------------------------------------ extra sections

    [Fact]
    public void SectionCompletionIsSavedAndResumed()
    {
        LaunchAt(OnBoardingProgress.Fifth_Map_Appearance_3c, 4);
        Assert.Equal(ExtraOnBoardingSteps.Play_Wolf_Point, MapSection.extraOBStepState);

        Tap("1_Race_Prompt");
        Tap("2_Reward_Prompt");

        Assert.Equal((int)ExtraOnBoardingSteps.Play_Wolf_Point, StickPlayerPrefs.GetInt("ExtraOnBoardingSteps_4"));
        Assert.Equal(ExtraOnBoardingSteps.First_Revenge_Race, MapSection.extraOBStepState);
        Assert.True(OB.inOnBoarding_perm);

        // quit and come back: the next section is the one shown
        string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        Host.Quit();
        Host.Start();
        UntilMapReady();
        Assert.Equal(dir, Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
        Assert.Equal(5, OB.shownSteps.Count);
        Assert.Equal(ExtraOnBoardingSteps.First_Revenge_Race, MapSection.extraOBStepState);
        Assert.True(Active("1_Race_Prompt"));
    }

    [Fact]
    public void DailyBoxSectionWaitsForLevelThreeThenPromptsTheStore()
    {
        LaunchAt(OnBoardingProgress.Fifth_Map_Appearance_3c, 6);
        Assert.Equal(ExtraOnBoardingSteps.Open_Daily_Box, MapSection.extraOBStepState);
        Assert.Equal(1, MapSection.currentIndex); // level 1: the level-up prompt waits for its tap
        Assert.True(Active("1_Level_up_pending"));

        LaunchAt(OnBoardingProgress.Fifth_Map_Appearance_3c, 6, () => StickPlayerPrefs.SetInt("PlayerExperience", 300));
        Assert.Equal(3, SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel);
        Assert.Equal(2, MapSection.currentIndex);
        Assert.True(Active("2_Store_Prompt"));
        Assert.True(MetaMapManager.Instance.mapUIMan.mainMenuPanel.storeButton.interactable);
    }

    [Fact]
    public void BobbyLakeSectionWaitsForEditModeAndTheSavedEdit()
    {
        LaunchAt(OnBoardingProgress.Fifth_Map_Appearance_3c, 7);
        Assert.Equal(ExtraOnBoardingSteps.Connect_Bobby_Lake, MapSection.extraOBStepState);
        Assert.True(MetaMapManager.Instance.mapUIMan.mainMenuPanel.editModeButton.interactable);

        Tap("editModeButton");
        Assert.Equal(3, MapSection.currentIndex);
        Assert.True(Active("3_Connect_BL"));
        Assert.False(MetaMapManager.Instance.mapUIMan.editUIPanel.saveButton.interactable);
        Assert.Equal(ExtraOnBoardingSteps.Connect_Bobby_Lake, OB.currentActiveStep);

        // the edit saved (the save button, once the tile is on its place)
        MetaMapManager.Instance.mapUIMan.editUIPanel.SaveEditChanges();
        Host.Execute("wait 1");

        Assert.Equal((int)ExtraOnBoardingSteps.Connect_Bobby_Lake, StickPlayerPrefs.GetInt("ExtraOnBoardingSteps_7"));
        Assert.True(OB.inOnBoarding_perm);
        Assert.Equal(ExtraOnBoardingSteps.Achievement_Collect, MapSection.extraOBStepState);
    }

    [Fact]
    public void AchievementSectionCollectsTheFirstAchievement()
    {
        LaunchAt(OnBoardingProgress.Fifth_Map_Appearance_3c, 8, () => StickPlayerPrefs.SetFloat("TrackedStat_Rookie_Complete", 1f));
        Assert.Equal(ExtraOnBoardingSteps.Achievement_Collect, MapSection.extraOBStepState);
        int hard = SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal;

        Tap("achievementsButton");
        Assert.True(Active("2_Go_to_Profile"));
        Tap("2_Go_to_Profile");
        Host.Execute("wait 2");

        Assert.True(StickPlayerPrefs.GetBool("AchievementCollected_1_ach5"));
        Assert.True(SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal > hard);
        Assert.True(Active("3_Achievement_Collected"));

        Tap("3_Achievement_Collected");
        Assert.Equal((int)ExtraOnBoardingSteps.Achievement_Collect, StickPlayerPrefs.GetInt("ExtraOnBoardingSteps_8"));
        Assert.Equal(ExtraOnBoardingSteps.Fast_Track_Box, MapSection.extraOBStepState);
        Assert.False(MetaMapManager.Instance.mapUIMan.achievementPanel.isActiveAndEnabled);
    }

    [Fact]
    public void FastTrackSectionOpensTheBoxAndEndsTheOnboarding()
    {
        LaunchAt(OnBoardingProgress.Fifth_Map_Appearance_3c, 9, () =>
        {
            StickPlayerPrefs.SetString("BoxSlot_BoxID_0", "box_pro_01");
            StickPlayerPrefs.SetDate("BoxSlot_OpenTime_0", DateTime.Now.AddHours(1));
        });
        Assert.Equal(ExtraOnBoardingSteps.Fast_Track_Box, MapSection.extraOBStepState);
        int hard = SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal;

        Tap("1_Map_Prompt");
        Assert.True(MetaMapManager.Instance.mapUIMan.mainMenuPanel.boxSlotUI.boxPopup.gameObject.activeSelf);
        Tap("2_Fast_Track_Popup");

        // fast tracked for free, the box is opened: its contents show until the player closes them
        Assert.False(SpeedwayGameManager.Instance.rewardsMan.boxSlots[0].hasBox);
        Assert.True(SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal >= hard);
        Tap("closeGachaButton");
        Assert.True(Active("3_End_OnBoarding"));
        Tap("3_End_OnBoarding");

        Assert.Equal(OnBoardingProgress.OnBoarding_Completed, OB.progressOB_perm);
        Assert.False(OB.inOnBoarding_perm);
        Assert.Equal((int)OnBoardingProgress.OnBoarding_Completed, StickPlayerPrefs.GetInt("OnBoardingProgress"));
        Assert.Equal((int)ExtraOnBoardingSteps.Fast_Track_Box, StickPlayerPrefs.GetInt("ExtraOnBoardingSteps_9"));
        Assert.True(MetaMapManager.Instance.playerClicker.canGrabTilesOnMap);
        Assert.True(MetaMapManager.Instance.mapUIMan.editUIPanel.saveButton.interactable || MetaMapManager.Instance.grabTileMan.invalidBreakOccurred);
    }

    [Theory]
    [InlineData(OnBoardingProgress.Box_Unlock_Waiting)]
    [InlineData(OnBoardingProgress.Fourth_Map_Appearance_box)]
    public void ARelaunchAtABoxUnlockStepOpensTheMenuWithTheUnlockRunning(OnBoardingProgress step)
    {
        LaunchAt(step, 0, () => StickPlayerPrefs.SetString("BoxSlot_BoxID_0", "box_rookie_01"));
        BoxSlotsUI slots = MetaMapManager.Instance.mapUIMan.mainMenuPanel.boxSlotUI;

        Assert.False(SpeedwayGameManager.Instance.sceneMan.loadSceneScript.gameObject.activeSelf);
        Assert.True(MetaMapManager.Instance.mapUIMan.mainMenuPanel.gameObject.activeSelf);
        Assert.True(SpeedwayGameManager.Instance.rewardsMan.boxSlots[0].isUnlocking);
        Assert.True(slots.allBoxSlots[0].unlockingObj.activeSelf);
    }

    // ------------------------------------------------------------------ in-race onboarding

    /// <summary>The race's onboarding layer, as the race scene's load spawns it for the sprint taken from the map.</summary>
    static OnBoardingGameManager StartRaceOnboarding()
    {
        UntilRace();
        SpeedwayGameManager.Instance.eventsMan.PassDataFromMapToGame();
        OB.SpawnOBGamePanels();
        OB.obGameMan.SetupGameOnBoarding();
        return OB.obGameMan;
    }

    [Fact]
    public void FirstRaceWonFinishesItsSectionAndTheMapMovesOn()
    {
        LaunchAt(OnBoardingProgress.First_Map_Appearance);
        foreach (string step in new[] { "First_Map_Appearance", "Focused_On_Level_1a", "Focused_On_Level_1b", "Focused_On_Level_1c" })
            Tap("Step_" + step);

        OnBoardingGameManager game = StartRaceOnboarding();
        Assert.Equal(ExtraOnBoardingSteps.Rookie_Shortlands_Race, game.activeOBSection.extraOBStepState);
        Assert.True(Active("1_Swipe_Guide"));

        game.CheckLossState();
        Assert.False(StickPlayerPrefs.HasKey("ExtraOnBoardingSteps_0"));
        game.CheckWonState();
        Assert.Equal((int)ExtraOnBoardingSteps.Rookie_Shortlands_Race, StickPlayerPrefs.GetInt("ExtraOnBoardingSteps_0"));
        Assert.Equal((int)OnBoardingProgress.Finished_Level_1_rookie, StickPlayerPrefs.GetInt("OnBoardingProgress"));
        Assert.False(Active("1_Swipe_Guide"));

        // back on the map, the finished race moves on to the map's next step
        SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);
        Assert.True(Play.Until(() => OB.progressOB_perm == OnBoardingProgress.Second_Map_Appearance, 20f));
        Host.Execute("wait 1");
        Assert.True(Active("Step_Second_Map_Appearance"));
    }

    [Fact]
    public void EliteRaceSectionRestartsAfterACrashAndEndsOnTheWin()
    {
        LaunchAt(OnBoardingProgress.Map_Appearance_3b, 2);
        SpeedwayGameManager.Instance.sceneMan.PlaySprint(3);
        OnBoardingGameManager game = StartRaceOnboarding();
        OnBoardingSection section = game.activeOBSection;
        Assert.Equal(ExtraOnBoardingSteps.Elite_Shortlands_Race, section.extraOBStepState);
        Assert.Equal(2, section.currentIndex); // loaded: waiting for the intro, the controls on

        game.CheckDramaIntroState();
        SprintGameplayManager.Instance.RaceStateManager.InPreRace(); // the rolling start
        Assert.Equal(4, section.currentIndex);
        Assert.False(SprintGameplayManager.Instance.pausePanelUI.menuButton.interactable);
        game.CheckStepToProgressOBSection(OBSectionCheckActions_Game.Racing);
        Assert.Equal(5, section.currentIndex);

        game.CheckCrashedState("Wall");
        Assert.True(Active("6_Crashed"));
        Tap("6_Crashed");
        Assert.False(Active("6_Crashed"));
        Assert.False(StickPlayerPrefs.HasKey("ExtraOnBoardingSteps_2"));

        game.CheckWonState();
        Assert.Equal((int)ExtraOnBoardingSteps.Elite_Shortlands_Race, StickPlayerPrefs.GetInt("ExtraOnBoardingSteps_2"));
        Assert.Equal((int)OnBoardingProgress.Finished_Level_1_elite, StickPlayerPrefs.GetInt("OnBoardingProgress"));
        Assert.True(OB.inOnBoarding_perm);

        Tap("8_Victory");
        Assert.True(Play.Until(() => OB.progressOB_perm == OnBoardingProgress.Fourth_Map_Appearance, 20f));
    }

    // ------------------------------------------------------------------ garage

    static MenuGarageManager Garage { get { return MetaMapManager.Instance.garageMan; } }
    static GarageMenuPanelUI GaragePanel { get { return MetaMapManager.Instance.mapUIMan.garagePanel; } }

    static string Shown(string path)
    {
        return HostDevice.Texts(HostDevice.AllObjects().First(go => go.name == path && go.activeInHierarchy)).FirstOrDefault();
    }

    [Fact]
    public void GarageShowsEverySkinOnAPedestalThatButtonsAndSwipesStepThrough()
    {
        LaunchPastOnboarding();
        Tap("garageButton");

        GaragePedastalSetup[] pedestals = Garage.pedastalParent.GetComponentsInChildren<GaragePedastalSetup>();
        Assert.Equal(SpeedwayGameManager.Instance.rewardsMan.skinDisplayData.Select(x => x.itemRef.skinID), pedestals.Select(p => p.thisSkinID));
        // each vehicle painted in its pedestal's skin, with the player's number and name on it
        Assert.Equal("1_Rookie", pedestals[2].sprintTruckVehicle.bodyRenderer.sharedMaterial.mainTexture.name);
        Assert.Equal("1", Garage.CurrentSkinID);
        Assert.Equal("Classic Car", Shown("skinNameText"));
        Camera garageCamera = Garage.garageCamera.thisCamera;
        Assert.True(garageCamera.enabled);

        Tap("rightButton");
        Assert.Equal("2", Garage.CurrentSkinID);
        Assert.Equal(Garage.xPerPedastal, garageCamera.transform.localPosition.x, 3);

        Host.Execute("drag SwipePanel -300 0");
        Assert.Equal("3", Garage.CurrentSkinID);
        Host.Execute("drag SwipePanel 300 0");
        Assert.Equal("2", Garage.CurrentSkinID);
        // too short a swipe, or one that starts off the swipe area, moves nothing
        Host.Execute("drag SwipePanel -50 0");
        Host.Execute("drag skinNameText -300 0");
        Assert.Equal("2", Garage.CurrentSkinID);

        Tap("leftButton");
        Tap("leftButton");
        Assert.Equal("1", Garage.CurrentSkinID);
        Assert.Equal(0f, garageCamera.transform.localPosition.x, 3);

        MetaMapManager.Instance.mapUIMan.CloseGaragePanel();
        Assert.False(garageCamera.enabled);
    }

    [Fact]
    public void OwningASkinWhenItsPartsAreComplete()
    {
        LaunchPastOnboarding(() =>
        {
            StickPlayerPrefs.SetInt("VehicleParts_2", 3);
            StickPlayerPrefs.SetInt("VehicleParts_3", 5);
        });
        Tap("garageButton");
        Assert.Equal("Equipped", Shown("skinStatusText"));

        Tap("rightButton");
        Assert.Equal("3 / 5", Shown("skinStatusText"));
        Tap("equipButton");
        Garage.EquipCurrentSkin();
        Assert.DoesNotContain("2", SpeedwayGameManager.Instance.sprintPlayerProfile.ownedVehicleSkinIDs);

        Tap("rightButton");
        Assert.Equal("Equip", Shown("skinStatusText"));
        Transform pedestal = Garage.pedastalParent.GetChild(2);
        Quaternion before = pedestal.localRotation;
        Host.Execute("click equipButton");
        Host.Execute("frames 10");

        Assert.Equal("Equipped", Shown("skinStatusText"));
        Assert.Equal("3", StickPlayerPrefs.GetString("OwnedVehicleSkin_1"));
        Assert.Equal("3", StickPlayerPrefs.GetString("CurrentVehicleSkinID"));
        Assert.True(Quaternion.Angle(before, pedestal.localRotation) > 20f); // the equip spin

        // the next launch races in it, and the garage opens on it
        Host.Quit();
        Host.Start();
        UntilMapReady();
        Assert.Equal("3", SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID);
        Tap("garageButton");
        Assert.Equal("3", Garage.CurrentSkinID);
    }

    [Fact]
    public void EquippingAnOwnedSkinNeedsNoParts()
    {
        LaunchPastOnboarding(() =>
        {
            StickPlayerPrefs.SetString("OwnedVehicleSkin_0", "1");
            StickPlayerPrefs.SetString("OwnedVehicleSkin_1", "6");
        });
        Tap("garageButton");
        for (int i = 0; i < 5; i++) Host.Execute("click rightButton");
        Assert.Equal("6", Garage.CurrentSkinID);

        Tap("equipButton");
        Assert.Equal("6", SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID);
        Assert.Equal(2, SpeedwayGameManager.Instance.sprintPlayerProfile.ownedVehicleSkinIDs.Count);
    }

    // ------------------------------------------------------------------ skin quests

    [Fact]
    public void SkinQuestIsReadyOnceItsThreeRequirementsAreMet()
    {
        LaunchPastOnboarding(() =>
        {
            StickPlayerPrefs.SetInt("BestSprintPlacing_2", 1);
            StickPlayerPrefs.SetFloat("TrackedStat_Crashed_1", 6f);
            StickPlayerPrefs.SetFloat("TrackedStat_Crashed_3", 4f);
            StickPlayerPrefs.SetFloat("TrackedStat_XP_Level", 3f);
        });
        SkinQuestsManager quests = SpeedwayGameManager.Instance.skinQuestsManager;
        SkinQuestReference shortlands = quests.allQuests.First(q => q.questDataRef.SkinID == 2);
        SkinQuestReference burley = quests.allQuests.First(q => q.questDataRef.SkinID == 5);

        Assert.True(shortlands.achieved_1 && shortlands.achieved_2 && shortlands.achieved_3);
        Assert.Equal(10f, shortlands.questProgress_2);
        Assert.True(shortlands.questReadyToCollect);
        Assert.False(burley.achieved_2);
        Assert.False(burley.questReadyToCollect);
        Assert.True(quests.IsAQuestReadyToCollect());
        Assert.True(MetaMapManager.Instance.mapUIMan.helperPanel.gameObject.activeSelf);
        Assert.Equal("A skin quest is complete!", MetaMapManager.Instance.mapUIMan.helperPanel.minPanel.helperText.text);

        // crashes at Burley, then back on the main menu: the quests are brought up to date
        int burleyRookie = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity("c_st_13", RacingLevel.Rookie).SprintID;
        SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.Crashed, 10f, VehicleType.None, burleyRookie);
        Assert.False(burley.questReadyToCollect);
        MetaMapManager.Instance.mapUIMan.OpenMainMenu();
        Assert.Equal(10f, burley.questProgress_2);
        Assert.True(burley.questReadyToCollect);
    }

    // ------------------------------------------------------------------ helmets

    [Fact]
    public void HelmetsRunAlongTheRoadOfAnEarningBase()
    {
        LaunchPastOnboarding(() =>
        {
            StickPlayerPrefs.SetInt("SprintTileLoc_Type_-1_6", 1);
            StickPlayerPrefs.SetInt("SprintTileLoc_Surf_-1_6", 1);
        });
        IdleEarnManager idle = MetaMapManager.Instance.idleMan;
        BaseIdleEarners earner = idle.allIdleEarners.Single(e => e.isEarning);
        GameObject helmet = earner.associatedHelmetPrefab;
        Assert.True(helmet.activeInHierarchy);

        // every point it passes lies on the road: the base, the chain's tiles or the city it joins
        var road = new[] { earner.thisBase.transform, earner.connectionRef.connectedBase.transform }
            .Concat(earner.connectionRef.connectedChain.Select(c => c.thisTile.transform)).Select(t => new Vector2(t.position.x, t.position.z)).ToArray();
        var seen = new System.Collections.Generic.HashSet<Vector3>();
        for (int i = 0; i < 60; i++)
        {
            Host.Execute("frames 3");
            Vector2 at = new Vector2(helmet.transform.position.x, helmet.transform.position.z);
            Assert.Contains(road, p => Vector2.Distance(p, at) <= 1.01f);
            seen.Add(helmet.transform.position);
        }
        Assert.True(seen.Count > 10);

        // a new road layout: the helmets are made again
        idle.SetupEarnersForConnections();
        Host.Execute("frames 1");
        Assert.True(helmet == null);
        Assert.True(idle.allIdleEarners.Single(e => e.isEarning).associatedHelmetPrefab.activeInHierarchy);
    }
}
