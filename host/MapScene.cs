using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>Scene 1, the meta map: its roots, then what each area's part of the scene holds (other areas add their
/// own partial files with one call line here).</summary>
public static partial class Scenes
{
    static MetaMapManager mapManager;
    static MetaMapUIManager mapUI;

    static void BuildMetaMap()
    {
        mapManager = new GameObject("MetaMapManager").AddComponent<MetaMapManager>();
        Roots(typeof(EventSystem));
        // The map's world, camera and menus, switched off while a race is on.
        mapManager.menuRoot = new GameObject("MenuRoot").AddComponent<MenuRootHandler>();
        var camera = Child<Camera>(mapManager.menuRoot, "MapCamera");
        camera.tag = "MainCamera";
        camera.gameObject.AddComponent<PhysicsRaycaster>();
        camera.gameObject.AddComponent<MetaMapCameraController>().cam = camera;
        var ui = Child<RectTransform>(mapManager.menuRoot, "MapUI");
        ui.gameObject.AddComponent<GraphicRaycaster>();
        mapUI = ui.gameObject.AddComponent<MetaMapUIManager>();
        new GameObject("MenuGarageCamera", typeof(Camera), typeof(UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion), typeof(MenuGarageCamera));

        MapWorld();
        MapCamera(camera.GetComponent<MetaMapCameraController>());
        MapPanels();
        CityPanel();
        MainMenu();
        StorePage();
        BuildMapCore();
        BuildMapTiles();
        BuildMapOnboarding();
        BuildMapRace();
    }

    // ------------------------------------ { helpers }--------------------------------------------

