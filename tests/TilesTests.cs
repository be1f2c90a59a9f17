using System;
using System.IO;
using System.Linq;
using IxroTec.AI_Toolkit.Pathfinding;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using PathTile = IxroTec.AI_Toolkit.Pathfinding.Tile;

/// <summary>The map's road tiles: the start layout, edit mode, grabbing tiles from the inventory strip and off the
/// map, placement rules, save and revert, the bases' idle earnings, the cloud save sync and the A* library.</summary>
public class TilesTests
{
    static MetaMapManager Map { get { return MetaMapManager.Instance; } }

    // ------------------------------------ { helpers }--------------------------------------------

    /// <summary>A fresh install past the onboarding, with saved data preset, launched until the map shows.</summary>
    static string LaunchOnMap(Action preset = null)
    {
        string dir = Play.NewDataDir();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        StickPlayerPrefs.SetInt("OnBoardingProgress", (int)OnBoardingProgress.OnBoarding_Completed);
        for (int i = 0; i < 10; i++) StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_" + i, i + 1);
        preset?.Invoke();
        StickPlayerPrefs.Save();
        Relaunch();
        return dir;
    }

    /// <summary>The game started again on the same device (a dialog left open went with the old run).</summary>
    static void Relaunch()
    {
        CloseDialogs();
        Host.Start();
        Assert.True(Play.Until(() => Map != null && !Map.inLoading));
        EngineLoop.RunFor(1f);
    }

    static void CloseDialogs()
    {
        lock (MNPopup.OpenPopups) MNPopup.OpenPopups.Clear();
    }

    /// <summary>The road from the main city to the first base: the cell the onboarding's first tile goes to.</summary>
    static void JoinFirstBase()
    {
        TileDataManager.SetTileData(GrabTileRoadTypes.Straight_East, GrabTileSurfaceTypes.Dirt, -1, 6);
    }

    /// <summary>The main menu's edit button; the camera then looks down at the cell (as the player pans it there).</summary>
    static void EnterEditMode(float lookX, float lookY)
    {
        HostDevice.Click(Map.mapUIMan.mainMenuPanel.editModeButton.gameObject);
        EngineLoop.RunFor(1f);
        Assert.True(Map.tileInventory.inventoryUI.inEditView);
        LookAt(lookX, lookY);
    }

    static void LookAt(float lookX, float lookY)
    {
        Camera cam = Camera.main;
        cam.transform.eulerAngles = new Vector3(60f, 0f, 0f);
        cam.transform.position = new Vector3(lookX, 10f, lookY - 5.77f);
        cam.fieldOfView = 60f;
    }

    static GrabbableTile TileAt(int x, int y)
    {
        return Map.grabTileMan.allPlacedTiles.FirstOrDefault(t => t.currentXPos == x && t.currentYPos == y);
    }

    static Vector2 ScreenOf(float x, float y)
    {
        return Camera.main.WorldToScreenPoint(new Vector3(x, 0f, y));
    }

    /// <summary>Where the finger goes for a held tile to be over the cell: the tile is shown up and left of it.</summary>
    static Vector2 FingerFor(int x, int y)
    {
        return ScreenOf(x, y) + new Vector2(Screen.width / 8f, -Screen.height / 10f);
    }

    /// <summary>Press and hold on a placed tile, then slide the finger to the screen position and lift it (the host's
    /// hold command).</summary>
    static void HoldAndSlide(GrabbableTile tile, Vector2 to)
    {
        Vector2 from = ScreenOf(tile.currentXPos, tile.currentYPos);
        Host.Execute(string.Format(System.Globalization.CultureInfo.InvariantCulture, "hold {0} {1} 0.5 {2} {3}", from.x, from.y, to.x - from.x, to.y - from.y));
        EngineLoop.RunFrames(2);
    }

