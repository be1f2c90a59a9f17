/*
 * Switches the meta-map screen between the main menu, edit mode, city info, store, settings,
 * garage, achievements, gacha and trader panels. Most Open methods first call
 * DeactivateCurrentActivePanels to hide whatever is in activePanels, then enable the target screen
 * and set the shared constant panel, nuts panel, edit and menu buttons and camera mover to match.
 * When a switch clears activePanels it can copy the old set into lastActivePanels, so Close
 * methods can bring panels back through ReactivateActivePanels or ReactivateLastPanels. The Open
 * methods use metaMapMan, which is only filled in Start.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class MetaMapUIManager : MonoBehaviour
{
    /// <summary>
    /// One-shot flag: when true, AdController skips the next interstitial and resets it to false.
    /// It can only be set from outside, not read.
    /// </summary>
    bool _isCityFirstUnlock;
    public bool IsCityFirstUnlock { set => _isCityFirstUnlock = value; }

    /// <summary>
    /// Panels currently treated as open. The main menu, store and settings screens are never added
    /// here, so they must be closed explicitly.
    /// </summary>
    [SerializeField] List<SprintUIScreen> activePanels = new List<SprintUIScreen>();
    public List<SprintUIScreen> ActivePanels => activePanels;

    /// <summary>
    /// Snapshot of activePanels taken when a switch clears them with keepLastActive.
    /// ReactivateLastPanels swaps it with activePanels.
    /// </summary>
    List<SprintUIScreen> lastActivePanels = new List<SprintUIScreen>();

    [Header("Menu Panels")]
    public SprintUIScreen constantPanel;
    public MainMenuPanelUI mainMenuPanel;
    public RectTransform MainCanvasRect;
    public SprintUIScreen settingsPanel;
    public GameObject devParentOBJ;
    public GarageMenuPanelUI garagePanel;
    public AchievementPanelUI achievementPanel;
    public TileTraderUI traderUI;


    [Header("Tile Edit references")]
    public InventoryUI editUIPanel;
    public StorePageV2 storePageV2Panel;
    public CityInfoUI cityUIPanel;
    public SprintUIScreen gachaPanel;

    public GameObject menuButton;
    public GameObject editButton;
    public bool isFromMainMenu;


    [Header("Helper")]
    public HelperPanelUI helperPanel;

    /// <summary>
    /// Hides the panels at startup so nothing shows until an Open method runs. The garage panel is
    /// initialised instead of hidden.
    /// </summary>
    private void Awake()
    {
        constantPanel.gameObject.SetActive(false);
        mainMenuPanel.gameObject.SetActive(false);
        settingsPanel.gameObject.SetActive(false);
        editUIPanel.gameObject.SetActive(false);
        storePageV2Panel.gameObject.SetActive(false);
        cityUIPanel.gameObject.SetActive(false);
        gachaPanel.gameObject.SetActive(false);
        garagePanel.Initialise();
        achievementPanel.gameObject.SetActive(false);
        traderUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Start runs after every Awake, so the singleton is cached here, and the Open methods rely on
    /// it being set.
    /// </summary>
    private void Start()
    {
        metaMapMan = MetaMapManager.Instance;
    }

    [Header("External References")]
    public int beforeLevel;

    private MetaMapManager metaMapMan;

    /// <summary>
    /// Coroutine, so it must be started with StartCoroutine. It waits 0.7 seconds, then opens the
    /// main menu with popups and without resetting the camera.
    /// </summary>
    public IEnumerator OpenDelay()
    {
        yield return new WaitForSeconds(0.7f);
        OpenMainMenu(false, true);
    }

    /// <summary>
    /// Picks the interstitial placement from what was open before the switch, so it must run before
    /// DeactivateCurrentActivePanels clears activePanels. The edit panel beats fromRace, which
    /// beats the city panel. For example, returning from a race while the edit panel is still
    /// tracked reports the build-exit placement.
    /// </summary>
    void AdController(bool fromRace)
    {
        if (!SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler.CanShowInterstitial(InterstitialType.ReturnMap) || _isCityFirstUnlock)
        {
            _isCityFirstUnlock = false;
            return;
        }

        if (activePanels.Contains(editUIPanel))
            SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler.ShowInterstitial("time_return_map_exit_build");
        else if (fromRace)
            SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler.ShowInterstitial("time_return_map_post_race");
        else if (activePanels.Contains(cityUIPanel))
            SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler.ShowInterstitial("time_return_map_exit_city");
        else
            SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler.ShowInterstitial("time_return_map_home_but");
    }
    /// <summary>
    /// canShowPopups chooses OpenMainMenuStandard over a plain EnableUIScreen. The main menu is not
    /// added to activePanels, so later switches have to disable it themselves, as OpenEditUI and
    /// OpenCityUI do.
    /// </summary>
    public void OpenMainMenu(bool resetCamera, bool canShowPopups, bool fromRace = false)
    {
        metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(true);
        AdController(fromRace);
        // Clearing with keepLastActive moves the previous panels into lastActivePanels before the
        // menu appears.
        DeactivateCurrentActivePanels(true, true);

        if (canShowPopups)
            mainMenuPanel.OpenMainMenuStandard();
        else
            mainMenuPanel.EnableUIScreen();
        
        constantPanel.EnableUIScreen();
        helperPanel.CheckHelperForActivatedScreen(mainMenuPanel.screenID);
        editButton.SetActive(true);
        menuButton.SetActive(false);
        metaMapMan.metaRewardsUI.m_nutsPanel.SetActive(true);

        if (resetCamera)
            metaMapMan.metaCam.EnterMapView();

        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
            SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckMapEntered();

        metaMapMan.mapUIMan.mainMenuPanel.offScreenIndicators.DoShowIndies();
    }

    /// <summary>
    /// Parameterless overload. Settings and store are closed by hand because they are not tracked
    /// in activePanels. Unlike the other overload, this one only re-enables the camera mover
    /// outside onboarding, and it never resets the camera.
    /// </summary>
    public void OpenMainMenu()
    {
        AdController(false);

        if (settingsPanel.isActiveAndEnabled)
        {
            settingsPanel.DisableUIScreen();
        }

        if (storePageV2Panel.isActiveAndEnabled)
            storePageV2Panel.DisableUIScreen();

        editButton.SetActive(true);
        menuButton.SetActive(false);

        DeactivateCurrentActivePanels(true, true);
        mainMenuPanel.OpenMainMenuStandard();
        constantPanel.EnableUIScreen();

        metaMapMan.metaRewardsUI.m_nutsPanel.SetActive(true);

        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
            SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckMapEntered();
        else
            metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(true);

        metaMapMan.mapUIMan.mainMenuPanel.offScreenIndicators.DoShowIndies();
    }


    /// <summary>
    /// Hides the main menu's box slots and off-screen indicators when another panel covers the
    /// menu. The menu-return paths call DoShowIndies to bring the indicators back.
    /// </summary>
    public void CloseMainMenuElements()
    {
        metaMapMan.mapUIMan.mainMenuPanel.boxSlotUI.CloseBoxSlots();
        metaMapMan.mapUIMan.mainMenuPanel.offScreenIndicators.gameObject.SetActive(false);
    }

    #region EDIT

    //used to get user into edit state
    //1. grab tile edit UI panel and call enable ui screen
    //2. add it to activePanels
    //3. disable the main menu panel
    //4. swap bgm
    public void OpenEditUI()
    {
        // Deactivating first keeps the previous panel set in lastActivePanels.
        DeactivateCurrentActivePanels(true, true);

        editUIPanel.EnableUIScreen();
        helperPanel.CheckHelperForActivatedScreen(editUIPanel.screenID);
        activePanels.Add(editUIPanel);
        mainMenuPanel.DisableUIScreen();

        metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(true);
        metaMapMan.metaCam.EnterEditView();

        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
            SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckEditModeEntered();

        SoundManager.Instance.PlayBgMusic(BGMusic.EditmapLoop);

        // While editing, base clicks are off and the player tile grabber is on.
        metaMapMan.baseClickHandler.DeactivateBaseClickHandler();

        metaMapMan.playerClicker.ActivatePlayerTileGrabber();

        metaMapMan.metaTileBuilder.ShowTileMap();

        metaMapMan.grabTileMan.EnterEditMode();

        // Edit mode runs without the constant panel. CloseStorePage hides it again if it returns
        // to edit mode.
        constantPanel.DisableUIScreen();

        // Snapshot of the level at the moment edit mode begins.
        beforeLevel = SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel;
    }
    #endregion

    #region CITY_UI_BEGIN
    /// <summary>
    /// Function to open city UI by disabling current active panels and enabling CityInfo panel
    /// </summary>
    public void OpenCityUI(bool isBase)
    {
        DeactivateCurrentActivePanels(true, true);

        if(mainMenuPanel.isActiveAndEnabled)
            mainMenuPanel.DisableUIScreen();
        
        cityUIPanel.EnableUIScreen();
        activePanels.Add(cityUIPanel);

        // The base city keeps the nuts panel. Any other city hides the constant panel if it is
        // showing.
        if (isBase)
            metaMapMan.metaRewardsUI.m_nutsPanel.SetActive(true);
        else if (constantPanel.isActiveAndEnabled)
            constantPanel.DisableUIScreen();
    }
    /// <summary>
    /// Function to open mainmenu panel to signal closure of city info UI
    /// </summary>
    public void CloseCityUI()
    {
        OpenMainMenu(false, true);
        metaMapMan.metaRewardsUI.m_nutsPanel.SetActive(true);
    }
    #endregion CITY_UI_END

    #region STORE/SETTINGS
    public void OpenStorePage()
    {
        // isFromMainMenu is true when any menu-type screen is visible, and in that case the box
        // popup is hidden before the store opens.
        if (settingsPanel.isActiveAndEnabled ||
           achievementPanel.isActiveAndEnabled ||
           garagePanel.isActiveAndEnabled ||
           mainMenuPanel.isActiveAndEnabled)
        {
            isFromMainMenu = true;
            mainMenuPanel.boxSlotUI.boxPopup.gameObject.SetActive(false);
        }
        else isFromMainMenu = false;

        // If the store is not tracked, it is opened. Otherwise only its tile store popup is
        // closed.
        if (!activePanels.Exists(x => x == storePageV2Panel))
        {
            // Resets to the top only when the store object is inactive, so an already visible
            // store is not moved.
            if (!storePageV2Panel.gameObject.activeSelf)
            {
                storePageV2Panel.GoToStoreTop();
            }

            // clearActive is false, so the panels are only hidden, and both lists stay intact for
            // CloseStorePage to re-enable through ReactivateActivePanels.
            DeactivateCurrentActivePanels(false,false);
            storePageV2Panel.EnableUIScreen();
            helperPanel.CheckHelperForActivatedScreen(storePageV2Panel.screenID);
            metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(false);
            Debug.Log(storePageV2Panel.gameObject.activeSelf);

            if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
                SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckStoreEntered();
        }
        else
        {
            storePageV2Panel.m_tileStoreRef.ClosePopup();
        }

        if (settingsPanel.isActiveAndEnabled)
            settingsPanel.DisableUIScreen();

        metaMapMan.metaRewardsUI.m_nutsPanel.SetActive(false);
        constantPanel.EnableUIScreen();

        editButton.SetActive(false);
        menuButton.SetActive(true);

        CloseMainMenuElements();
    }

    /// <summary>
    /// Re-enables the panels OpenStorePage hid, then reshapes the result depending on which panels
    /// those were.
    /// </summary>
    public void CloseStorePage()
    {
        storePageV2Panel.DisableUIScreen();
        ReactivateActivePanels();
        metaMapMan.mapUIMan.mainMenuPanel.offScreenIndicators.DoShowIndies();

        // If the restored set holds settings, achievements or garage, it is torn down again with
        // clearing, which leaves those panels hidden and moves them into lastActivePanels.
        if (activePanels.Contains(settingsPanel) || activePanels.Contains(achievementPanel) || activePanels.Contains(garagePanel))
            DeactivateCurrentActivePanels(true, true);

        if (activePanels.Contains(editUIPanel))
            constantPanel.DisableUIScreen();

        metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(true);
    }

    public void OpenSettingsPage()
    {
        // clearActive is false, so keepLastActive has no effect here. Panels are hidden but stay
        // in activePanels for CloseSettingsPage to re-enable.
        DeactivateCurrentActivePanels(false, true);

        if (storePageV2Panel.isActiveAndEnabled)
            storePageV2Panel.DisableUIScreen();

        if (achievementPanel.isActiveAndEnabled)
            achievementPanel.DisableUIScreen();

        settingsPanel.EnableUIScreen();

        // Reads the constant panel's first screen animation, so allScreenAnimations needs at least
        // one entry. The panel stays only while its enable animation is running and pinging back.
        // For example, nowAnimate true with NowDoPingBack false disables it, and both true keep
        // it.
        if (!constantPanel.allScreenAnimations[0].enableAnimation.nowAnimate)
            constantPanel.DisableUIScreen();
        else if (!constantPanel.allScreenAnimations[0].enableAnimation.NowDoPingBack && constantPanel.allScreenAnimations[0].enableAnimation.nowAnimate)
            constantPanel.DisableUIScreen();


        helperPanel.CheckHelperForActivatedScreen(settingsPanel.screenID);
        metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(false);

        editButton.SetActive(false);
        menuButton.SetActive(true);
        CloseMainMenuElements();

        metaMapMan.metaRewardsUI.m_nutsPanel.SetActive(false);
        mainMenuPanel.OpenSettings();
    }

    public void CloseSettingsPage()
    {
        settingsPanel.DisableUIScreen();
        ReactivateActivePanels();
        metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(true);
    }
    #endregion
    #region GACHA_BEGIN
    /// <summary>
    /// Toggles the constant panel's GameObject directly, bypassing EnableUIScreen and
    /// DisableUIScreen, and leaves activePanels untouched.
    /// </summary>
    public void OpenGacha()
    {
        constantPanel.gameObject.SetActive(false);
    }

    public void CloseGacha()
    {
        constantPanel.gameObject.SetActive(true);
        achievementPanel.UpdateAchievementUI();
        // The helper only checks the first tracked panel, and only when the list is not empty.
        if (activePanels.Count > 0)
        {
            helperPanel.CheckHelperForActivatedScreen(activePanels[0].screenID);
        }
        // The store is re-enabled if its object is still active in the hierarchy after the gacha
        // closes.
        if (storePageV2Panel.gameObject.activeInHierarchy)
        {
            storePageV2Panel.EnableUIScreen();
        }
    }
    #endregion GACHA_END

    #region GARAGE/ACHIEVEMENTS
    public void OpenGaragePanel()
    {
        // Returning early when the garage is already visible stops a repeated tap from overwriting
        // lastActivePanels with just the garage.
        if (garagePanel.isActiveAndEnabled)
            return;
       
       DeactivateCurrentActivePanels(true,true);

        if (storePageV2Panel.isActiveAndEnabled)
            storePageV2Panel.DisableUIScreen();

        if (settingsPanel.isActiveAndEnabled)
            settingsPanel.DisableUIScreen();

        constantPanel.EnableUIScreen();
        garagePanel.EnableUIScreen();
        helperPanel.CheckHelperForActivatedScreen(garagePanel.screenID);
        activePanels.Add(garagePanel);

        metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(false);

        editButton.SetActive(false);
        menuButton.SetActive(true);

        metaMapMan.metaRewardsUI.m_nutsPanel.SetActive(false);

        CloseMainMenuElements();
    }

    public void CloseGaragePanel()
    {
        // OpenMainMenu clears the tracked garage and shows the menu with popups. The camera is not
        // reset.
        OpenMainMenu(false, true);
        metaMapMan.mapUIMan.mainMenuPanel.offScreenIndicators.DoShowIndies();
    }

    /// <summary>
    /// Same switch as the garage, but with no already-open guard and with its own onboarding check.
    /// </summary>
    public void OpenAchievementsPanel()
    {
        DeactivateCurrentActivePanels(true, true);

        if (storePageV2Panel.isActiveAndEnabled)
            storePageV2Panel.DisableUIScreen();

        if (settingsPanel.isActiveAndEnabled)
            settingsPanel.DisableUIScreen();

        constantPanel.EnableUIScreen();
        achievementPanel.EnableUIScreen();
        activePanels.Add(achievementPanel);
       
        metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(false);

        editButton.SetActive(false);
        menuButton.SetActive(true);

        CloseMainMenuElements();

        metaMapMan.metaRewardsUI.m_nutsPanel.SetActive(false);

        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
            SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckProfileEntered();
    }

    public void CloseAchievementsPanel()
    {
        OpenMainMenu(false, true);
        metaMapMan.mapUIMan.mainMenuPanel.offScreenIndicators.DoShowIndies();
    }
    #endregion
    #region TRADER
    public void OpenTraderPanel()
    {
        // Clearing with keepLastActive stores the panels the trader covers, such as the edit panel
        // when opened through OpenMenuByID, so CloseTraderPanel can restore them.
        DeactivateCurrentActivePanels(true, true);
        traderUI.EnableUIScreen();
        activePanels.Add(traderUI);
        constantPanel.EnableUIScreen();
        metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(false);
        metaMapMan.metaRewardsUI.m_nutsPanel.SetActive(false);
    }
    public void CloseTraderPanel()
    {
        // Restores whatever the trader replaced. The constant panel is hidden afterwards, which
        // matches the edit mode the "trader" route returns to.
        ReactivateLastPanels();
        constantPanel.DisableUIScreen();
        metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(true);
    }
    #endregion

    //used to switch to next panel overall game state
    #region PANEL_UTILITY_FUNCTIONS
    void DeactivateCurrentActivePanels(bool clearActive, bool keepLastActive)
    {
        // Hides every tracked panel. If clearActive is false, both lists are left as they are. If
        // clearActive is true and keepLastActive is true, the current set moves into
        // lastActivePanels. If clearActive is true and keepLastActive is false, both lists end up
        // empty.
        for (int i = 0; i < activePanels.Count; ++i)
        {
            activePanels[i].DisableUIScreen();
        }

        if (clearActive)
        {
            lastActivePanels.Clear();
            if (keepLastActive)
                lastActivePanels = new List<SprintUIScreen>(activePanels);
            activePanels.Clear();
        }
    }

    /// <summary>
    /// Does the same as the clearing branch above, but without hiding any panel first.
    /// </summary>
    void UpdateLastActive()
    {
        lastActivePanels.Clear();
        lastActivePanels = new List<SprintUIScreen>(activePanels);
        activePanels.Clear();
    }

    /// <summary>
    /// Re-enables tracked panels in list order, running the helper check for each one.
    /// </summary>
    void ReactivateActivePanels()
    {
        for (int i = 0; i < activePanels.Count; ++i)
        {
            activePanels[i].EnableUIScreen();
            helperPanel.CheckHelperForActivatedScreen(activePanels[i].screenID);
        }
    }

    void ReactivateLastPanels()
    {
        bool isSwappingToStore = false;
        bool storeChecked = false;

        //CLOSE CURRENT ACTIVE PANELS
        for (int i = 0; i < activePanels.Count; ++i)
        {
            activePanels[i].DisableUIScreen();
        }

        //OPEN THE LAST ACTIVE PANELS
        for (int i = 0; i < lastActivePanels.Count; ++i)
        {
            // Once the store entry is reached, OpenStorePage handles it, and later non-store
            // entries are not enabled. Entries before the store are enabled. For example, with
            // [edit, store, garage], edit is enabled, the store is opened and the garage is
            // skipped, though its helper check still runs.
            if (lastActivePanels[i] == storePageV2Panel)
            {
                storeChecked = true;
                OpenStorePage();
            }
            else if(!storeChecked)
            {
                lastActivePanels[i].EnableUIScreen();
            }

            // The helper is skipped for the constant panel's screen ID.
            if(lastActivePanels[i].screenID != "constant")
                helperPanel.CheckHelperForActivatedScreen(lastActivePanels[i].screenID);
        }

        //SWAP LAST ACTIVE AND ACTIVE PANELS
        if (!isSwappingToStore)
        {
            // isSwappingToStore stays false in this method, so the lists swap. The panels just
            // closed become lastActivePanels, and the restored ones become active.
            List<SprintUIScreen> swapListData = new List<SprintUIScreen>(activePanels);
            activePanels = new List<SprintUIScreen>(lastActivePanels);
            lastActivePanels = swapListData;
        }
    }
    #endregion PANEL_UTILITY_FUNCTIONS

    public void OpenCredits()
    {

    }

    public void OpenDisclaimer()
    {
        if (SpeedwayGameManager.Instance.apisdkMan.InterstitalHandler.IsInterstitialAvailable())
        {
        }
    }

    public void OpenMenuByID(string screenID)
    {
        // Maps a screen ID to an open action. An unknown ID does nothing.
        switch (screenID)
        {
            case "purchase":
                OpenStorePage();
                break;
            case "base":
                metaMapMan.baseClickHandler.ActivateBase(metaMapMan.metaTileBuilder.GetCityWithID("b_1"), false);
                break;
            case "achievement":
                OpenAchievementsPanel();
                break;
            case "garage":
                OpenGaragePanel();
                break;
            case "se1":
                // Each special-event ID opens the city of its race format's category, and only
                // when that city reference is not null.
                if(SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Head_to_Head).CityRef != null)
                    metaMapMan.baseClickHandler.ActivateBase(SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Head_to_Head).CityRef, false);
                break;
            case "se2":
                if (SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Elimination_Race).CityRef != null)
                    metaMapMan.baseClickHandler.ActivateBase(SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Elimination_Race).CityRef, false);
                break;
            case "se3":
                if (SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Revenge_Race).CityRef != null)
                    metaMapMan.baseClickHandler.ActivateBase(SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Revenge_Race).CityRef, false);
                break;
            case "se4":
                if (SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Special_Event_4).CityRef != null)
                    metaMapMan.baseClickHandler.ActivateBase(SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Special_Event_4).CityRef, false);
                break;
            case "trader":
                // Edit mode is opened first, so the trader's lastActivePanels holds the edit
                // panel, and closing the trader returns there.
                OpenEditUI();
                OpenTraderPanel();
                break;
        }
    }
}
