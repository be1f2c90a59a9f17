using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The store: its sections, purchases with the game's currencies and with the unpaid billing stand-in,
/// ads (interstitials, rewarded videos), special offers, upsells and the currency fly-ins.</summary>
public class StoreTests
{
    // ------------------------------------ { helpers }--------------------------------------------

    static StoreUIV2 OpenStore(MetaMapManager map)
    {
        Host.Execute("click storeButton");
        Assert.True(map.mapUIMan.storePageV2Panel.gameObject.activeSelf);
        return map.mapUIMan.storePageV2Panel.m_tileStoreRef;
    }

    static void Press(Component parent, string button)
    {
        HostDevice.Click(parent.transform.Find(button).gameObject);
        EngineLoop.RunFrame();
    }

    /// <summary>The map launched as a new process of the game: the billing connection of an earlier launch in
    /// this test process (a static of the purchase handler) is gone, so this launch's handler sets it up.</summary>
    static MetaMapManager LaunchNewProcess(Action presets = null)
    {
        typeof(PurchaseHandler).GetField("m_StoreController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        return MapTests.LaunchMap(presets);
    }

    static RewardManager Rewards { get { return SpeedwayGameManager.Instance.rewardsMan; } }

    static bool Logged(string analyticsEvent, string value = null)
    {
        return Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Any(e => e.Key == analyticsEvent && (value == null || e.Value.Any(p => p.Value == value)));
    }

    /// <summary>The device left on the map for a while (long frames, so that game time passes quickly), then the
    /// player back to the main menu from the store.</summary>
    static void IdleThenBackToTheMenu(float seconds)
    {
        float frame = EngineLoop.FrameTime, fixedFrame = Time.fixedDeltaTime;
        EngineLoop.FrameTime = Time.fixedDeltaTime = 10f;
        try { EngineLoop.RunFor(seconds); }
        finally { EngineLoop.FrameTime = frame; Time.fixedDeltaTime = fixedFrame; }
        Host.Execute("click storeButton");
        Host.Execute("click menuButton");
    }

    // ------------------------------------ { jobs }--------------------------------------------

    [Fact]
    public void AdsStartAndRemoteConfigTakesTheGamesDefaults()
    {
        MapTests.LaunchMap();

        Assert.True(Advertisement.isInitialized);
        Assert.Equal(3, RemoteConfig.InterstitialConfigData.TimeWithoutAd);
        Assert.Equal(3, RemoteConfig.InterstitialConfigData.Crashes);
        Assert.Equal(15, RemoteConfig.InterstitialConfigData.DayMaxAds);
        SpecialOffersRemoteData starter = RemoteConfig.SpecialOfferConfigData.GetSpecialOffersRemoteData("starter");
        Assert.Equal(1, starter.XpLevel);
        Assert.True(starter.FirstPurchase);
        Assert.Equal(DateTime.MinValue, starter.startDate);
    }

    [Fact]
    public void TheThirdCrashShowsAnInterstitialAndADailyCapStopsThem()
    {
        MapTests.LaunchMap();
        InterstitialHandler ads = SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler;

        Assert.False(ads.CanShowInterstitial(InterstitialType.CameraCrash));
        Assert.False(ads.CanShowInterstitial(InterstitialType.CameraCrash));
        Assert.True(ads.CanShowInterstitial(InterstitialType.CameraCrash));
        ads.ShowInterstitial("crash");

        Assert.True(Logged("Interstitial_Viewed", "crash"));
        Assert.Equal(1, StickPlayerPrefs.GetInt("AdsShownToday"));
        Assert.False(ads.CanShowInterstitial(InterstitialType.ReturnMap));

        MapTests.LaunchMap(() => StickPlayerPrefs.SetInt("AdsShownToday", 15));
        ads = SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler;
        for (int i = 0; i < 3; i++) Assert.False(ads.CanShowInterstitial(InterstitialType.CameraCrash));
    }

    [Fact]
    public void AdLimitsServedByRemoteConfigSetTheCrashesBeforeAnAdAndTheDailyCap()
    {
        string server = Play.NewDataDir(), config = System.IO.Path.Combine(server, "remote-config.json");
        System.IO.File.WriteAllText(config, "{\"interstitial_crashes\": 1, \"interstitial_max_day\": 2}");
        Environment.SetEnvironmentVariable("GAME_SERVER_DIR", server);
        try
        {
            MapTests.LaunchMap(() => StickPlayerPrefs.SetInt("AdsShownToday", 1));
            InterstitialHandler ads = SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler;

            Assert.True(ads.CanShowInterstitial(InterstitialType.CameraCrash));
            ads.ShowInterstitial("crash");
            Assert.Equal(2, StickPlayerPrefs.GetInt("AdsShownToday"));
            Assert.False(ads.CanShowInterstitial(InterstitialType.CameraCrash));
        }
        finally
        {
            // the server serves nothing again, and the next fetch takes the values back to the game's defaults
            System.IO.File.WriteAllText(config, "{}");
            Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
            Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
            Environment.SetEnvironmentVariable("GAME_SERVER_DIR", null);
        }
    }

    [Fact]
    public void TheDailyBoxIsFreeOnceThenAVideoGivesItOnceMore()
    {
        MetaMapManager map = MapTests.LaunchMap();
        StoreUIV2 store = OpenStore(map);
        Transform daily = store.boxElement_Daily.transform;
        Assert.True(daily.Find("availableObj").gameObject.activeSelf);

        Press(daily, "availableObj/boxButton");
        Assert.True(Rewards.hasCollectedLastDailyBox);
        Assert.True(map.mapUIMan.gachaPanel.gameObject.activeSelf);
        EngineLoop.RunFrame();
        Assert.False(daily.Find("availableObj").gameObject.activeSelf);
        Assert.True(daily.Find("_adAvaliableBox").gameObject.activeSelf);

        Press(daily, "_adAvaliableBox/adButton");
        Assert.True(StickPlayerPrefs.GetBool("HasWatchedFreeGachaAd"));
        Assert.True(Logged("Rewarded_Video_Viewed", "free_box"));
        Assert.True(daily.Find("boxUnavailableObj").gameObject.activeSelf);
        Assert.StartsWith("23:59:", store.boxElement_Daily.boxAvailableCountdownText.text);
        Assert.False(SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.CanWatchRewardedVideo("free_box"));
    }

    [Fact]
    public void APlacementSetToShowNoVideoGivesItsRewardOnTheClick()
    {
        MetaMapManager map = MapTests.LaunchMap();
        StoreUIV2 store = OpenStore(map);
        Transform daily = store.boxElement_Daily.transform;
        Press(daily, "availableObj/boxButton");
        EngineLoop.RunFrame();
        ResourceRVideoData freeBox = SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.GetRVidPlacementData("free_box").resourceRef;

        JsonUtility.FromJsonOverwrite("{\"m_useVideo\":false}", freeBox);
        try { Press(daily, "_adAvaliableBox/adButton"); }
        finally { JsonUtility.FromJsonOverwrite("{\"m_useVideo\":true}", freeBox); }

        Assert.True(StickPlayerPrefs.GetBool("HasWatchedFreeGachaAd"));
        Assert.True(daily.Find("boxUnavailableObj").gameObject.activeSelf);
    }

    [Fact]
    public void ATokenPackIsDeclinedUnpaidAndGivenWhenThePurchaseIsApproved()
    {
        MetaMapManager map = LaunchNewProcess();
        StoreUIV2 store = OpenStore(map);
        SingleTokenStoreUI pack = store.hardCurrencyItemParent.GetComponentsInChildren<SingleTokenStoreUI>().First();
        Assert.Equal("Handful of Tokens", pack.nameText.text);

        HostDevice.Click(pack.purchaseButton.gameObject);
        Assert.Equal(50, Rewards.hardCurrencyVal);
        Assert.False(StickPlayerPrefs.GetBool("StickSprintPurchaseMade"));
        Assert.True(Logged("IAP_Purchase", "PaymentDeclined"));

        UnityPurchasing.ApproveNextPurchaseForTest = true;
        HostDevice.Click(pack.purchaseButton.gameObject);
        EngineLoop.RunFor(2f);

        Assert.Equal(130, Rewards.hardCurrencyVal);
        Assert.Equal("130", map.metaRewardsUI.hardCurrencyText.text);
        Assert.Equal(80, StickPlayerPrefs.GetInt("TotalTokensPurchased"));
        Assert.True(StickPlayerPrefs.GetBool("StickSprintPurchaseMade"));
        Assert.True(Logged("IAP_Validation", "Valid"));
        Assert.True(Logged("IAP_Purchase", "Completed"));
    }

    [Fact]
    public void TheSpecialOfferShowsItsItemsAndItsPurchaseGivesThemAndEndsIt()
    {
        MetaMapManager map = LaunchNewProcess(() => StickPlayerPrefs.SetInt("PlayerExperience", 60));
        StoreUIV2 store = OpenStore(map);
        SingleStoreBundleUI bundle = store.singleBundleUI;
        EngineLoop.RunFor(1f);

        Assert.True(bundle.gameObject.activeSelf);
        Assert.Equal("Starter Bundle", bundle.bundleName.text);
        Assert.Equal("Titanium Box", bundle.boxNameText.text);
        Assert.True(bundle.tileItemObj.activeSelf);
        Assert.Equal("200", bundle.hardCurrencyValue.text);
        Assert.Equal("starter", StickPlayerPrefs.GetString("CurrentSpecialOffer"));
        Assert.Equal("1d 23h 59m", bundle.transform.Find("_bundleTimerText").GetComponent<TMPro.TextMeshProUGUI>().text);

        Press(bundle, "_purchaseBundle");
        Assert.Equal(50, Rewards.hardCurrencyVal);

        UnityPurchasing.ApproveNextPurchaseForTest = true;
        Press(bundle, "_purchaseBundle");
        EngineLoop.RunFor(4f);

        Assert.True(Rewards.hardCurrencyVal >= 250);
        Assert.True(StickPlayerPrefs.GetBool("StickSprintPurchasedBundle_bundle_starter"));
        Assert.True(StickPlayerPrefs.GetBool("HasShwonstarter"));
        Assert.True(StickPlayerPrefs.GetBool("HasEndedOffer"));
        Assert.True(map.mapUIMan.gachaPanel.gameObject.activeSelf);
    }

    [Fact]
    public void NoSpecialOfferBeforeItsLevel()
    {
        MetaMapManager map = MapTests.LaunchMap();
        StoreUIV2 store = OpenStore(map);

        Assert.False(store.singleBundleUI.gameObject.activeSelf);
        Assert.Equal(string.Empty, StickPlayerPrefs.GetString("CurrentSpecialOffer"));
    }

    [Fact]
    public void ADailyDealOfASkinPartSpendsItsPriceAndTakesOneFromTheStockUntilItIsSoldOut()
    {
        MetaMapManager map = MapTests.LaunchMap();
        StoreUIV2 store = OpenStore(map);
        SingleDailyDealItemUI deal = store.dailyDealItemUIs[2];
        Assert.Equal("skin", Rewards.activeDailyDeals[2].DealType);
        Assert.Equal("<sprite=1>15", deal.itemCostText.text);
        Assert.Equal("<sprite=0>50", store.dailyDealItemUIs[0].itemCostText.text);
        Assert.True(store.dailyDealItemUIs[3].dealLevelLockedObj.activeSelf);

        HostDevice.Click(deal.thisButton.gameObject);
        Assert.True(store.tileShopPopup.gameObject.activeSelf);
        Assert.True(store.tileShopPopup.skinItemObj.activeSelf);
        Assert.Equal("1", store.tileShopPopup.tileAvailableText.text);

        HostDevice.Click(store.tileShopPopup.purchaseButton.gameObject);

        Assert.Equal(35, Rewards.hardCurrencyVal);
        Assert.Equal(0, StickPlayerPrefs.GetInt("AvailableStore3"));
        Assert.Equal(1, Rewards.skinDisplayData.Find(s => s.itemRef.skinID == "2").currentNumber);
        Assert.True(store.tileShopPopup.tilesUnavailableObj.activeSelf);
        HostDevice.Click(store.tileShopPopup.purchaseButton.gameObject);
        Assert.Equal(35, Rewards.hardCurrencyVal);
        Assert.Equal(0, StickPlayerPrefs.GetInt("AvailableStore3"));

        Host.Execute("key Escape");
        Assert.False(store.tileShopPopup.gameObject.activeSelf);
        Assert.True(store.dailyDealItemUIs[2].unavailableObj.activeSelf);
    }

    [Fact]
    public void ATileDealShowsItsStockAndTheBoughtTileFliesIntoTheInventoryStrip()
    {
        MetaMapManager map = MapTests.LaunchMap();
        StoreUIV2 store = OpenStore(map);
        GrabTilePieceItem item = SpeedwayGameManager.Instance.roadTileMan.GetGrabTilePieceForID(Rewards.activeDailyDeals[0].ItemID);
        Func<string> inStrip = () => map.mapUIMan.editUIPanel.GetButtonOfTypes(item.thisSurfType, item.thisRoadType).transform.Find("numText").GetComponent<TMPro.TextMeshProUGUI>().text;

        HostDevice.Click(store.dailyDealItemUIs[0].thisButton.gameObject);
        Assert.Equal(3, store.tileShopPopup.transform.Find("tilesContainer").GetComponentsInChildren<Tile>(true).Count(t => t.gameObject.activeSelf));
        HostDevice.Click(store.tileShopPopup.purchaseButton.gameObject);
        Assert.True(store.tileShopPopup.movingTile.gameObject.activeInHierarchy);
        Assert.Equal("0", inStrip());
        EngineLoop.RunFor(1f);

        Assert.False(store.tileShopPopup.movingTile.gameObject.activeSelf);
        Assert.Equal("1", inStrip());
    }

    [Fact]
    public void AStoreBoxIsBoughtWithTokensAndOpened()
    {
        MetaMapManager map = MapTests.LaunchMap();
        StoreUIV2 store = OpenStore(map);

        Press(store.boxElement_2, "availableObj/boxButton");
        Assert.True(store.boxesPopupOBJ.gameObject.activeSelf);
        Assert.Equal("Titanium Box", store.boxesPopupOBJ.boxNameText.text);
        Press(store.boxesPopupOBJ, "buyButton");
        Assert.True(map.metaRewardsUI.gotoStorePanel.activeSelf);
        Assert.Equal(50, Rewards.hardCurrencyVal);
        Press(store.boxesPopupOBJ, "closeButton");

        Press(store.boxElement_1, "availableObj/boxButton");
        Press(store.boxesPopupOBJ, "buyButton");
        Assert.InRange(Rewards.hardCurrencyVal, 30, 35);
        Assert.False(store.boxesPopupOBJ.gameObject.activeSelf);
        Assert.True(map.mapUIMan.gachaPanel.gameObject.activeSelf);
    }

    [Fact]
    public void ATilePackSpendsItsPriceAndGivesItsTiles()
    {
        MetaMapManager map = MapTests.LaunchMap();
        StoreUIV2 store = OpenStore(map);
        StorePackUIElement pack = store.packsStorePlacementParent.GetComponentsInChildren<StorePackUIElement>().Single();
        Assert.Equal("Dirt Pack", pack.bundleNameText.text);
        int tiles = SpeedwayGameManager.Instance.roadTileMan.allTileItems.Sum(t => t.totalTiles);

        Press(pack, "packButton");
        Assert.True(store.tilePackPopup.gameObject.activeSelf);
        Press(store.tilePackPopup, "buyButton");

        Assert.Equal(200, Rewards.softCurrencyVal);
        Assert.Equal(tiles + 6, SpeedwayGameManager.Instance.roadTileMan.allTileItems.Sum(t => t.totalTiles));
    }

    [Fact]
    public void ATilePacksTilesEachFlyOffShowingTheirOwnTileAndLeaveTheDailyDealsAsTheyWere()
    {
        MetaMapManager map = MapTests.LaunchMap();
        StoreUIV2 store = OpenStore(map);
        string deal = store.dailyDealItemUIs[0].GetComponentInChildren<Tile>().tileID;
        Press(store.packsStorePlacementParent.GetComponentsInChildren<StorePackUIElement>().Single(), "packButton");
        string firstTile = store.tilePackPopup.storeTileParents[0].GetComponentInChildren<Tile>().tileID;

        Press(store.tilePackPopup, "buyButton");
        EngineLoop.RunFor(0.2f);

        SingleStoreTileMoveStuff flying = store.tilePackPopup.movingTiles[0];
        Assert.True(flying.gameObject.activeInHierarchy);
        Assert.Equal(firstTile, flying.GetComponentInChildren<Tile>().tileID);
        Assert.NotEqual(Vector2.zero, ((RectTransform)flying.transform).anchoredPosition);
        Assert.Equal(deal, store.dailyDealItemUIs[0].GetComponentInChildren<Tile>().tileID);
    }

    [Fact]
    public void TheCurrencyListsShowEveryStoreItemAndCashIsBoughtWithTokensAndFliesIn()
    {
        MetaMapManager map = MapTests.LaunchMap(() => StickPlayerPrefs.SetInt("HardCurrencyVal", 100));
        StoreUIV2 store = OpenStore(map);
        SingleTokenStoreUI[] cash = store.softCurrencyItemParent.GetComponentsInChildren<SingleTokenStoreUI>();
        Assert.Equal(new[] { "Pile of Cash", "Stack of Cash" }, cash.Select(c => c.nameText.text));
        Assert.Equal(3, store.hardCurrencyItemParent.GetComponentsInChildren<SingleTokenStoreUI>().Length);
        Assert.Equal(-200f, cash[1].GetComponent<RectTransform>().anchoredPosition.y);
        Assert.True(store.scrollPanelContentRT.sizeDelta.y > 2000f);

        Host.Execute("click MenuRoot/MapUI/storePageV2Panel/m_tileStoreRef/softCurrencyStorePlacementParent/softCurrencyUIPrefab(Clone)[1]/purchaseButton");

        Assert.Equal(10, Rewards.hardCurrencyVal);
        Assert.Equal(5500, Rewards.softCurrencyVal);
        EngineLoop.RunFor(0.75f);
        int shown = int.Parse(map.metaRewardsUI.softCurrencyText.text);
        Assert.InRange(shown, 501, 5499);
        EngineLoop.RunFor(2f);
        Assert.Equal("5500", map.metaRewardsUI.softCurrencyText.text);
    }

    [Fact]
    public void AFlyInOfFewerTokensThanItsLeastSpawnsCountsThemAllIn()
    {
        MetaMapManager map = MapTests.LaunchMap();
        map.metaRewardsUI.softCurrencySpawner.minTokenVal = 5;
        Rewards.AddReward(RewardType.Soft_Currency, 3);

        map.metaRewardsUI.ShowRewardsUIForCurrency(RewardType.Soft_Currency, 3, Vector2.zero);
        EngineLoop.RunFor(3f);

        Assert.Equal(Rewards.softCurrencyVal.ToString(), map.metaRewardsUI.softCurrencyText.text);
    }

    [Fact]
    public void TheBackKeyClosesThePopupThenTheStore()
    {
        MetaMapManager map = MapTests.LaunchMap();
        StoreUIV2 store = OpenStore(map);
        Press(store.boxElement_1, "availableObj/boxButton");

        Host.Execute("key Escape");
        Assert.False(store.boxesPopupOBJ.gameObject.activeSelf);
        Assert.True(map.mapUIMan.storePageV2Panel.gameObject.activeSelf);

        Host.Execute("key Escape");
        Assert.False(map.mapUIMan.storePageV2Panel.gameObject.activeSelf);
        Assert.True(map.mapUIMan.mainMenuPanel.gameObject.activeSelf);
    }

    [Fact]
    public void AfterItsCooldownAPlayerShortOfTokensIsOfferedATokenUpsell()
    {
        MetaMapManager map = LaunchNewProcess(() =>
        {
            StickPlayerPrefs.SetInt("HardCurrencyVal", 10);
            StickPlayerPrefs.SetInt("StickSprintGachaTokenProgressIndex", 1);
        });
        IAPUpsells upsells = map.mapUIMan.mainMenuPanel.upsellsScript;
        Assert.False(upsells.tokenUpsellObj.activeSelf);

        IdleThenBackToTheMenu(600f);
        Assert.True(upsells.tokenUpsellObj.activeSelf);
        Assert.Equal("100", upsells.tokenText.text);

        Press(upsells.tokenUpsellObj.transform, "buyButton");
        Assert.Equal(10, Rewards.hardCurrencyVal);
        UnityPurchasing.ApproveNextPurchaseForTest = true;
        Press(upsells.tokenUpsellObj.transform, "buyButton");

        Assert.Equal(110, Rewards.hardCurrencyVal);
        Assert.False(upsells.tokenUpsellObj.activeSelf);
        Assert.True(StickPlayerPrefs.GetBool("Upsell_upsell_tokens_Used"));
        Assert.True(Logged("Upsells", "upsell_tokens"));
    }

    [Fact]
    public void APlayerWithTokensIsOfferedTheDearestBoxTheyCanAfford()
    {
        MetaMapManager map = MapTests.LaunchMap();
        IAPUpsells upsells = map.mapUIMan.mainMenuPanel.upsellsScript;

        IdleThenBackToTheMenu(600f);
        Assert.True(upsells.boxUpsellObj.activeSelf);
        Assert.Equal("Carbon Box", upsells.boxNameText.text);

        Press(upsells.boxUpsellObj.transform, "buyButton");
        Assert.InRange(Rewards.hardCurrencyVal, 30, 35);
        Assert.False(upsells.boxUpsellObj.activeSelf);
        Assert.True(StickPlayerPrefs.GetBool("Upsell_box_store_01_Used"));
        Assert.True(map.mapUIMan.gachaPanel.gameObject.activeSelf);

        IdleThenBackToTheMenu(1800f);
        Assert.False(upsells.boxUpsellObj.activeSelf);
    }
}