    /// <summary>A finger on the strip's button pulls a tile up out of it onto the map (above the strip's top), then
    /// takes it to the screen position, rests and lifts.</summary>
    static void DragOutOfStrip(InventoryUIButton button, Vector2 to)
    {
        Vector2 from = new Vector2(to.x, 150f), over = new Vector2(to.x, Mathf.Max(to.y, 900f));
        var data = new PointerEventData { position = from, pressPosition = from };
        HostDevice.Touch(from, TouchPhase.Began, Vector2.zero);
        button.OnPointerDown(data);
        EngineLoop.RunFrame();
        for (int i = 1; i <= 30; i++)
        {
            data.position = i <= 10 ? Vector2.Lerp(from, over, i / 10f) : Vector2.Lerp(over, to, (i - 10) / 10f);
            HostDevice.Touch(data.position, TouchPhase.Moved, Vector2.zero);
            button.OnDrag(data);
            EngineLoop.RunFrame();
        }
        HostDevice.Touch(to, TouchPhase.Ended, Vector2.zero);
        button.OnEndDrag(data);
        EngineLoop.RunFrames(3);
    }

    static GrabTilePieceItem Item(string id)
    {
        return SpeedwayGameManager.Instance.roadTileMan.GetGrabTilePieceForID(id);
    }

    // ------------------------------------ { start layout and edit mode }--------------------------------------------

    [Fact]
    public void FirstLaunchSeedsTheStartLayoutAndTheMapIsBuiltFromIt()
    {
        Play.Launch();
        Assert.True(Play.Until(() => Map != null && !Map.inLoading));

        Assert.Equal(1, StickPlayerPrefs.GetInt("MapBuiltOnce"));
        Assert.Equal(13, Map.grabTileMan.allPlacedTiles.Count);
        Assert.Equal((int)GrabTileRoadTypes.Corner_South, TileDataManager.GetTileTypeID(-2, 6));
        Assert.Equal(GrabTileSurfaceTypes.Dirt, TileDataManager.GetTileSurface(1, 11));
        Assert.Equal(GrabTileRoadTypes.Corner_North, TileAt(1, 11).thisTileType);
        Assert.Equal(new Vector3(5f, 0f, 9f), TileAt(5, 9).transform.position);
        // the main city's road starts at its first tile; the base waits for the tile the onboarding places
        Assert.True(TileAt(-2, 6).connectedToMain);
        Assert.False(Map.metaTileBuilder.GetCityWithID("b_1").isConnectedToMainBase);
    }

    [Fact]
    public void EditModeShowsTheTilesEditLookAndTheStripAndRevertingLeavesIt()
    {
        LaunchOnMap(() => StickPlayerPrefs.SetInt("GrabTileTotal_a_s_e", 2));
        Assert.False(TileAt(0, 6).mesh_editMode.activeSelf);

        EnterEditMode(2f, 7f);
        Assert.True(Map.grabTileMan.allPlacedTiles.TrueForAll(t => t.mesh_editMode.activeSelf));
        Assert.True(Map.tileInventory.inventoryUI.inEditView);
        Assert.NotNull(Map.tileInventory.inventoryUI.GetButtonOfTypes(GrabTileSurfaceTypes.Asphalt, GrabTileRoadTypes.Straight_East));

        HostDevice.Click(Map.tileInventory.inventoryUI.revertButton.gameObject);
        EngineLoop.RunFrames(2);
        Assert.True(Map.grabTileMan.allPlacedTiles.TrueForAll(t => !t.mesh_editMode.activeSelf));
        Assert.False(Map.tileInventory.inventoryUI.inEditView);
    }

    // ------------------------------------ { grabbing and placing }--------------------------------------------

    [Fact]
    public void DraggingATileOutOfTheStripPlacesItOnTheCellUnderItAndJoinsTheBase()
    {
        LaunchOnMap(() => StickPlayerPrefs.SetInt("GrabTileTotal_d_s_e", 3));
        EnterEditMode(-1f, 5f);
        InventoryUIButton button = Map.tileInventory.inventoryUI.GetButtonOfTypes(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Straight_East);

        DragOutOfStrip(button, FingerFor(-1, 6));

        GrabbableTile placed = TileAt(-1, 6);
        Assert.NotNull(placed);
        Assert.False(Map.playerClicker.holdingTile);
        Assert.Equal(0, Item("d_s_e").numberOfStoredTiles);
        Assert.Equal(3, Item("d_s_e").placedTiles);
        Assert.True(Map.metaTileBuilder.GetCityWithID("b_1").isConnectedToMainBase);
        EngineLoop.RunFor(0.3f);
        Assert.Equal(placed.startScale, placed.transform.localScale);
    }