    /// <summary>A child object with a component, named as the inspector field it fills (a UI child under UI).</summary>
    static T Child<T>(Component parent, string name, bool active = true) where T : Component
    {
        var go = new GameObject(name);
        if (parent.transform is RectTransform) go.AddComponent<RectTransform>();
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go.transform is T ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    static GameObject Child(Component parent, string name, bool active = true) { return Child<Transform>(parent, name, active).gameObject; }

    /// <summary>A button whose onClick calls the script method, as wired in the inspector.</summary>
    static Button ButtonTo(Component parent, string name, UnityAction call)
    {
        Button button = Child<Button>(parent, name);
        Wire(button, call);
        return button;
    }

    static void Wire(Button button, UnityAction call) { UnityEventTools.AddPersistentListener(button.onClick, call); }

    /// <summary>A prefab asset with the component (a UI one when ui).</summary>
    static T Prefab<T>(string name, bool ui = false) where T : Component
    {
        return (ui ? EngineLoop.NewPrefab(name, typeof(RectTransform), typeof(T)) : EngineLoop.NewPrefab(name, typeof(T))).GetComponent<T>();
    }

    static Sprite[] Sprites(params string[] names)
    {
        var sprites = new Sprite[names.Length];
        for (int i = 0; i < names.Length; i++) sprites[i] = new Sprite { name = names[i] };
        return sprites;
    }

    // ------------------------------------ { map world }--------------------------------------------

    /// <summary>The map's cities and bases (spawned from the data by MetaTileBuilder) and its road tiles (placed
    /// under the tile manager), base taps and the base earners' collect threshold.</summary>
    static void MapWorld()
    {
        var builder = Child<MetaTileBuilder>(mapManager.menuRoot, "metaTileBuilder");
        mapManager.metaTileBuilder = builder;
        mapManager.grabTileMan = Child<GrabTilePieceManager>(mapManager.menuRoot, "grabTileMan");
        builder.cityTilePrefab = CityTilePrefab("cityTilePrefab");
        builder.baseTilePrefab = CityTilePrefab("baseTilePrefab");

        var clicks = Child<BaseClickHandler>(mapManager, "baseClickHandler");
        mapManager.baseClickHandler = clicks;
        clicks.currentCityBase = None<CityBaseTileHandler>();

        var idle = Child<IdleEarnManager>(mapManager, "idleMan");
        mapManager.idleMan = idle;
        idle.collectThreshold = 0.9f;
    }

    /// <summary>A city or base: tapped through its touch collider (the stadium's box, over the road tiles), and
    /// the camera stands at its hold point when its panel is open (looking down at it, the panel below).</summary>
    static CityBaseTileHandler CityTilePrefab(string name)
    {
        var city = Prefab<CityBaseTileHandler>(name);
        city.currentSprint = None<ResourceSprintData>();
        city.activeSpecialEvent = None<ResourceSprintData>();
        city.touchCollider.transform.localPosition = new Vector3(0f, 1f, 0f);
        city.touchCollider.transform.localScale = new Vector3(1.5f, 2f, 1.5f);
        city.cameraHoldPos.localPosition = new Vector3(0f, 10.6f, -12.6f);
        city.cameraHoldPos.localEulerAngles = new Vector3(45f, 0f, 0f);
        // The special event markers show under their parent, which a city turns on while it holds an event.
        city.specialEventParentObj.SetActive(false);
        foreach (GameObject marker in new[] { city.activeSpecialEventObj_H2H, city.activeSpecialEventObj_SC, city.activeSpecialEventObj_RR, city.activeSpecialEventObj_CT })
            marker.transform.SetParent(city.specialEventParentObj.transform, false);
        return city;
    }

    // ------------------------------------ { camera }--------------------------------------------

    /// <summary>The map camera: 45 degrees down, 15 units from the point it looks at (its zDepth), over the main
    /// base at first (with its base and Burley in view); a steeper, nearer edit view.</summary>
    static void MapCamera(MetaMapCameraController metaCam)
    {
        Set(metaCam, "_minZoomFOV", 45f);
        Set(metaCam, "_maxZoomFOV", 70f);
        Set(metaCam, "_editorZoomSpeed", 0.1f);
        Set(metaCam, "_mobileZoomSpeed", 0.05f);
        Set(metaCam, "standardViewEulerAngles", new Vector3(45f, 0f, 0f));
        Set(metaCam, "editViewEulerAngles", new Vector3(60f, 0f, 0f));
        metaCam.startOffset = new Vector3(0f, 10.6f, -10.6f);
        metaCam.editModeOffset = new Vector3(0f, 10.4f, -6f);
        ResourceCityData main = StickJsonData.Cities.GetData<ResourceCityData>(mapManager.metaTileBuilder.mainBaseID);
        metaCam.transform.position = new Vector3(main.x, 0f, main.y) + metaCam.startOffset;
        metaCam.transform.eulerAngles = new Vector3(45f, 0f, 0f);
        metaCam.cam.fieldOfView = 45f;
        mapManager.metaCam = metaCam;
    }

    // ------------------------------------ { panels }--------------------------------------------

    /// <summary>The map UI's canvas and own screens (the constant top bar, settings, gacha), the back-to-map button,
    /// the reward counters and fly-ins, the helper and the developer buttons.</summary>
    static void MapPanels()
    {
        // The canvas's first child: what the onboarding's map panels are spawned under, over the other screens.
        mapUI.MainCanvasRect = Child<RectTransform>(mapUI, "MainCanvasRect");
        mapUI.constantPanel = Child<SprintUIScreen>(mapUI, "constantPanel");
        mapUI.constantPanel.screenID = "constant";
        mapUI.constantPanel.allScreenAnimations = new[]
        {
            new SprintUIScreenAnimations { enableAnimation = Child<SprintUIAnimationScript>(mapUI.constantPanel, "enableAnimation") },
        };
        mapUI.constantPanel.allScreenAnimations[0].enableAnimation.animationTimer = 0.25f;
        mapUI.settingsPanel = Child<SprintUIScreen>(mapUI, "settingsPanel");
        mapUI.settingsPanel.screenID = "settings";
        mapUI.gachaPanel = Child<SprintUIScreen>(mapUI, "gachaPanel");
        mapUI.gachaPanel.screenID = "gacha";
        mapUI.menuButton = ButtonTo(mapUI, "menuButton", mapUI.OpenMainMenu).gameObject;

        var rewards = Child<MetaRewardsUIHandler>(mapUI, "metaRewardsUI");
        mapManager.metaRewardsUI = rewards;
        rewards.nutsSpawner = FlyIn(rewards, "nutsSpawner");
        rewards.nutsSpawner_FromBases = FlyIn(rewards, "nutsSpawner_FromBases");
        rewards.softCurrencySpawner = FlyIn(rewards, "softCurrencySpawner");
        rewards.hardCurrencySpawner = FlyIn(rewards, "hardCurrencySpawner");
        rewards.xpSpawner = FlyIn(rewards, "xpSpawner");
        // The persistent manager prefab's values (set on its instance, as the onboarding's): each currency's icon in
        // the text sprite asset, shown before a price.
        Set(SpeedwayGameManager.Instance.rewardsMan, "_softCurrencySpriteIndex", 0);
        Set(SpeedwayGameManager.Instance.rewardsMan, "_hardCurrencySpriteIndex", 1);
        Set(SpeedwayGameManager.Instance.rewardsMan, "_nutsCurrencySpriteIndex", 2);

        var helper = Child<HelperPanelUI>(mapUI, "helperPanel", false);
        mapUI.helperPanel = helper;
        helper.minPanel = HelperPanel(helper, "minPanel", HelperSizeType.Min, helper.MaximiseHelper);
        helper.maxPanel = HelperPanel(helper, "maxPanel", HelperSizeType.Max, helper.LongHelperClicked);
        ButtonTo(helper, "closeButton", helper.HideHelper);
        ButtonTo(helper.maxPanel.displayObj.transform, "minimiseButton", helper.MinimiseHelper);
        // The special event's speed-up, shown by the go_to_special helper for its event.
        foreach (string speedUp in new[] { "h2hSpeedUpObj", "meSpeedUpObj", "rrSpeedUpObj", "se4SpeedUpObj" })
            Set(helper, speedUp, Child(helper, speedUp, false));

        var dev = Child(mapUI, "devParentOBJ");
        mapUI.devParentOBJ = dev;
        ButtonTo(dev.transform, "resetDataAndGameButton", mapManager.ResetDataAndGame);
        ButtonTo(dev.transform, "resetSaveDataButton", mapManager.ResetGameSaveDataOnly);
        ButtonTo(dev.transform, "unlockAllSkinsButton", mapManager.UnlockAllSkins);
        ButtonTo(dev.transform, "gainXPButton", mapManager.GainXPForLevel);
        ButtonTo(dev.transform, "unlockEverythingButton", mapManager.UnlockEverythingDevButton);
        ButtonTo(dev.transform, "resetDayButton", mapManager.ResetDayButton);
    }

    /// <summary>A counter's fly-in: tokens spread from where the reward came and count up over about a second.</summary>
    static NewCurrencySpawnerEffect FlyIn(Component parent, string name)
    {
        var spawner = Child<NewCurrencySpawnerEffect>(parent, name);
        spawner.minTokenVal = 1;
        spawner.maxTokenVal = 10;
        spawner.spawnPerTokenNum = 10f;
        spawner.maxDelayTimer = 0.5f;
        spawner.textAniTime = 0.5f;
        spawner.minSpreadToPos = new Vector2(-50f, -50f);
        spawner.maxSpreadToPos = new Vector2(50f, 50f);
        return spawner;
    }

    /// <summary>A helper panel: its text and a tap on it (maximise the short tip, follow the long one).</summary>
    static HelperUIReferences HelperPanel(HelperPanelUI helper, string name, HelperSizeType size, UnityAction tapped)
    {
        Button display = ButtonTo(helper, name, tapped);
        display.gameObject.SetActive(false);
        return new HelperUIReferences
        {
            helperUIID = name,
            sizeType = size,
            displayObj = display.gameObject,
            helperText = Child<TMPro.TextMeshProUGUI>(display, "helperText"),
            overlayObj = Child(display, "overlayObj", false),
            extraText = Child<TMPro.TextMeshProUGUI>(display, "extraText"),
        };
    }

    // ------------------------------------ { city panel }--------------------------------------------

    /// <summary>The city/base panel: its back button, race, leaderboard, special event and prize layout; the base
    /// pages with their docks, collect and video buttons.</summary>
    static void CityPanel()
    {
        var panel = Child<CityInfoUI>(mapUI, "cityUIPanel");
        mapUI.cityUIPanel = panel;
        panel.screenID = "city";
        panel.currentCityRef = None<CityBaseTileHandler>();
        panel.currentBaseUI = None<SingleBaseUIObject>();
        panel.backButtons = new[] { ButtonTo(panel, "backButton", panel.CloseCity).gameObject };

        panel.singlePrizeXValue = 0f;
        panel.doublePrizeXValues = new[] { -110f, 110f };
        panel.triplePrizeXValues = new[] { -220f, 0f, 220f };

        // Shown only for a special event in the city, or while one waits (in the opponent's or the personal best's
        // panel, both turned off when it opens).
        panel.specialEventUIObj = Child(panel, "specialEventUIObj", false);
        panel.oppPanel = Child(panel, "oppPanel");
        panel.pbRacePanel = Child(panel, "pbRacePanel");
        panel.sePendingPanel_opp = Child(panel.oppPanel.transform, "sePendingPanel_opp", false);
        panel.sePendingPanel_opp_video = Child(panel.oppPanel.transform, "sePendingPanel_opp_video", false);
        panel.sePendingPanel_pb = Child(panel.pbRacePanel.transform, "sePendingPanel_pb", false);
        panel.sePendingPanel_pb_video = Child(panel.pbRacePanel.transform, "sePendingPanel_pb_video", false);
        // Each event's objects in the special event's, the revenge race's levels in its own; each pending panel's
        // event icons and waiting time in that panel.
        foreach (string format in new[] { "h2hObj", "socialObj", "rrObj", "ctObj" })
            Set(panel, format, Child(panel.specialEventUIObj.transform, format));
        foreach (string level in new[] { "rrObj_rookie", "rrObj_pro", "rrObj_elite" })
            Set(panel, level, Child(panel.rrObj.transform, level));
        foreach (string pending in new[] { "opp", "opp_video", "pb", "pb_video" })
        {
            Transform pendingPanel = ((GameObject)Get(panel, "sePendingPanel_" + pending)).transform;
            for (int se = 1; se <= 4; se++) Set(panel, "sePendingIcon_se" + se + "_" + pending, Child(pendingPanel, "sePendingIcon_se" + se + "_" + pending));
            Set(panel, "seWaitingTimeText_" + pending, Child<TMPro.TextMeshProUGUI>(pendingPanel, "seWaitingTimeText_" + pending));
        }
        panel.pbFirstRevealPanel = Child(panel, "pbFirstRevealPanel", false);
        // Each driver display in its own object, under the panel or event object that the code shows for it; the
        // tiers' panels under the opponent's.
        foreach (string tier in new[] { "rookie", "pro", "champ" })
            Set(panel, tier + "Panel", Child(panel.oppPanel.transform, tier + "Panel"));
        var drivers = new[] { (panel.rookiePanel, "rookieDriverUI"), (panel.proPanel, "proDriverUI"), (panel.champPanel, "champDriverUI"),
            (panel.pbRacePanel, "pbDriverUI"), (panel.pbFirstRevealPanel, "pbDriverUI_first"), (panel.h2hObj, "h2hDriverUI"),
            (panel.h2hObj, "h2hDriverUI_player"), (panel.socialObj, "socialDriverUI"), (panel.socialObj, "socialDriverUI_player"), (panel.rrObj, "rrDriverUI") };
        foreach ((GameObject group, string driver) in drivers) Set(panel, driver, Child<DriverUIElement>(group.transform, driver));
        panel.socialPBTime_Opp = Child<TMPro.TextMeshProUGUI>(panel.socialObj.transform, "socialPBTime_Opp");
        panel.socialPBTime_player = Child<TMPro.TextMeshProUGUI>(panel.socialObj.transform, "socialPBTime_player");
        panel.playerFlag = Child<Image>(panel.socialObj.transform, "playerFlag");
        panel.opponentFlag = Child<Image>(panel.socialObj.transform, "opponentFlag");

        panel.playPanel = Child(panel, "playPanel");
        ButtonTo(panel.playPanel.transform, "raceButton", panel.RaceCity);
        Set(panel, "_leaderboardbutton", ButtonTo(panel, "_leaderboardbutton", panel.OpenLeaderboards));
        panel.slotsFullWarningObj = Child(panel, "slotsFullWarningObj", false);
        ButtonTo(panel, "slotsFullWarningButton", panel.OpenCloseFullBoxWarning);
        ButtonTo(panel.sePendingPanel_opp_video.transform, "speedUpButton", panel.SpeedUpSpecialEventActivation);
        ButtonTo(panel.sePendingPanel_pb_video.transform, "speedUpButton", panel.SpeedUpSpecialEventActivation);
        ButtonTo(panel.sePendingPanel_opp.transform, "fastTrackPopupButton", panel.PromptFastTrackPopup);
        ButtonTo(panel.sePendingPanel_pb.transform, "fastTrackPopupButton", panel.PromptFastTrackPopup);

        panel.baseActivatedObj = Child(panel, "baseActivatedObj");
        Transform bases = panel.baseActivatedObj.transform;
        panel.collectButton = ButtonTo(bases, "collectButton", panel.CollectButtonPressed);
        ButtonTo(bases, "watchVideoButton", panel.WatchVideoForBaseFill);
        ButtonTo(bases, "leftButton", panel.MoveBaseUILeft);
        ButtonTo(bases, "rightButton", panel.MoveBaseUIRight);
        panel.scrollSnapRectSetup = Child<ScrollSnapRect>(bases, "scrollSnapRectSetup");
        panel.scrollSnapRectSetup.Container = Child<RectTransform>(panel.scrollSnapRectSetup, "Container");
        panel.scrollPanelParent = panel.scrollSnapRectSetup.Container;
        panel.baseUIObjPrefab = BasePagePrefab(panel);
    }

    /// <summary>A base's page: its six docks (spawned), and the dock upgrade and unlock panels.</summary>
    static SingleBaseUIObject BasePagePrefab(CityInfoUI panel)
    {
        var page = Prefab<SingleBaseUIObject>("baseUIObjPrefab", true);
        page.doSpawn = true;
        page.startY = 250f;
        page.yPerItem = 100f;
        Wire(page.upgradeButton, panel.PurchaseDockUpgrade);
        page.upgradeButton.transform.SetParent(page.upgradePanel.transform, false);
        Wire(Child<Button>((RectTransform)Get(page, "_unlockPanel"), "unlockButton"), panel.PurchaseDockUnlock);

        BaseConnectionUIElement dock = Prefab<BaseConnectionUIElement>("baseElementPrefab", true);
        page.baseElementPrefab = dock;
        Set(dock, "currentState", BaseStates.NotConnected);
        // The upgrade buttons show only on a dock that can be upgraded, the unlock button only on one that can be unlocked.
        dock.m_upgradeButton.transform.SetParent(dock.connectWUpgrades.transform, false);
        dock.m_openUpgradeCanvas.transform.SetParent(dock.connectWUpgrades.transform, false);
        dock.m_unlockButton.transform.SetParent(dock.lockedCanUnlock.transform, false);
        Wire(dock.m_openUpgradeCanvas, dock.OpenUpgradePanel);
        Wire(dock.m_upgradeButton, dock.OpenUpgradePanel);
        Wire(dock.m_unlockButton, dock.CheckUnlockPurchase);
        // The flips to the dock's back and to its front are animations of their own, as quick as the panel's.
        dock.flipToBackAni = Child<SprintUIAnimationScript>(dock, "flipToBackAni");
        dock.flipToFrontAni = Child<SprintUIAnimationScript>(dock, "flipToFrontAni");
        dock.flipToBackAni.animationTimer = dock.flipToFrontAni.animationTimer = 0.25f;
        return page;
    }

    // ------------------------------------ { main menu }--------------------------------------------

    /// <summary>The main menu over the map: settings button, ratings prompt, off-screen indicators, upsells.</summary>
    static void MainMenu()
    {
        var menu = Child<MainMenuPanelUI>(mapUI, "mainMenuPanel");
        mapUI.mainMenuPanel = menu;
        menu.screenID = "map";
        menu.mapUIMan = mapUI;
        menu.settingsButton = ButtonTo(menu, "settingsButton", mapUI.OpenSettingsPage);

        var ratings = Child<RatingsPromptUI>(menu, "ratingsUI", false);
        menu.ratingsUI = ratings;
        ButtonTo(ratings, "rateButton", ratings.GoToRatingsPage);
        ButtonTo(ratings, "closeButton", ratings.ClosePrompt);

        var indicators = Child<OffScreenMapIndicators>(menu, "offScreenIndicators");
        menu.offScreenIndicators = indicators;
        indicators.totalIndiesAtOnce = 3;
        indicators.showSideAmount = 0f;
        indicators.mainMenuCanvas = Child<RectTransform>(indicators, "mainMenuCanvas");
        indicators.mainMenuCanvas.sizeDelta = new Vector2(1152f, 2048f);
        indicators.h2hIndicatorObj = Indicator(indicators, "h2hIndicatorObj", indicators.NavigateToH2HLocation);
        indicators.erIndicatorObj = Indicator(indicators, "erIndicatorObj", indicators.NavigateToERLocation);
        indicators.rrIndicatorObj = Indicator(indicators, "rrIndicatorObj", indicators.NavigateToRRLocation);
        indicators.se4IndicatorObj = Indicator(indicators, "se4IndicatorObj", indicators.NavigateToSE4Location);
        indicators.notRacedIndicatorObj = Indicator(indicators, "notRacedIndicatorObj", indicators.NavigateToCity);
        indicators.notRacedTrophies = new[]
        {
            Child(indicators.notRacedIndicatorObj, "rookieTrophy", false),
            Child(indicators.notRacedIndicatorObj, "proTrophy", false),
            Child(indicators.notRacedIndicatorObj, "eliteTrophy", false),
        };

        // The upsell popup is a screen of its own over the map (its cooldowns are read when the map opens).
        var upsells = Child<IAPUpsells>(mapUI, "upsellsScript");
        menu.upsellsScript = upsells;
        upsells.screenID = "upsell";
        upsells.currencyFromPos = new Vector2(540f, 960f);
        upsells.tokenUpsellObj = Child(upsells, "tokenUpsellObj", false);
        ButtonTo(upsells.tokenUpsellObj.transform, "buyButton", upsells.AttemptUpsellPurchase);
        ButtonTo(upsells.tokenUpsellObj.transform, "cancelButton", upsells.CancelUpsell);
        upsells.boxUpsellObj = Child(upsells, "boxUpsellObj", false);
        ButtonTo(upsells.boxUpsellObj.transform, "buyButton", upsells.BuyBoxUpsell);
        ButtonTo(upsells.boxUpsellObj.transform, "cancelButton", upsells.CancelUpsell);
        upsells.tileUpsellObj = Child(upsells, "tileUpsellObj", false);
        ButtonTo(upsells.tileUpsellObj.transform, "buyButton", upsells.BuyTileUpsell);
        ButtonTo(upsells.tileUpsellObj.transform, "cancelButton", upsells.CancelUpsell);
        upsells.purchasePendingObj = Child(upsells, "purchasePendingObj", false);
    }

    static RectTransform Indicator(Component parent, string name, UnityAction navigate)
    {
        Button indicator = ButtonTo(parent, name, navigate);
        indicator.gameObject.SetActive(false);
        return (RectTransform)indicator.transform;
    }

    // ------------------------------------ { store }--------------------------------------------

    /// <summary>The store page: its sections' lists, item prefabs, popups and layout (a section's height, an
    /// item's step), and the buttons of each item.</summary>
    static void StorePage()
    {
        var page = Child<StorePageV2>(mapUI, "storePageV2Panel");
        mapUI.storePageV2Panel = page;
        page.screenID = "store";
        page.mapUIMan = mapUI;
        ButtonTo(page, "backButton", mapUI.CloseStorePage);

        var store = Child<StoreUIV2>(page, "m_tileStoreRef");
        page.m_tileStoreRef = store;
        store.storePageRef = page;
        store.scrollDuration = 0.5f;
        store.firstStoreItemStartY = 100f;
        store.extraBottomStorePadding = 200f;
        store.bundleStoreYLength = 600f;
        store.dailyStoreYLength = 900f;
        store.boxesStoreYLength = 700f;
        store.packsStoreYLength = 600f;
        store.yPerPack = 250f;
        store.softCurrency_yPerItem = 200f;
        store.softCurrencyStoreY_StartLength = 150f;
        store.hardCurrency_yPerItem = 200f;
        store.hardCurrencyStoreY_StartLength = 150f;
        store.softTokenSprites = Sprites("soft_small", "soft_medium", "soft_large");
        store.hardTokenSprites = Sprites("hard_small", "hard_medium", "hard_large");

        store.bundleStorePlacementParent = Child<RectTransform>(store, "bundleStorePlacementParent");
        store.singleBundleUI = Child<SingleStoreBundleUI>(store.bundleStorePlacementParent, "singleBundleUI");
        store.singleBundleUI.doublePrizeXValues = new[] { -110f, 110f };
        store.singleBundleUI.triplePrizeXValues = new[] { -220f, 0f, 220f };
        Set(store.singleBundleUI, "_tilesPerRow", 5);
        Set(store.singleBundleUI, "_xSeperation", new Vector2(70f, 50f));
        Set(store.singleBundleUI, "_ySeperation", 60f);
        Set(store.singleBundleUI, "_scalePerTile", new Vector2(1f, 0.7f));
        var buyBundle = ButtonTo(store.singleBundleUI, "_purchaseBundle", store.singleBundleUI.AttemptPurchaseBundleDeal);
        Set(store.singleBundleUI, "_purchaseBundle", buyBundle);

        store.tileStorePlacementParent = Child<RectTransform>(store, "tileStorePlacementParent");
        store.dailyDealItemUIs = new SingleDailyDealItemUI[9];
        for (int i = 0; i < store.dailyDealItemUIs.Length; i++)
        {
            var deal = Child<SingleDailyDealItemUI>(store.tileStorePlacementParent, "dailyDeal_" + (i + 1));
            deal.storeUI = store;
            deal.thisButton = ButtonTo(deal, "thisButton", deal.DailyDealItemClicked);
            Set(deal, "tile", Child<Tile>(deal, "tile"));
            store.dailyDealItemUIs[i] = deal;
        }
        store.tileShopPopup = Child<SingleTilePopupStoreUI>(store, "tileShopPopup", false);
        store.tileShopPopup.storeUI = store;
        // The popup shows one to three of the deal's tiles or skin parts, as many as are left.
        var tilesContainer = Child(store.tileShopPopup, "tilesContainer");
        Set(store.tileShopPopup, "tilesContainer", tilesContainer);
        Set(store.tileShopPopup, "tiles", new[] { Child<Tile>(tilesContainer.transform, "tile_1"), Child<Tile>(tilesContainer.transform, "tile_2"), Child<Tile>(tilesContainer.transform, "tile_3") });
        store.tileShopPopup.skinItemObj = Child(store.tileShopPopup, "skinItemObj");
        store.tileShopPopup.skinPopupImages = new Image[3];
        for (int i = 0; i < 3; i++)
            store.tileShopPopup.skinPopupImages[i] = Child<Image>(Child(store.tileShopPopup.skinItemObj.transform, "skinPart_" + (i + 1)).transform, "image");
        // The buy button shows only while the deal has stock; a bought tile flies from the popup to its inventory button.
        store.tileShopPopup.tilesAvailableObj = Child(store.tileShopPopup, "tilesAvailableObj");
        store.tileShopPopup.purchaseButton = ButtonTo(store.tileShopPopup.tilesAvailableObj.transform, "purchaseButton", store.tileShopPopup.PurchaseTile);
        store.tileShopPopup.movingTile = MovingTile(store.tileShopPopup);
        ButtonTo(store.tileShopPopup, "closeButton", store.tileShopPopup.CloseTilePopup);

        store.boxesStorePlacementParent = Child<RectTransform>(store, "boxesStorePlacementParent");
        store.boxElement_Daily = StoreBox(store, "boxElement_Daily");
        store.boxElement_1 = StoreBox(store, "boxElement_1");
        store.boxElement_2 = StoreBox(store, "boxElement_2");
        store.boxElement_3 = StoreBox(store, "boxElement_3");
        store.boxesPopupOBJ = Child<StoreBoxPopUps>(store, "boxesPopupOBJ", false);
        store.boxesPopupOBJ.storeUiRef = store;
        ButtonTo(store.boxesPopupOBJ, "buyButton", store.boxesPopupOBJ.PurchaseBox);
        ButtonTo(store.boxesPopupOBJ, "closeButton", store.boxesPopupOBJ.ClosePopUp);

        store.packsStorePlacementParent = Child<RectTransform>(store, "packsStorePlacementParent");
        store.tilePackParentObj = store.packsStorePlacementParent.gameObject;
        store.packParentTransform = store.packsStorePlacementParent;
        store.packUIPrefab = Prefab<StorePackUIElement>("packUIPrefab", true);
        ButtonTo(store.packUIPrefab, "packButton", store.packUIPrefab.PackButtonClicked);
        store.tilePackPopup = Child<TileBundlePopupStoreUI>(store, "tilePackPopup", false);
        store.tilePackPopup.storeUI = store;
        // Room for the largest pack's tiles, each in its place, and a tile flying from each place to the inventory.
        const int packTiles = 6;
        var packTileList = new Tile[packTiles];
        store.tilePackPopup.storeTileParents = new GameObject[packTiles];
        store.tilePackPopup.movingTiles = new SingleStoreTileMoveStuff[packTiles];
        for (int i = 0; i < packTiles; i++)
        {
            store.tilePackPopup.storeTileParents[i] = Child(store.tilePackPopup, "tilePlace_" + (i + 1));
            packTileList[i] = Child<Tile>(store.tilePackPopup.storeTileParents[i].transform, "tile");
            store.tilePackPopup.movingTiles[i] = MovingTile(store.tilePackPopup, "movingTile_" + (i + 1));
        }
        Set(store.tilePackPopup, "tiles", packTileList);
        store.tilePackPopup.inbetweenTileAni = 0.1f;
        ButtonTo(store.tilePackPopup, "buyButton", store.tilePackPopup.PurchaseButtonClicked);
        ButtonTo(store.tilePackPopup, "closeButton", store.tilePackPopup.PopupClosed);

        store.softCurrencyStorePlacementParent = Child<RectTransform>(store, "softCurrencyStorePlacementParent");
        store.softCurrencyItemParent = store.softCurrencyStorePlacementParent;
        store.softCurrencyUIPrefab = Prefab<SingleTokenStoreUI>("softCurrencyUIPrefab", true);
        store.hardCurrencyStorePlacementParent = Child<RectTransform>(store, "hardCurrencyStorePlacementParent");
        store.hardCurrencyItemParent = store.hardCurrencyStorePlacementParent;
        store.hardCurrencyUIPrefab = Prefab<SingleTokenStoreUI>("hardCurrencyUIPrefab", true);

        Set(store, "_parentRects", new System.Collections.Generic.List<RectTransform>
        {
            store.tileStorePlacementParent, store.boxesStorePlacementParent, store.packsStorePlacementParent,
            store.softCurrencyStorePlacementParent, store.hardCurrencyStorePlacementParent,
        });
    }

    /// <summary>A tile that flies to the inventory strip: its own tile picture, moved by its own animation.</summary>
    static SingleStoreTileMoveStuff MovingTile(Component parent, string name = "movingTile")
    {
        var moving = Child<SingleStoreTileMoveStuff>(parent, name, false);
        Set(moving, "tile", Child<Tile>(moving, "tile"));
        moving.collectTileAnimation = moving.gameObject.AddComponent<SprintUIAnimationScript>();
        moving.collectTileAnimation.doMove = true;
        moving.collectTileAnimation.thisRectTransform = (RectTransform)moving.transform;
        moving.collectTileAnimation.animationTimer = 0.5f;
        return moving;
    }

    /// <summary>A store box: its box button shown while it can be had, the daily box's video button while a video
    /// can give it again, and its countdown while it cannot.</summary>
    static StoreBoxUIElement StoreBox(StoreUIV2 store, string name)
    {
        var box = Child<StoreBoxUIElement>(store.boxesStorePlacementParent, name);
        box.storeUI = store;
        box.availableObj = Child(box, "availableObj");
        ButtonTo(box.availableObj.transform, "boxButton", box.BoxButtonClicked);
        var adBox = Child(box, "_adAvaliableBox", false);
        Set(box, "_adAvaliableBox", adBox);
        ButtonTo(adBox.transform, "adButton", box.DailyRewardAdWatch);
        box.boxUnavailableObj = Child(box, "boxUnavailableObj", false);
        return box;
    }
}