    [Fact]
    public void HoldingAPlacedTilePicksItUpAndSlidingMovesItToAnotherCell()
    {
        LaunchOnMap();
        EnterEditMode(6f, 7f);
        GrabbableTile tile = TileAt(5, 9);
        Vector2 from = ScreenOf(5, 9);

        HostDevice.Hold(from, 0.3f, Vector2.zero);
        Assert.True(Map.playerClicker.holdingTile);
        Assert.Equal(tile, Map.playerClicker.heldTile);
        Assert.True(Map.grabTileMan.pickUpLocationIndicatorObj.activeSelf);
        EngineLoop.RunFrames(2);
        Assert.Equal(tile, TileAt(5, 9));

        HoldAndSlide(tile, FingerFor(7, 8));

        Assert.Equal(tile, TileAt(7, 8));
        Assert.Null(TileAt(5, 9));
        Assert.False(Map.grabTileMan.pickUpLocationIndicatorObj.activeSelf);
        Assert.Equal(new Vector3(7f, 0f, 8f), tile.transform.position);
    }

    [Fact]
    public void ATileLetGoOverTheBottomOfTheStripGoesBackIntoTheInventory()
    {
        LaunchOnMap();
        EnterEditMode(6f, 7f);
        GrabbableTile tile = TileAt(5, 9);

        HoldAndSlide(tile, new Vector2(Screen.width / 2f, 0f));

        Assert.True(tile == null);
        Assert.Null(TileAt(5, 9));
        Assert.Equal(1, Item("d_c_s").numberOfStoredTiles);
        Assert.Equal(3, Item("d_c_s").placedTiles);
        InventoryUIButton button = Map.tileInventory.inventoryUI.GetButtonOfTypes(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Corner_South);
        Assert.NotNull(button);
        Assert.Equal("1", Map.tileInventory.inventoryUI.revertCountText.text);
    }

    [Fact]
    public void PlacementRefusesAnOccupiedCellACityALockedSectorAndUnsuitableGround()
    {
        LaunchOnMap();
        EnterEditMode(5f, 7f);
        GrabbableTile tile = TileAt(5, 9);

        HoldAndSlide(tile, FingerFor(5, 8));

        Assert.Equal(tile, TileAt(5, 9));
        Assert.Equal(new Vector3(5f, 0f, 9f), tile.transform.position);
        Assert.False(tile.CanBePlacedAt(6, 10));    // Bobby Lake
        Assert.False(tile.CanBePlacedAt(7, 11));    // the second sector, locked below level 3
        Assert.False(tile.CanBePlacedAt(4, 8));     // wet ground: dirt roads can't cross it
        Assert.False(tile.CanBePlacedAt(11, 5));    // off the map
        Assert.True(tile.CanBePlacedAt(6, 8));
    }

    [Fact]
    public void InTheOnboardingItsTileGoesOnlyToTheCellItIsAskedFor()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Play.NewDataDir());
        StickPlayerPrefs.SetInt("OnBoardingProgress", (int)OnBoardingProgress.Edit_Mode_1);
        StickPlayerPrefs.SetInt("GrabTileTotal_d_s_e", 3);
        StickPlayerPrefs.Save();
        Relaunch();
        Map.mapUIMan.OpenEditUI();    // as the onboarding's edit step does
        EngineLoop.RunFor(1f);
        LookAt(-1f, 5f);
        InventoryUIButton button = Map.tileInventory.inventoryUI.GetButtonOfTypes(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Straight_East);

        DragOutOfStrip(button, FingerFor(0, 5));
        Assert.Null(TileAt(0, 5));
        Assert.Equal(1, Item("d_s_e").numberOfStoredTiles);

        DragOutOfStrip(Map.tileInventory.inventoryUI.GetButtonOfTypes(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Straight_East), FingerFor(-1, 6));
        Assert.True(TileAt(-1, 6).isOnBoardingTile);
        Assert.True(Map.metaTileBuilder.GetCityWithID("b_1").isConnectedToMainBase);
    }

    // ------------------------------------ { save and revert }--------------------------------------------

    [Fact]
    public void ATilePlacedAndSavedComesBackAtTheSameCellAfterARelaunch()
    {
        LaunchOnMap();
        EnterEditMode(8f, 6f);

        HoldAndSlide(TileAt(5, 9), FingerFor(10, 7));
        Assert.NotNull(TileAt(10, 7));
        HostDevice.Click(Map.tileInventory.inventoryUI.saveButton.gameObject);
        Assert.Equal((int)GrabTileRoadTypes.Corner_South, TileDataManager.GetTileTypeID(10, 7));
        Assert.Equal(TileDataManager.NoTile, TileDataManager.GetTileTypeID(5, 9));

        Host.Quit();
        Relaunch();

        GrabbableTile loaded = TileAt(10, 7);
        Assert.NotNull(loaded);
        Assert.Equal(GrabTileRoadTypes.Corner_South, loaded.thisTileType);
        Assert.Equal(new Vector3(10f, 0f, 7f), loaded.transform.position);
        Assert.Null(TileAt(5, 9));
        Assert.Equal(13, Map.grabTileMan.allPlacedTiles.Count);
    }

    [Fact]
    public void RevertPutsTheTilesBackWhereTheyWereSaved()
    {
        LaunchOnMap();
        EnterEditMode(6f, 7f);
        HoldAndSlide(TileAt(5, 9), FingerFor(7, 8));
        Assert.NotNull(TileAt(7, 8));

        HostDevice.Click(Map.tileInventory.inventoryUI.revertButton.gameObject);
        EngineLoop.RunFrames(2);

        Assert.Null(TileAt(7, 8));
        Assert.Equal(GrabTileRoadTypes.Corner_South, TileAt(5, 9).thisTileType);
        Assert.Equal(13, Map.grabTileMan.allPlacedTiles.Count);
        Assert.Equal(TileDataManager.NoTile, TileDataManager.GetTileTypeID(7, 8));
        Assert.Equal(0, Item("d_c_s").numberOfStoredTiles);
    }

    [Fact]
    public void CuttingAJoinedBaseOffTheMainCityCannotBeSaved()
    {
        LaunchOnMap(JoinFirstBase);
        EnterEditMode(-1f, 6f);
        InventoryUI inventoryUI = Map.tileInventory.inventoryUI;

        HoldAndSlide(TileAt(-1, 6), FingerFor(-3, 8));

        Assert.True(Map.grabTileMan.invalidBreakOccurred);
        Assert.True(inventoryUI.cannotSaveObj.activeSelf);
        Assert.Equal("Shortlands Base", inventoryUI.cannotSaveCityText.text);
        Assert.False(inventoryUI.saveButton.interactable);
        inventoryUI.SaveEditChanges();
        Assert.Equal((int)GrabTileRoadTypes.Straight_East, TileDataManager.GetTileTypeID(-1, 6));
        Assert.True(inventoryUI.inEditView);

        HoldAndSlide(TileAt(-3, 8), FingerFor(-1, 6));
        Assert.False(Map.grabTileMan.invalidBreakOccurred);
        Assert.False(inventoryUI.cannotSaveObj.activeSelf);
    }

    // ------------------------------------ { inventory strip }--------------------------------------------

    [Fact]
    public void AStripButtonCountsItsStoredTilesAndStacksUpToThreePictures()
    {
        LaunchOnMap(() => StickPlayerPrefs.SetInt("GrabTileTotal_d_s_e", 4));
        EnterEditMode(-1f, 5f);
        InventoryUIButton button = Map.tileInventory.inventoryUI.GetButtonOfTypes(GrabTileSurfaceTypes.Dirt, GrabTileRoadTypes.Straight_East);
        Func<bool[]> shown = () => button.GetComponentsInChildren<Tile>(true).Select(t => t.gameObject.activeSelf).ToArray();

        Assert.Equal("2", button.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);
        Assert.Equal(new[] { true, true, false }, shown());

        DragOutOfStrip(button, FingerFor(-1, 6));

        Assert.Equal("1", button.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);
        Assert.Equal(new[] { true, false, false }, shown());
    }

    // ------------------------------------ { idle earning }--------------------------------------------

    [Fact]
    public void IdleEarningsAccrueByElapsedTimeUpToTheBaseCap()
    {
        DateTime lastEarn = DateTime.Now.AddSeconds(-31);
        string dir = LaunchOnMap(() =>
        {
            JoinFirstBase();
            StickPlayerPrefs.SetDate("IdleStartTimer_c_sc_1_b_1", lastEarn);
            StickPlayerPrefs.SetDate("LastEarnTimer_c_sc_1_b_1", lastEarn);
            StickPlayerPrefs.SetFloat("CurrentIdleEarn_c_sc_1_b_1", 3f);
        });

        BaseIdleEarners earner = Assert.Single(Map.idleMan.allIdleEarners);
        Assert.Equal("c_sc_1", earner.connectedCityID);
        Assert.Equal(50f, earner.earningCap);
        Assert.Equal(1.5f, earner.earningTime_PerEarn);    // 0.5 s a tile, three tiles from the city to the base
        // 3 saved, then one Nut for each 1.5 s since the last earn
        Assert.InRange(earner.currentEarnedAmount, 23f, 3f + (int)((DateTime.Now - lastEarn).TotalSeconds / 1.5));

        StickPlayerPrefs.SetDate("LastEarnTimer_c_sc_1_b_1", DateTime.Now.AddHours(-2));
        StickPlayerPrefs.Save();
        Host.Quit();
        Relaunch();

        earner = Assert.Single(Map.idleMan.allIdleEarners);
        Assert.Equal(50f, earner.currentEarnedAmount);
        Assert.False(earner.isEarning);
        Assert.Equal(50f, StickPlayerPrefs.GetFloat("CurrentIdleEarn_c_sc_1_b_1", 0f));
    }

    [Fact]
    public void RoadLinesShowWhichTilesCarryABasesEarnings()
    {
        LaunchOnMap(JoinFirstBase);
        PlayerTileGrabber looks = Map.playerClicker;

        IdleEarnIndicator earning = TileAt(0, 6).idleEarnIndicators[0];
        Assert.Equal(EarningDirectionStatus.Earning, TileAt(0, 6).tileEarnsFrom_East_To_West);
        Assert.Equal(LineConnectionState.Earning, earning.earningState);
        Assert.Same(looks.idleEarningMat, earning.lineMeshRendererForConnection.material);
        Assert.Equal(looks.earningLineY, earning.lineMeshRendererForConnection.transform.localPosition.y);
        Assert.Equal(LineConnectionState.Connected, TileAt(2, 6).idleEarnIndicators[0].earningState);
        Assert.Same(looks.unconnectedMat, TileAt(5, 9).idleEarnIndicators[0].lineMeshRendererForConnection.material);
    }

    [Fact]
    public void TappingAnOpenBaseAgainLightsItsRoadsAsOftenAsTheAnimationRepeats()
    {
        LaunchOnMap(JoinFirstBase);
        GameObject b1 = Map.metaTileBuilder.GetCityWithID("b_1").touchCollider.gameObject;
        Transform line = TileAt(0, 6).idleEarnIndicators[0].lineMeshRendererForConnection.transform;
        HostDevice.Click(b1);
        EngineLoop.RunFor(1f);

        HostDevice.Click(b1);
        int lit = 0;
        bool wasLit = false;
        for (float t = 0f; t < 3f; t += EngineLoop.FrameTime)
        {
            bool isLit = line.localPosition.y == Map.playerClicker.animatedLineY;
            if (isLit && !wasLit) lit++;
            wasLit = isLit;
            EngineLoop.RunFrame();
        }

        Assert.Equal(Map.playerClicker.aniRepeatCount, lit);
        Assert.Equal(Map.playerClicker.earningLineY, line.localPosition.y);
    }

    [Fact]
    public void TappingAFilledBaseCollectsItsNutsAndStartsItAgain()
    {
        LaunchOnMap(() =>
        {
            JoinFirstBase();
            StickPlayerPrefs.SetDate("IdleStartTimer_c_sc_1_b_1", DateTime.Now);
            StickPlayerPrefs.SetDate("LastEarnTimer_c_sc_1_b_1", DateTime.Now);
            StickPlayerPrefs.SetFloat("CurrentIdleEarn_c_sc_1_b_1", 40f);
        });
        int nuts = SpeedwayGameManager.Instance.rewardsMan.currentXPVal;

        HostDevice.Click(Map.metaTileBuilder.GetCityWithID("b_1").touchCollider.gameObject);

        Assert.Equal(nuts + 40, SpeedwayGameManager.Instance.rewardsMan.currentXPVal);
        Assert.Equal(nuts + 40, StickPlayerPrefs.GetInt("StickSprintTokenVal"));
        BaseIdleEarners earner = Assert.Single(Map.idleMan.allIdleEarners);
        Assert.Equal(0f, earner.currentEarnedAmount);
        Assert.True(earner.isEarning);
        Assert.Equal(0f, StickPlayerPrefs.GetFloat("CurrentIdleEarn_c_sc_1_b_1", -1f));
    }

    [Fact]
    public void EditingRelinksTheEarnersAlongTheRoadsAsTheyAreNow()
    {
        LaunchOnMap(JoinFirstBase);
        GameObject helmet = Map.idleMan.allIdleEarners[0].associatedHelmetPrefab;
        EnterEditMode(-1f, 6f);

        HoldAndSlide(TileAt(-1, 6), FingerFor(-3, 8));

        Assert.Empty(Map.idleMan.allIdleEarners);
        Assert.True(helmet == null);
        Assert.NotEqual(LineConnectionState.Earning, TileAt(0, 6).idleEarnIndicators[0].earningState);

        HoldAndSlide(TileAt(-3, 8), FingerFor(-1, 6));

        Assert.Single(Map.idleMan.allIdleEarners);
        Assert.Equal(LineConnectionState.Earning, TileAt(0, 6).idleEarnIndicators[0].earningState);

        HostDevice.Click(Map.tileInventory.inventoryUI.saveButton.gameObject);
        BaseIdleEarners earner = Assert.Single(Map.idleMan.allIdleEarners);
        Assert.True(earner.isEarning);
        Assert.NotNull(earner.associatedHelmetPrefab);
    }

    [Fact]
    public void AfterAPickUpARoadReachingOnlyAnUnjoinedCityKeepsItsLook()
    {
        LaunchOnMap(JoinFirstBase);
        EnterEditMode(5f, 9f);

        HoldAndSlide(TileAt(5, 9), FingerFor(7, 8));

        IdleEarnIndicator towardsBurley = TileAt(-1, 8).idleEarnIndicators[0];
        Assert.Equal(LineConnectionState.Unconnected, towardsBurley.earningState);
        Assert.Same(Map.playerClicker.unconnectedMat, towardsBurley.lineMeshRendererForConnection.material);
        Assert.Equal(LineConnectionState.Connected, TileAt(2, 6).idleEarnIndicators[0].earningState);
    }

    // ------------------------------------ { cloud save }--------------------------------------------

    /// <summary>A second device of the same player: a new install that the server's saves are shared with.</summary>
    static string NewDeviceSharing(string dir)
    {
        string device = Play.NewDataDir();
        foreach (string file in Directory.GetFiles(Path.Combine(dir, "firebase-storage"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(device, Path.GetRelativePath(dir, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", device);
        return device;
    }

    [Fact]
    public void TheSaveGoesToTheServerAndANewDeviceOffersToUseIt()
    {
        string dir = LaunchOnMap(JoinFirstBase);
        Host.Quit();
        string uploaded = Path.Combine(dir, "firebase-storage", "savedData", ProgressSyncManager.GetUserId(), "StickSprintSave.stk");
        Assert.True(File.Exists(uploaded));
        Assert.Contains("SprintTileLoc_Type_-1_6", File.ReadAllText(uploaded));

        NewDeviceSharing(dir);
        CloseDialogs();
        Host.Start();
        Assert.True(Play.Until(() => MNPopup.OpenPopups.Count > 0, 10f));
        Host.Execute("answer Use save from server");
        Assert.True(Play.Until(() => Map != null && !Map.inLoading && StickPlayerPrefs.HasKey("ExtraOnBoardingSteps_9")));

        Assert.False(SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm);
        Assert.Equal((int)GrabTileRoadTypes.Straight_East, TileDataManager.GetTileTypeID(-1, 6));
        Assert.NotEmpty(PlayerPrefs.GetString("ProgressLastUpdated"));
    }

    [Fact]
    public void AnEditSaveGoesToTheServerAfterTheUploadIntervalWithTheLatestSave()
    {
        float interval = ProgressSyncManager.UploadIntervalInSeconds;
        ProgressSyncManager.UploadIntervalInSeconds = 10f;    // as the remote config's SaveUploadIntervalInSeconds
        string server;
        try
        {
            string dir = LaunchOnMap();
            string uploaded = Path.Combine(dir, "firebase-storage", "savedData", ProgressSyncManager.GetUserId(), "StickSprintSave.stk");
            EnterEditMode(6f, 7f);
            HoldAndSlide(TileAt(5, 9), FingerFor(7, 8));
            HostDevice.Click(Map.tileInventory.inventoryUI.saveButton.gameObject);
            EnterEditMode(6f, 7f);
            HoldAndSlide(TileAt(5, 8), FingerFor(6, 8));
            HostDevice.Click(Map.tileInventory.inventoryUI.saveButton.gameObject);

            EngineLoop.RunFor(5f);
            Assert.False(File.Exists(uploaded) && File.ReadAllText(uploaded).Contains("SprintTileLoc_Type_7_8"));

            EngineLoop.RunFor(6f);
            server = File.ReadAllText(uploaded);
            Assert.Equal(File.GetLastWriteTime(uploaded).ToBinary().ToString(), PlayerPrefs.GetString("ProgressLastUpdated"));
        }
        finally
        {
            ProgressSyncManager.UploadIntervalInSeconds = interval;
        }
        Assert.Contains("SprintTileLoc_Type_7_8", server);
        Assert.Contains("SprintTileLoc_Type_6_8", server);
    }

    [Fact]
    public void KeepingTheDevicesOwnSaveDownloadsNothingAndUnansweredAsksAgain()
    {
        string dir = LaunchOnMap();
        Host.Quit();

        string device = NewDeviceSharing(dir);
        CloseDialogs();
        Host.Start();
        Assert.True(Play.Until(() => MNPopup.OpenPopups.Count > 0, 10f));
        Host.Execute("answer Continue using the current one");
        Assert.True(ProgressSyncManager.Instance.IsCompleted);
        EngineLoop.RunFor(1f);
        Assert.True(SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm);
        Assert.False(StickPlayerPrefs.HasKey("ExtraOnBoardingSteps_9"));

        // left open, the question stays until answered, and the next launch asks again; dismissed, it syncs nothing
        CloseDialogs();
        Host.Start();
        Assert.True(Play.Until(() => MNPopup.OpenPopups.Count > 0, 10f));
        Assert.True(ProgressSyncManager.Instance.IsAskingUser);
        MNPopup.OpenPopups[0].Dismiss();
        Assert.False(ProgressSyncManager.Instance.IsBusy);
        Assert.DoesNotContain("ExtraOnBoardingSteps_9", File.ReadAllText(Path.Combine(device, "StickSprintSave.stk")));
    }

    // ------------------------------------ { A* }--------------------------------------------

    [Fact]
    public void AStarFindsTheShortestPathOnATileGraphAndNullWhereThereIsNone()
    {
        // 5 x 3 cells, a wall at x = 2 open only at the top row
        bool[,] open = new bool[5, 3];
        for (int x = 0; x < 5; x++)
            for (int y = 0; y < 3; y++)
                open[x, y] = x != 2 || y == 2;
        var graph = new FixedTileGraph(open, 2f, Vector3.zero);
        var goal = new PathTile(4, 0);

        IGraphConnection<PathTile>[] path = new AStar<PathTile>().Pathfind(graph, new PathTile(0, 0), goal, new EuclideanTileHeuristic(goal, graph));

        Assert.Equal(8, path.Length);
        Assert.Equal(16f, path.Sum(c => c.GetCost()));
        Assert.Equal(new PathTile(0, 0), path[0].GetFromNode());
        Assert.Equal(goal, path[path.Length - 1].GetToNode());
        Assert.Contains(path, c => c.GetToNode().Equals(new PathTile(2, 2)));
        for (int i = 1; i < path.Length; i++) Assert.Equal(path[i - 1].GetToNode(), path[i].GetFromNode());

        open[2, 2] = false;
        Assert.Null(new AStar<PathTile>().Pathfind(graph, new PathTile(0, 0), goal, new EuclideanTileHeuristic(goal, graph)));
        Assert.Empty(new AStar<PathTile>().Pathfind(graph, goal, goal, new EuclideanTileHeuristic(goal, graph)));
    }
}
