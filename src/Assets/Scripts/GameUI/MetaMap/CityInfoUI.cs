/*
 * Runs the map's city and base info screen. ActivateCityUI fills it in one of two ways. For a
 * racing city it sets up the tier panel, special-event views, personal best view and prize row.
 * For a base it rebuilds the list of base pages with their idle earnings. Update then refreshes
 * the open screen every frame, ticking event countdowns or idle-earn totals, and Escape closes it
 * whenever the first back button is showing. Coroutines run the multi-step flows: tier upgrade
 * animations that end by calling ActivateCityUI again, special-event reveal and completion, and
 * the collect run that drains each base page in turn. The doingUpgradeAni and isCollecting flags
 * are the shared state that blocks reopening, closing and per-frame refreshes while those flows
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

using TMPro;

/// <summary>
/// Builds on SprintUIScreen, whose EnableUIScreen and DisableUIScreen overrides,
/// allScreenAnimations, screenActive and screenID are used throughout the class.
/// </summary>
public class CityInfoUI : SprintUIScreen
{
    /// <summary>
    /// The tile being shown. ActivateCityUI sets it and DisableUIScreen clears it to null, so
    /// Update, RaceCity and the special-event handlers all check it before touching the city.
    /// </summary>
    public CityBaseTileHandler currentCityRef;
    /// <summary>
    /// Set when the screen closes, so that ActivateCityUI called with a null cityRef reopens the
    /// same tile. RevealSpecialEventAnimation and CompleteSpecialEventAnimation depend on this when
    /// they fire after a close.
    /// </summary>
    CityBaseTileHandler lastCityRef;

    /// <summary>
    /// Hidden during the upgrade animation and the collect run, and shown again afterwards. Update
    /// reads element 0 to decide whether Escape may close the screen, so the array needs at least
    /// one entry.
    /// </summary>
    public GameObject[] backButtons;

    [Header("City UI References")]
    public GameObject cityActivatedObj;

    public TextMeshProUGUI cityBaseNameActivatedText;
    public TextMeshProUGUI stadiumCityNameText;
    public TextMeshProUGUI currentSprintVehicleText;

    [Space]
    public GameObject rookieStar;

    public GameObject proStar;
    public GameObject champStar;

    [Space]
    public TextMeshProUGUI rewardsText;

    [Space]
    public GameObject oppPanel;

    public GameObject rookiePanel;
    public DriverUIElement rookieDriverUI;

    public GameObject proPanel;
    public DriverUIElement proDriverUI;

    public GameObject champPanel;
    public DriverUIElement champDriverUI;

    public GameObject defeatedObj;

    /// <summary>
    /// Opponent-side waiting panel for a special event that is not yet unlocked. Each of the four
    /// icons stands for one race format, and DetermineSpecialEventWaitingDisplay turns on exactly
    /// one of them.
    /// </summary>
    public GameObject sePendingPanel_opp;
    public GameObject sePendingIcon_se1_opp;
    public GameObject sePendingIcon_se2_opp;
    public GameObject sePendingIcon_se3_opp;
    public GameObject sePendingIcon_se4_opp;
    public TextMeshProUGUI seWaitingTimeText_opp;

    /// <summary>
    /// Ad variant of the opponent-side waiting panel. It is used instead of the plain one when the
    /// event category reports that it can be fast-tracked with an ad.
    /// </summary>
    public GameObject sePendingPanel_opp_video;
    public GameObject sePendingIcon_se1_opp_video;
    public GameObject sePendingIcon_se2_opp_video;
    public GameObject sePendingIcon_se3_opp_video;
    public GameObject sePendingIcon_se4_opp_video;
    public TextMeshProUGUI seWaitingTimeText_opp_video;

    [SerializeField] private Button _leaderboardbutton;

    [Space]
    public GameObject pbFirstRevealPanel;

    public TextMeshProUGUI trackPBTimeText_first;
    public DriverUIElement pbDriverUI_first;

    [Space]
    public GameObject pbRacePanel;

    public DriverUIElement pbDriverUI;
    public TextMeshProUGUI trackPBTimeText;
    public TextMeshProUGUI trackPBEarnDateTimeText;
    public TextMeshProUGUI pbSuccessRewardText;

    /// <summary>
    /// Personal-best-side waiting panels, plain and ad variants. They replace the opponent-side
    /// ones when the city's current sprint has a BestSprintResult of 1.
    /// </summary>
    public GameObject sePendingPanel_pb;
    public GameObject sePendingIcon_se1_pb;
    public GameObject sePendingIcon_se2_pb;
    public GameObject sePendingIcon_se3_pb;
    public GameObject sePendingIcon_se4_pb;
    public TextMeshProUGUI seWaitingTimeText_pb;

    public GameObject sePendingPanel_pb_video;
    public GameObject sePendingIcon_se1_pb_video;
    public GameObject sePendingIcon_se2_pb_video;
    public GameObject sePendingIcon_se3_pb_video;
    public GameObject sePendingIcon_se4_pb_video;
    public TextMeshProUGUI seWaitingTimeText_pb_video;

    [Space]
    public SprintUIAnimationScript[] rookieCompleteAnimations;

    public SprintUIAnimationScript[] proRevealAnimations;
    public SprintUIAnimationScript[] proCompleteAnimations;
    public SprintUIAnimationScript[] champRevealAnimations;
    public SprintUIAnimationScript[] champCompleteAnimations;
    public SprintUIAnimationScript[] pbRevealAnimations;

    /// <summary>
    /// Upgrade key handed to DoUpgradeAnimationPartTwo: "pro", "champion" or "personalBest".
    /// ActivateCityUI sets it only when a tier upgrade is being revealed.
    /// </summary>
    string nextLevel;

    public float[] rewardTimers;

    public Vector2 raceVictoryCurrencyRewardLoc;

    [Space]
    public GameObject specialEventUIObj;

    [Space]
    public GameObject h2hObj;

    public DriverUIElement h2hDriverUI;
    public DriverUIElement h2hDriverUI_player;

    [Space]
    public GameObject socialObj;

    public DriverUIElement socialDriverUI;
    public TextMeshProUGUI socialPBTime_Opp;

    public DriverUIElement socialDriverUI_player;
    public TextMeshProUGUI socialPBTime_player;
    public Image playerFlag;
    public Image opponentFlag;

    [Space]
    public GameObject rrObj;

    public DriverUIElement rrDriverUI;

    public GameObject rrObj_rookie;
    public GameObject rrObj_pro;
    public GameObject rrObj_elite;

    [Space]
    public GameObject ctObj;

    [Space]
    public TextMeshProUGUI seExpiringTimerText;

    [Space]
    public GameObject prizePanel;

    [Space]
    public GameObject playPanel;

    [Space]
    public SprintUIAnimationScript[] specialEventRevealAnimation;

    public SprintUIAnimationScript[] specialEventCompleteAnimation;

    [Space]
    public float singlePrizeXValue;

    public float[] doublePrizeXValues;
    public GameObject doublePrizePlusObj;

    public float[] triplePrizeXValues;
    public GameObject triplePrizePlusObj;

    public GameObject boxPrizeObj;
    public GameObject boxPrizeObj_slotsFull;
    public GameObject slotsFullWarningObj;
    public GameObject hardCurrencyPrizeObj;
    public TextMeshProUGUI hardCurrencyText;
    public GameObject softCurrencyPrizeObj;
    public TextMeshProUGUI softCurrencyText;
    public GameObject nutsPrizeObj;
    public TextMeshProUGUI nutsText;
    [SerializeField]
    Tile tilePrize;
    public GameObject skinPartObj;
    public Image skinPartImage;
    public TextMeshProUGUI skinPartsNumText;
    public GameObject xpPrizeObj;
    public TextMeshProUGUI xpText;

    /// <summary>
    /// Event category for the city's active special event. It is refreshed in ActivateCityUI
    /// whenever the city has an event, and is then read by the per-frame countdown and by the
    /// waiting-panel layout.
    /// </summary>
    SpecialEventCategoryBase seCatRef;

    [Header("Base UI References")]
    public GameObject baseActivatedObj;

    public SingleBaseUIObject baseUIObjPrefab;
    /// <summary>
    /// One spawned page per base that is connected to the main base. The list is rebuilt whenever a
    /// base is opened, and CollectButtonPressed refills it in the scroll view's display order.
    /// </summary>
    List<SingleBaseUIObject> baseUISpawnObjs = new List<SingleBaseUIObject>();
    public Transform scrollPanelParent;
    public ScrollSnapRect scrollSnapRectSetup;

    public SingleBaseUIObject currentBaseUI;
    /// <summary>
    /// Index into baseUISpawnObjs of the page in focus. It wraps around in MoveBaseUILeft and
    /// MoveBaseUIRight, and AutoFillSingleBase uses it to choose which base to fill.
    /// </summary>
    int currentBaseIndex;

    public Button collectButton;
    /// <summary>
    /// True from CollectButtonPressed until PageFlip finishes. While it is set, Update and the move
    /// buttons skip UpdateIdleEarnUI, so the animated counter is not overwritten.
    /// </summary>
    bool isCollecting = false;
    public Image upgradeCurrencyImage;

    public SprintUIAnimationScript collectButtonAnimation;

    public TextMeshProUGUI totalEarnCollectText;
    /// <summary>
    /// Written only by UpdateIdleEarnUI: the total is the sum of every idle earner's cap, and the
    /// current value is the truncated earned sum of the listed bases. PageFlip counts down from the
    /// current value.
    /// </summary>
    int baseTotalCollectVal;
    int baseCurrentCollectVal;

    [NonSerialized]
    public bool doingUpgradeAni;

    /// <summary>
    /// Remembers that the screen last closed on a base with several pages, so EnableUIScreen knows
    /// it must reactivate the pages that were hidden on close.
    /// </summary>
    bool fromBase = false;

    /// <summary>
    /// Exposes the live page list itself, not a copy, so callers see each rebuild and reorder.
    /// </summary>
    public List<SingleBaseUIObject> BaseUIOBJ
    {
        get { return baseUISpawnObjs; }
    }

    MetaMapManager metaMapMan
    {
        get
        {
            return MetaMapManager.Instance;
        }
    }

    /// <summary>
    /// Refreshes the unlock and upgrade text colours first. When returning to a multi-page base, it
    /// switches back on every page in the scroll container, using the display-order list.
    /// </summary>
    public override void EnableUIScreen()
    {
        base.EnableUIScreen();
        UpdateButtonText();

        if (fromBase)
        {
            if (scrollSnapRectSetup.Container != null)
            {
                for (int i = 0; i < scrollSnapRectSetup.Container.transform.childCount; i++)
                {
                    scrollSnapRectSetup.GetDisOrd[i].gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Ignored while an upgrade animation is playing, so the sequence cannot be cut off halfway.
    /// Otherwise it parks the current tile as lastCityRef, deactivates it and hands off to the base
    /// screen close.
    /// </summary>
    public override void DisableUIScreen()
    {
        if (doingUpgradeAni)
        {
            return;
        }

        if (currentCityRef != null)
        {
            // For a base with more than one page, every page except the current one is hidden
            // before closing. The bound check stops the loop when the container has more children
            // than the display-order list holds.
            if (currentCityRef.isBase && baseUISpawnObjs.Count > 1)
            {
                fromBase = true;

                for (int i = 0; i < scrollSnapRectSetup.Container.transform.childCount; i++)
                {
                    if (i != scrollSnapRectSetup.GetCurrentPage)
                    {
                        if (i < scrollSnapRectSetup.GetDisOrd.Count)
                            scrollSnapRectSetup.GetDisOrd[i].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                fromBase = false;
            }

            lastCityRef = currentCityRef;
            // currentCityRef is cleared after the tile is deactivated. Update and the button
            // handlers then treat the screen as empty until the next ActivateCityUI call.
            currentCityRef.DeactivateCityBase();
            currentCityRef = null;
        }
        base.DisableUIScreen();
    }

    /// <summary>
    /// Closes without playing any transition. It runs the normal disable, forces every enable and
    /// disable animation to its end state, stops all coroutines including upgrade and collect runs,
    /// and deactivates the GameObject directly.
    /// </summary>
    public void InstantlyCloseCityUI()
    {
        DisableUIScreen();

        for (int i = 0; i < allScreenAnimations.Length; i++)
        {
            if (allScreenAnimations[i].enableAnimation != null)
                allScreenAnimations[i].enableAnimation.EndAnimation(false);
            if (allScreenAnimations[i].disableAnimation != null)
                allScreenAnimations[i].disableAnimation.EndAnimation(false);
        }

        StopAllCoroutines();
        screenActive = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Main fill routine. A null cityRef reuses lastCityRef. For a city it picks the displayed
    /// tier, special event or personal best, then lays out the prize row. For a base it respawns
    /// one page per connected base and schedules the scroll setup. It returns early while an
    /// upgrade animation runs.
    /// </summary>
    public void ActivateCityUI(CityBaseTileHandler cityRef, bool revealNextLevel)
    {
        if (doingUpgradeAni)
        {
            return;
        }

        if (cityRef == null)
        {
            currentCityRef = lastCityRef;
        }
        else
        {
            currentCityRef = cityRef;
        }

        if (currentCityRef.isCity)
        {
            cityActivatedObj.SetActive(true);
            baseActivatedObj.SetActive(false);
            pbFirstRevealPanel.SetActive(false);

            ResourceSprintData currentlyStoredSprint = currentCityRef.currentSprint;

            // A saved sprint ID marks a completion that still needs its map animation. If it
            // matches any of this city's three sprints, the reveal is forced and the key is
            // deleted, so the animation plays only once.
            int storedSprintID = StickPlayerPrefs.GetInt("PrepSprintCompletionMapAnimation", -1);
            if (storedSprintID != -1)
            {
                if (storedSprintID == currentCityRef.rookieSprint.SprintID || storedSprintID == currentCityRef.proSprint.SprintID || storedSprintID == currentCityRef.eliteSprint.SprintID)
                {
                    revealNextLevel = true;

                    StickPlayerPrefs.DeleteKey("PrepSprintCompletionMapAnimation");
                }
            }

            // Stays None on the special-event path, because there only the event view is shown.
            // The tier branches below set it otherwise.
            RacingLevel currentLevel = RacingLevel.None;
            cityBaseNameActivatedText.text = currentCityRef.CityData.CityName;
            stadiumCityNameText.text = currentCityRef.CityData.StadiumName;

            // Looks up a display name for the sprint's vehicle key in the constants table. It
            // falls back to the fixed label "Mystery Car" when there is no entry.
            ConstantsData vehicleRef = StickJsonData.Constants.Get(currentlyStoredSprint.VehicleString);
            if (vehicleRef != null)
            {
                currentSprintVehicleText.text = vehicleRef.Value;
            }
            else
            {
                currentSprintVehicleText.text = "Mystery Car";
            }

            bool specialEventActiveInCity = false;

            // An event only takes over the screen once its category is Unlocked. In that case the
            // event becomes the sprint whose rewards fill the prize row. An event that exists but
            // is still locked leads to the waiting panels instead.
            if (currentCityRef.activeSpecialEvent != null)
            {
                seCatRef = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(currentCityRef.activeSpecialEvent.RaceFormat);

                if (seCatRef.CurrentStatus == SpecialEventStatus.Unlocked)
                {
                    specialEventActiveInCity = true;

                    currentlyStoredSprint = currentCityRef.activeSpecialEvent;
                }
            }

            if (specialEventActiveInCity)
            {
                oppPanel.SetActive(false);
                pbRacePanel.SetActive(false);

                specialEventUIObj.SetActive(true);

                playPanel.SetActive(true);
                prizePanel.SetActive(true);

                seExpiringTimerText.gameObject.SetActive(true);

                // Shows exactly one of the four format views. Head_to_Head, Elimination_Race and
                // Revenge_Race also fill driver cards, while Special_Event_4 only switches on its
                // object.
                switch (currentCityRef.activeSpecialEvent.RaceFormat)
                {
                    case RaceFormats.Head_to_Head:

                        h2hObj.SetActive(true);
                        socialObj.SetActive(false);
                        rrObj.SetActive(false);
                        ctObj.SetActive(false);

                        h2hDriverUI.DisplayDriverUI(currentCityRef.activeSpecialEvent.OpponentDriver, DriverPositions.City);

                        // The player's driver card is the driver data entry whose VehicleSkinID
                        // matches the profile's current skin.
                        h2hDriverUI_player.DisplayDriverUI(
                            StickJsonData.Drivers.GetData<ResourceDriverData>((ResourceDriverData x) => { return x.VehicleSkinID == SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID; })
                            , DriverPositions.City);

                        break;

                    case RaceFormats.Elimination_Race:

                        h2hObj.SetActive(false);
                        socialObj.SetActive(true);
                        rrObj.SetActive(false);
                        ctObj.SetActive(false);

                        // The opponent card comes from the event category's received data: the
                        // driver matched by skin, the nickname, and the ghost's finish time. The
                        // player card shows the player's own best time on the event's track.
                        socialDriverUI.DisplayDriverUI(
                            StickJsonData.Drivers.GetData<ResourceDriverData>((ResourceDriverData x) => { return x.VehicleSkinID == seCatRef.ReceiveData.playerProf.currentSkin; })
                            , DriverPositions.City);
                        socialDriverUI.driverNameText.text = seCatRef.ReceiveData.playerProf.raceNick;
                        socialPBTime_Opp.text = SpeedwayTime.FloatToTimeString(seCatRef.ReceiveData.ghostData.finishTime);

                        socialDriverUI_player.DisplayDriverUI(
                            StickJsonData.Drivers.GetData<ResourceDriverData>((ResourceDriverData x) => { return x.VehicleSkinID == SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID; })
                            , DriverPositions.City);

                        socialDriverUI_player.driverNameText.text = SpeedwayGameManager.Instance.sprintPlayerProfile.playerName;
                        socialPBTime_player.text = SpeedwayTime.FloatToTimeString(SpeedwayGameManager.Instance.progressMan.GetTrackPB(currentlyStoredSprint.TrackID));
                        playerFlag.sprite = SpeedwayGameManager.Instance.sprintPlayerProfile.flagDataRef.GetFlagSpriteForID(SpeedwayGameManager.Instance.sprintPlayerProfile.playerCountryCode);
                        // Uses the opponent's country flag when a country ID was received. When
                        // the ID is null or empty, a random flag is shown instead.
                        string opponentCountryCode = seCatRef.ReceiveData.playerProf.countryID;
                        if (opponentCountryCode != null && opponentCountryCode != string.Empty)
                        {
                            opponentFlag.sprite = SpeedwayGameManager.Instance.sprintPlayerProfile.flagDataRef.GetFlagSpriteForID(opponentCountryCode);
                        }
                        else
                        {
                            opponentFlag.sprite = SpeedwayGameManager.Instance.sprintPlayerProfile.flagDataRef.GetRandomFlagSprite();
                        }
                        break;

                    case RaceFormats.Revenge_Race:

                        h2hObj.SetActive(false);
                        socialObj.SetActive(false);
                        rrObj.SetActive(true);
                        ctObj.SetActive(false);

                        // Turns on exactly one tier marker for the revenge opponent's level. A
                        // level other than Rookie, Pro or Elite leaves the three markers as they
                        // were.
                        if (currentCityRef.activeSpecialEvent.Level == RacingLevel.Rookie)
                        {
                            rrObj_rookie.SetActive(true);
                            rrObj_pro.SetActive(false);
                            rrObj_elite.SetActive(false);
                        }
                        else
                        if (currentCityRef.activeSpecialEvent.Level == RacingLevel.Pro)
                        {
                            rrObj_rookie.SetActive(false);
                            rrObj_pro.SetActive(true);
                            rrObj_elite.SetActive(false);
                        }
                        else
                        if (currentCityRef.activeSpecialEvent.Level == RacingLevel.Elite)
                        {
                            rrObj_rookie.SetActive(false);
                            rrObj_pro.SetActive(false);
                            rrObj_elite.SetActive(true);
                        }

                        rrDriverUI.DisplayDriverUI(currentCityRef.activeSpecialEvent.OpponentDriver, DriverPositions.City);

                        break;

                    case RaceFormats.Special_Event_4:

                        h2hObj.SetActive(false);
                        socialObj.SetActive(false);
                        rrObj.SetActive(false);
                        ctObj.SetActive(true);

                        break;
                }
            }
            else
            {
                specialEventUIObj.SetActive(false);

                // An event that exists but is not unlocked shows a countdown panel. With no event
                // at all, all four waiting panels are hidden.
                if (currentCityRef.activeSpecialEvent != null)
                {
                    DetermineSpecialEventWaitingDisplay();
                }
                else
                {
                    sePendingPanel_opp.SetActive(false);
                    sePendingPanel_pb.SetActive(false);

                    sePendingPanel_opp_video.SetActive(false);
                    sePendingPanel_pb_video.SetActive(false);
                }

                bool isUpgrade = false;

                // Tier choice when no event is showing. Winning elite (BestSprintResult 1) leads
                // to the personal best view. Otherwise the highest unlocked tier is shown. When
                // revealNextLevel is set, the previous tier is shown and upgraded instead.
                if (currentCityRef.eliteSprint.BestSprintResult == 1)
                {
                    if (revealNextLevel)
                    {
                        isUpgrade = true;

                        currentLevel = RacingLevel.Elite;

                        oppPanel.SetActive(true);
                        pbRacePanel.SetActive(false);
                    }
                    else
                    {
                        currentLevel = RacingLevel.Personal_Best;

                        oppPanel.SetActive(false);
                        pbRacePanel.SetActive(true);
                    }
                }
                else if (currentCityRef.eliteSprint.IsUnlocked)
                {
                    // Example: pro has just been won, elite is unlocked and revealNextLevel is
                    // true. Pro is shown with the pro sprint's rewards, and nextLevel becomes
                    // "champion". After the pro complete animations, the coroutine calls
                    // ActivateCityUI with false, which shows the elite panel and plays the
                    // champion reveal.
                    if (revealNextLevel)
                    {
                        isUpgrade = true;

                        currentLevel = RacingLevel.Pro;

                        currentlyStoredSprint = currentCityRef.proSprint;

                        oppPanel.SetActive(true);
                        pbRacePanel.SetActive(false);
                    }
                    else
                    {
                        currentLevel = RacingLevel.Elite;

                        oppPanel.SetActive(true);
                        pbRacePanel.SetActive(false);
                    }
                }
                else if (currentCityRef.proSprint.IsUnlocked)
                {
                    if (revealNextLevel)
                    {
                        isUpgrade = true;

                        currentLevel = RacingLevel.Rookie;

                        currentlyStoredSprint = currentCityRef.rookieSprint;

                        oppPanel.SetActive(true);
                        pbRacePanel.SetActive(false);
                    }
                    else
                    {
                        currentLevel = RacingLevel.Pro;

                        oppPanel.SetActive(true);
                        pbRacePanel.SetActive(false);
                    }
                }
                else if (currentCityRef.rookieSprint.IsUnlocked)
                {
                    currentLevel = RacingLevel.Rookie;

                    oppPanel.SetActive(true);
                    pbRacePanel.SetActive(false);
                }

                // Each tier shows its own opponent panel and lights one star per tier already
                // beaten. During an upgrade the driver card uses the City_ReturnWin position, and
                // nextLevel is set for DoUpgradeAnimationPartTwo.
                switch (currentLevel)
                {
                    case RacingLevel.Rookie:

                        champPanel.SetActive(false);
                        proPanel.SetActive(false);
                        rookiePanel.SetActive(true);

                        rookieStar.SetActive(false);
                        proStar.SetActive(false);
                        champStar.SetActive(false);

                        if (isUpgrade)
                        {
                            nextLevel = "pro";
                            rookieDriverUI.DisplayDriverUI(currentCityRef.rookieSprint.OpponentDriver, DriverPositions.City_ReturnWin);
                        }
                        else
                        {
                            rookieDriverUI.DisplayDriverUI(currentCityRef.rookieSprint.OpponentDriver, DriverPositions.City);
                        }

                        break;

                    case RacingLevel.Pro:

                        champPanel.SetActive(false);
                        proPanel.SetActive(true);
                        rookiePanel.SetActive(false);

                        rookieStar.SetActive(true);
                        proStar.SetActive(false);
                        champStar.SetActive(false);

                        if (isUpgrade)
                        {
                            nextLevel = "champion";
                            proDriverUI.DisplayDriverUI(currentCityRef.proSprint.OpponentDriver, DriverPositions.City_ReturnWin);
                        }
                        else
                        {
                            proDriverUI.DisplayDriverUI(currentCityRef.proSprint.OpponentDriver, DriverPositions.City);
                        }

                        break;

                    case RacingLevel.Elite:

                        champPanel.SetActive(true);
                        proPanel.SetActive(false);
                        rookiePanel.SetActive(false);

                        rookieStar.SetActive(true);
                        proStar.SetActive(true);
                        champStar.SetActive(false);

                        // The elite upgrade also prepares the first personal best reveal panel,
                        // filling in the player's driver card and track best time. This happens
                        // now so the panel is filled before DoUpgradeAnimationPartTwo switches it
                        // on.
                        if (isUpgrade)
                        {
                            currentlyStoredSprint = currentCityRef.eliteSprint;

                            nextLevel = "personalBest";
                            champDriverUI.DisplayDriverUI(currentCityRef.eliteSprint.OpponentDriver, DriverPositions.City_ReturnWin);

                            pbDriverUI_first.DisplayDriverUI(
                                StickJsonData.Drivers.GetData<ResourceDriverData>((ResourceDriverData x) => { return x.VehicleSkinID == SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID; })
                                , DriverPositions.City);

                            trackPBTimeText_first.text = SpeedwayTime.FloatToTimeString(SpeedwayGameManager.Instance.progressMan.GetTrackPB(currentlyStoredSprint.TrackID));
                        }
                        else
                        {
                            champDriverUI.DisplayDriverUI(currentCityRef.eliteSprint.OpponentDriver, DriverPositions.City);
                        }

                        break;

                    // The personal best view lights all three stars and shows the player's own
                    // driver, because no opponent is left to race.
                    case RacingLevel.Personal_Best:

                        rookieStar.SetActive(true);
                        proStar.SetActive(true);
                        champStar.SetActive(true);

                        int moneyReward = 0;

                        ResourceTrackData trackData = StickJsonData.Tracks.GetDataID<ResourceTrackData>(currentCityRef.eliteSprint.TrackID);
                        ConstantsData trackPBRewardMulti = StickJsonData.Constants.Get("beat_PB_grind_multiplier");
                        if (vehicleRef != null)
                        {
                            moneyReward = (int)(moneyReward * float.Parse(trackPBRewardMulti.Value));
                        }

                        pbSuccessRewardText.text = moneyReward.ToString();

                        pbDriverUI.DisplayDriverUI(
                            StickJsonData.Drivers.GetData<ResourceDriverData>((ResourceDriverData x) => { return x.VehicleSkinID == SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID; })
                            , DriverPositions.City);

                        break;
                }

                // During an upgrade the play and prize panels stay hidden until the animation's
                // second pass calls ActivateCityUI again without the reveal.
                if (isUpgrade)
                {
                    playPanel.SetActive(false);
                    prizePanel.SetActive(false);

                    StartCoroutine(DoUpgradeAnimationPartTwo(nextLevel));
                }
                else
                {
                    // The play button and prizes are also hidden at these onboarding checkpoints
                    // and on the personal best view. Because the prize row below is built only
                    // while prizePanel is active, no prize layout happens in those cases.
                    if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Finished_Level_1_rookie ||
                        SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Finished_Level_1_pro ||
                        SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Finished_Level_1_elite ||
                        SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Finished_Level_2_rookie ||
                        currentLevel == RacingLevel.Personal_Best)
                    {
                        playPanel.SetActive(false);
                        prizePanel.SetActive(false);
                    }
                    else
                    {
                        playPanel.SetActive(true);
                        prizePanel.SetActive(true);
                    }

                    if (currentLevel == RacingLevel.Personal_Best)
                    {
                        trackPBTimeText.text = SpeedwayTime.FloatToTimeString(SpeedwayGameManager.Instance.progressMan.GetTrackPB(currentlyStoredSprint.TrackID));
                        // The leaderboard button appears only when the platform's local user is
                        // authenticated.
                        _leaderboardbutton.gameObject.SetActive(Social.localUser.authenticated);

                        DateTime trackPBDate = SpeedwayGameManager.Instance.progressMan.GetTrackPBEarnDateTime(currentlyStoredSprint.TrackID);

                        // DateTime.MinValue means no earn date is stored, and the age label is
                        // then hidden.
                        if (trackPBDate != DateTime.MinValue)
                        {
                            trackPBEarnDateTimeText.gameObject.SetActive(true);

                            // Age label: 30 hours gives TotalDays 1.25 and "1 DAYS AGO". 90
                            // minutes gives "1 HOURS AGO". 5 minutes gives "5 MINUTES AGO".
                            // Anything under 2 minutes reads "JUST NOW".
                            TimeSpan dateDifference = DateTime.Now - trackPBDate;

                            if (dateDifference.TotalDays >= 1)
                            {
                                trackPBEarnDateTimeText.text = ((int)dateDifference.TotalDays).ToString() + " DAYS AGO";
                            }
                            else
                            if (dateDifference.TotalHours >= 1)
                            {
                                trackPBEarnDateTimeText.text = ((int)dateDifference.TotalHours).ToString() + " HOURS AGO";
                            }
                            else
                            if (dateDifference.TotalMinutes >= 2)
                            {
                                trackPBEarnDateTimeText.text = ((int)dateDifference.TotalMinutes).ToString() + " MINUTES AGO";
                            }
                            else
                            {
                                trackPBEarnDateTimeText.text = "JUST NOW";
                            }
                        }
                        else
                        {
                            trackPBEarnDateTimeText.gameObject.SetActive(false);
                        }
                    }
                }
            }

            // For an event sprint the stars reflect the tiers completed so far. Elite won gives
            // three stars. Elite unlocked gives two. Pro unlocked gives one.
            if (currentlyStoredSprint.IsSpecialEvent)
            {
                if (currentCityRef.eliteSprint.BestSprintResult == 1)
                {
                    currentLevel = RacingLevel.Elite;
                }
                else if (currentCityRef.eliteSprint.IsUnlocked)
                {
                    currentLevel = RacingLevel.Pro;
                }
                else if (currentCityRef.proSprint.IsUnlocked)
                {
                    currentLevel = RacingLevel.Rookie;
                }

                switch (currentLevel)
                {
                    case RacingLevel.Rookie:

                        rookieStar.SetActive(true);
                        proStar.SetActive(false);
                        champStar.SetActive(false);
                        break;

                    case RacingLevel.Pro:

                        rookieStar.SetActive(true);
                        proStar.SetActive(true);
                        champStar.SetActive(false);
                        break;

                    case RacingLevel.Elite:

                        rookieStar.SetActive(true);
                        proStar.SetActive(true);
                        champStar.SetActive(true);
                        break;
                }
            }

            // activeInHierarchy is checked, so the row is built only when the prize panel and all
            // of its parents are active. Box, hard currency and soft currency are added without a
            // limit. The later prize kinds are added only while fewer than three are showing, so
            // at most three prizes appear.
            if (prizePanel.activeInHierarchy)
            {
                List<GameObject> activatedPrizes = new List<GameObject>();

                if (!string.IsNullOrEmpty(currentlyStoredSprint.BoxArrayReward))
                {
                    // When no box slot is free, a "slots full" version of the box prize is shown
                    // and its warning is switched on. That warning is switched off again at the
                    // end of this method.
                    if (SpeedwayGameManager.Instance.rewardsMan.CheckIfBoxSlotIsAvailable_New())
                    {
                        boxPrizeObj.SetActive(true);
                        boxPrizeObj_slotsFull.SetActive(false);
                        slotsFullWarningObj.SetActive(false);
                        activatedPrizes.Add(boxPrizeObj);
                    }
                    else
                    {
                        boxPrizeObj.SetActive(false);
                        boxPrizeObj_slotsFull.SetActive(true);
                        activatedPrizes.Add(boxPrizeObj_slotsFull);
                        slotsFullWarningObj.SetActive(true);
                    }
                }
                else
                {
                    boxPrizeObj.SetActive(false);
                    boxPrizeObj_slotsFull.SetActive(false);
                    slotsFullWarningObj.SetActive(false);
                }

                if (currentlyStoredSprint.GetHardRewardAmount() > 0)
                {
                    hardCurrencyPrizeObj.SetActive(true);
                    hardCurrencyText.SetText(currentlyStoredSprint.GetHardRewardAmount().ToString());
                    activatedPrizes.Add(hardCurrencyPrizeObj);
                }
                else
                {
                    hardCurrencyPrizeObj.SetActive(false);
                }

                if (!string.IsNullOrEmpty(currentlyStoredSprint.SoftRewardArray))
                {
                    softCurrencyPrizeObj.SetActive(true);
                    // The soft and nuts amounts are resolved from their array IDs through the
                    // player profile, not read directly from the sprint.
                    softCurrencyText.SetText(SpeedwayGameManager.Instance.sprintPlayerProfile.GetSoftRewardForArrayID(currentlyStoredSprint.SoftRewardArray).ToString());
                    activatedPrizes.Add(softCurrencyPrizeObj);
                }
                else
                {
                    softCurrencyPrizeObj.SetActive(false);
                }

                // The shard prize depends on two saved keys built from the race format's enum name
                // plus a suffix: a HasShard flag and a SkinShardOdds entry. It is skipped when the
                // odds entry or its display data cannot be found.
                if (activatedPrizes.Count < 3 && StickPlayerPrefs.GetBool(currentlyStoredSprint.RaceFormat + "HasShard") == true)
                {
                    ResourceSkinOddsData skinPartData = StickJsonData.SkinOdds.GetData<ResourceSkinOddsData>(StickPlayerPrefs.GetString(currentlyStoredSprint.RaceFormat + "SkinShardOdds"));
                    SkinPartDisplayData displayData = null;
                    if (skinPartData != null)
                    {
                        displayData = SpeedwayGameManager.Instance.rewardsMan.GetSkinDisplayData(skinPartData.SkinID);
                    }

                    if (displayData != null)
                    {
                        skinPartObj.SetActive(true);
                        skinPartImage.sprite = displayData.itemRef.skinPartSprite;
                        skinPartsNumText.SetText(skinPartData.Amount.ToString());
                        activatedPrizes.Add(skinPartObj);
                    }
                    else
                    {
                        skinPartObj.SetActive(false);
                    }
                }
                else
                {
                    skinPartObj.SetActive(false);
                }

                if (activatedPrizes.Count < 3 && !string.IsNullOrEmpty(currentlyStoredSprint.NutsArray))
                {
                    nutsPrizeObj.SetActive(true);
                    nutsText.SetText(SpeedwayGameManager.Instance.sprintPlayerProfile.GetNutsRewardForArrayID(currentlyStoredSprint.NutsArray).ToString());
                    activatedPrizes.Add(nutsPrizeObj);
                }
                else
                {
                    nutsPrizeObj.SetActive(false);
                }
                if (activatedPrizes.Count < 3 && currentlyStoredSprint.XPReward > 0)
                {
                    xpPrizeObj.SetActive(true);
                    xpText.SetText(currentlyStoredSprint.XPReward.ToString());
                    activatedPrizes.Add(xpPrizeObj);
                }
                else
                {
                    xpPrizeObj.SetActive(false);
                }
                if (activatedPrizes.Count < 3 && currentlyStoredSprint.TileReward != string.Empty)
                {
                    tilePrize.SetActive(true);
                    tilePrize.Initialise(currentlyStoredSprint.TileReward);
                    activatedPrizes.Add(tilePrize.gameObject);
                }
                else
                {
                    tilePrize.SetActive(false);
                }

                // Positions prizes in the order they were added. One prize goes to the single X,
                // two use the double X values and show the plus sign, three use the triple X
                // values with their own plus sign. With no prizes nothing is moved.
                if (activatedPrizes.Count == 1)
                {
                    RectTransform firstItem = activatedPrizes[0].GetComponent<RectTransform>();
                    firstItem.anchoredPosition = new Vector2(singlePrizeXValue, firstItem.anchoredPosition.y);

                    doublePrizePlusObj.SetActive(false);
                    triplePrizePlusObj.SetActive(false);
                }
                else if (activatedPrizes.Count == 2)
                {
                    RectTransform firstItem = activatedPrizes[0].GetComponent<RectTransform>();
                    firstItem.anchoredPosition = new Vector2(doublePrizeXValues[0], firstItem.anchoredPosition.y);
                    RectTransform secondItem = activatedPrizes[1].GetComponent<RectTransform>();
                    secondItem.anchoredPosition = new Vector2(doublePrizeXValues[1], secondItem.anchoredPosition.y);

                    doublePrizePlusObj.SetActive(true);
                    triplePrizePlusObj.SetActive(false);
                }
                else if (activatedPrizes.Count == 3)
                {
                    RectTransform firstItem = activatedPrizes[0].GetComponent<RectTransform>();
                    firstItem.anchoredPosition = new Vector2(triplePrizeXValues[0], firstItem.anchoredPosition.y);
                    RectTransform secondItem = activatedPrizes[1].GetComponent<RectTransform>();
                    secondItem.anchoredPosition = new Vector2(triplePrizeXValues[1], secondItem.anchoredPosition.y);
                    RectTransform thirdItem = activatedPrizes[2].GetComponent<RectTransform>();
                    thirdItem.anchoredPosition = new Vector2(triplePrizeXValues[2], thirdItem.anchoredPosition.y);

                    doublePrizePlusObj.SetActive(false);
                    triplePrizePlusObj.SetActive(true);
                }
            }

            // The helper panel for this screen is checked only when no upgrade animation is
            // running and onboarding is not in progress.
            if (!doingUpgradeAni && !SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
            {
                metaMapMan.mapUIMan.helperPanel.CheckHelperForActivatedScreen(screenID);
            }
        }
        else if (currentCityRef.isBase)
        {
            //Open help menu for base
            if (!SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
            {
                metaMapMan.mapUIMan.helperPanel.CheckHelperForActivatedScreen("base");
            }

            cityActivatedObj.SetActive(false);
            baseActivatedObj.SetActive(true);

            // Base branch. The template prefab is kept inactive and the previous pages are
            // destroyed, so each opening spawns a fresh set of pages.
            baseUIObjPrefab.gameObject.SetActive(false);

            for (int i = 0; i < baseUISpawnObjs.Count; i++)
            {
                Destroy(baseUISpawnObjs[i].gameObject);
            }

            baseUISpawnObjs.Clear();

            for (int i = 0; i < metaMapMan.metaTileBuilder.allCitySpawns.Length; i++)
            {
                // Only bases connected to the main base get a page. Pages follow the order of
                // allCitySpawns.
                if (metaMapMan.metaTileBuilder.allCitySpawns[i].isBase && metaMapMan.metaTileBuilder.allCitySpawns[i].isConnectedToMainBase)
                {
                    SingleBaseUIObject spawn = Instantiate(baseUIObjPrefab, scrollPanelParent);
                    spawn.SetupBaseUI();
                    baseUISpawnObjs.Add(spawn);

                    spawn.baseNameText.text = metaMapMan.metaTileBuilder.allCitySpawns[i].CityData.CityName;
                    spawn.baseRef = metaMapMan.metaTileBuilder.allCitySpawns[i];

                    // Connection element j is bound to the base's idle earner j when one exists
                    // and deactivated otherwise. Its urgent marker turns on when the element is
                    // LockedCanUpgrade.
                    for (int j = 0; j < spawn.baseConUIElements.Count; j++)
                    {
                        if (metaMapMan.metaTileBuilder.allCitySpawns[i].allIdleEarners.Count > j)
                        {
                            spawn.baseConUIElements[j].ActivateConnectionElement(metaMapMan.metaTileBuilder.allCitySpawns[i].allIdleEarners[j]);

                            if (spawn.baseConUIElements[j].CurrentState == BaseStates.LockedCanUpgrade)
                            {
                                spawn.baseConUIElements[j].m_urgentPanel.SetActive(true);
                            }
                        }
                        else
                        {
                            spawn.baseConUIElements[j].DeactivateConnectionElement();
                        }

                        spawn.baseConUIElements[j].UpdateUiStuff();
                    }

                    // Elements 4 and 5 always have their urgent markers reset, and can only show
                    // them again when the base has possible earners. Each page therefore needs at
                    // least six connection elements.
                    spawn.baseConUIElements[4].m_urgentPanel.SetActive(false);
                    spawn.baseConUIElements[5].m_urgentPanel.SetActive(false);

                    if (metaMapMan.metaTileBuilder.allCitySpawns[i].possibleEarners.Count > 0)
                    {
                        if (spawn.baseConUIElements[4].CurrentState == BaseStates.LockedCanUpgrade)
                        {
                            spawn.baseConUIElements[4].m_urgentPanel.SetActive(true);
                        }
                        else
                        {
                            spawn.baseConUIElements[4].m_urgentPanel.SetActive(false);
                        }

                        if (spawn.baseConUIElements[5].CurrentState == BaseStates.LockedCanUpgrade)
                        {
                            spawn.baseConUIElements[5].m_urgentPanel.SetActive(true);
                        }
                        else
                        {
                            spawn.baseConUIElements[5].m_urgentPanel.SetActive(false);
                        }
                    }

                    // Records which page belongs to the tile that was opened, so DelayToSetup can
                    // scroll to it.
                    if (currentCityRef == metaMapMan.metaTileBuilder.allCitySpawns[i])
                    {
                        currentBaseIndex = baseUISpawnObjs.Count - 1;
                    }
                }
            }

            // Text colours are refreshed now that the new pages exist. The scroll layout is
            // deferred by one frame in DelayToSetup, after the spawned pages are in place.
            UpdateButtonText();
            StartCoroutine(DelayToSetup());
        }

        // Runs for cities and bases alike, so the box-slot warning always starts closed.
        // OpenCloseFullBoxWarning toggles it afterwards.
        slotsFullWarningObj.SetActive(false);
    }

    /// <summary>
    /// Waits one frame, then activates every spawned page and configures the scroll view. When the
    /// view is flagged as a base view, the current page is set before setup and the view then moves
    /// to page 0. Otherwise setup runs first and the view moves to currentBaseIndex.
    /// </summary>
    public IEnumerator DelayToSetup()
    {
        yield return null; //wait 1 frame

        float startXPos = ((baseUISpawnObjs.Count - 1f) / 2f) * (-100);

        for (int i = 0; i < baseUISpawnObjs.Count; i++)
        {
            baseUISpawnObjs[i].gameObject.SetActive(true);
            startXPos += 100f;
        }

        if (scrollSnapRectSetup.IsABase)
        {
            scrollSnapRectSetup.GetCurrentPage = currentBaseIndex;
            scrollSnapRectSetup.SetupScrollRect();

            scrollSnapRectSetup.SetPage(0);
        }
        else
        {
            scrollSnapRectSetup.SetupScrollRect();

            scrollSnapRectSetup.SetPage(currentBaseIndex);
        }
    }

    /// <summary>
    /// Sequences a tier upgrade: it locks the screen and hides the back buttons, pauses 1 second,
    /// then plays the finished tier's complete animations. After they end it either rebuilds the
    /// screen for the next tier and plays its reveal, or opens the first personal best panel.
    /// </summary>
    IEnumerator DoUpgradeAnimationPartTwo(string levelToUpgradeTo)
    {
        doingUpgradeAni = true;

        for (int i = 0; i < backButtons.Length; i++)
        {
            backButtons[i].SetActive(false);
        }

        yield return new WaitForSeconds(1f);

        float longestTimer = 0f;
        float timer = 0f;
        switch (levelToUpgradeTo)
        {
            case "pro":

                for (int i = 0; i < rookieCompleteAnimations.Length; i++)
                {
                    // The wait is set by the slowest animation in the group. For example, (0.2
                    // delay + 0.5) and (0 delay + 0.6) give 0.7, so the coroutine waits 0.8
                    // seconds.
                    timer = rookieCompleteAnimations[i].delayTimer + rookieCompleteAnimations[i].animationTimer;
                    if (timer > longestTimer)
                    {
                        longestTimer = timer;
                    }
                    rookieCompleteAnimations[i].BeginAnimation();
                }

                break;

            case "champion":

                for (int i = 0; i < proCompleteAnimations.Length; i++)
                {
                    timer = proCompleteAnimations[i].delayTimer + proCompleteAnimations[i].animationTimer;
                    if (timer > longestTimer)
                    {
                        longestTimer = timer;
                    }
                    proCompleteAnimations[i].BeginAnimation();
                }

                break;

            case "personalBest":

                for (int i = 0; i < champCompleteAnimations.Length; i++)
                {
                    timer = champCompleteAnimations[i].delayTimer + champCompleteAnimations[i].animationTimer;
                    if (timer > longestTimer)
                    {
                        longestTimer = timer;
                    }
                    champCompleteAnimations[i].BeginAnimation();
                }

                break;
        }

        yield return new WaitForSeconds(longestTimer + 0.1f);

        // The flag must be cleared before ActivateCityUI is called again, because that method
        // returns at once while an upgrade animation is marked as running.
        doingUpgradeAni = false;

        switch (levelToUpgradeTo)
        {
            case "pro":

                ActivateCityUI(currentCityRef, false);

                for (int i = 0; i < proRevealAnimations.Length; i++)
                {
                    proRevealAnimations[i].BeginAnimation(0.15f);
                }

                break;

            case "champion":

                ActivateCityUI(currentCityRef, false);

                for (int i = 0; i < champRevealAnimations.Length; i++)
                {
                    champRevealAnimations[i].BeginAnimation(0.15f);
                }

                break;

            case "personalBest":

                // For personal best, the screen is not rebuilt. The opponent panel is swapped for
                // the reveal panel that ActivateCityUI filled in earlier.
                oppPanel.SetActive(false);
                pbFirstRevealPanel.SetActive(true);

                for (int i = 0; i < pbRevealAnimations.Length; i++)
                {
                    pbRevealAnimations[i].BeginAnimation();
                }

                break;
        }

        // Back buttons return only outside onboarding.
        if (!SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            for (int i = 0; i < backButtons.Length; i++)
            {
                backButtons[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Starts the race for the shown tile. During onboarding, the onboarding map manager is told
    /// first that a race has begun.
    /// </summary>
    public void RaceCity()
    {
        if (currentCityRef != null)
        {
            if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
            {
                SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckRaceBegun();
            }
            currentCityRef.PlayThisCity();
        }
        else
        {
            currentCityRef = null;
            return;
        }
    }

    /// <summary>
    /// Per frame: a base that is not mid-collect refreshes its idle earnings, and a city with an
    /// active event refreshes its countdowns. Escape closes the screen only while the first back
    /// button is visible, so it is blocked during animations and collection.
    /// </summary>
    void Update()
    {
        if (currentCityRef != null)
        {
            if (currentCityRef.isBase && isCollecting == false)
            {
                UpdateIdleEarnUI();
            }
            else
            {
                if (currentCityRef.activeSpecialEvent != null)
                {
                    UpdateSpecialEventUI();
                }
            }
        }

        if (backButtons[0].activeInHierarchy && Input.GetKeyDown(KeyCode.Escape))
        {
            CloseCity();
        }
    }

    /// <summary>
    /// An unlocked event counts down to its expiry. Otherwise all four waiting labels count down to
    /// when the event becomes available, since any one of them may be the panel on screen.
    /// </summary>
    private void UpdateSpecialEventUI()
    {
        if (seCatRef != null)
        {
            if (seCatRef.CurrentStatus == SpecialEventStatus.Unlocked)
            {
                TimeSpan timeSpan = seCatRef.SeExpiresTime - DateTime.Now;
                seExpiringTimerText.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
            }
            else
            {
                TimeSpan timeSpan = seCatRef.SeAvailableTime - DateTime.Now;

                seWaitingTimeText_opp.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                seWaitingTimeText_opp_video.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);

                seWaitingTimeText_pb.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                seWaitingTimeText_pb_video.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
            }
        }
    }

    /// <summary>
    /// Refreshes every page. Each connection element updates, then each base sums its earners'
    /// amounts, truncating each to int (12.7 and 30.2 give 42), and takes the longest
    /// secondsRemaining as its time-to-full. A time of 0 shows "Full".
    /// </summary>
    public void UpdateIdleEarnUI()
    {
        int currentTotalVal = 0;
        int currentTotalCapacity = 0;
        for (int i = 0; i < baseUISpawnObjs.Count; i++)
        {
            SingleBaseUIObject singleBase = baseUISpawnObjs[i];
            int currentValue = 0;
            int currentFullTimer = 0;
            for (int j = 0; j < singleBase.baseConUIElements.Count; j++)
            {
                singleBase.baseConUIElements[j].UpdateConnectionElement();
            }

            for (int j = 0; j < singleBase.baseRef.allIdleEarners.Count; j++)
            {
                currentValue += (int)singleBase.baseRef.allIdleEarners[j].currentEarnedAmount;

                if (currentFullTimer < singleBase.baseRef.allIdleEarners[j].secondsRemaining)
                {
                    currentFullTimer = singleBase.baseRef.allIdleEarners[j].secondsRemaining;
                }
            }
            currentTotalVal += currentValue;
            currentTotalCapacity += singleBase.baseRef.allIdleEarners.Count;

            if (currentFullTimer > 0)
            {
                singleBase.totalTimeText.text = SpeedwayTime.SecondsToHMSString(currentFullTimer);
            }
            else
            {
                singleBase.totalTimeText.text = "Full";
            }
        }

        // The total shown after the slash adds up the earning cap of every idle earner held by the
        // idle manager, not only the earners of the listed bases.
        int fullCapacity = 0;

        for (int i = 0; i < metaMapMan.idleMan.allIdleEarners.Count; i++)
        {
            fullCapacity += (int)metaMapMan.idleMan.allIdleEarners[i].earningCap;
        }

        baseTotalCollectVal = fullCapacity;
        baseCurrentCollectVal = currentTotalVal;

        totalEarnCollectText.text = baseCurrentCollectVal.ToString() + "/" + baseTotalCollectVal;

        // Collecting is possible only when something has been earned. The button and its animation
        // are turned on or off together.
        if (currentTotalVal > 0)
        {
            collectButton.interactable = true;
            collectButtonAnimation.enabled = true;
        }
        else
        {
            collectButton.interactable = false;
            collectButtonAnimation.enabled = false;
        }
    }

    /// <summary>
    /// Locks the button and back buttons, and marks collecting so the per-frame refresh stops. The
    /// page list is then rebuilt in the scroll view's display order, so PageFlip drains the bases
    /// in the order they appear on screen.
    /// </summary>
    public void CollectButtonPressed()
    {
        collectButton.interactable = false;
        collectButtonAnimation.enabled = false;
        isCollecting = true;

        for (int i = 0; i < backButtons.Length; i++)
        {
            backButtons[i].SetActive(false);
        }

        baseUISpawnObjs.Clear();
        for (int i = 0; i < scrollSnapRectSetup.GetDisOrd.Count; i++)
        {
            baseUISpawnObjs.Add(scrollSnapRectSetup.GetDisOrd[i].GetComponent<SingleBaseUIObject>());
        }

        StartCoroutine(PageFlip());
    }

    /// <summary>
    /// Wraps around: with three pages, moving left from index 0 lands on 2. Moving right wraps from
    /// the last page back to 0.
    /// </summary>
    public void MoveBaseUILeft()
    {
        currentBaseIndex--;
        if (currentBaseIndex < 0)
        {
            currentBaseIndex = baseUISpawnObjs.Count - 1;
        }
        if (isCollecting == false)
            UpdateIdleEarnUI();
    }

    public void MoveBaseUIRight()
    {
        currentBaseIndex++;
        if (currentBaseIndex > baseUISpawnObjs.Count - 1)
        {
            currentBaseIndex = 0;
        }
        if (isCollecting == false)
            UpdateIdleEarnUI();
    }

    /// <summary>
    /// Collect run. It scrolls to the first page and then handles one base at a time: it collects
    /// the base's earners, then spends about a second counting the displayed values down to zero
    /// while the total counter drops. It then moves on to the next page that still has earnings,
    /// and finally restores scrolling and the back buttons.
    /// </summary>
    IEnumerator PageFlip()
    {
        metaMapMan.metaRewardsUI.PrewarmRewardsUIForXP(TokenReceiveLocations.From_Bases, false);

        // The scroll view is sent back to page 0, to match baseIndex starting at 0, and manual
        // scrolling is disabled for the rest of the run.
        if (scrollSnapRectSetup.GetCurrentPage != 0)
        {
            scrollSnapRectSetup.LerpToPage(0);
            scrollSnapRectSetup.UpdateIndicators();
        }

        scrollSnapRectSetup.GetScrollRect.enabled = false;

        for (int i = 0; i < backButtons.Length; i++)
        {
            backButtons[i].SetActive(false);
        }

        int conNum = 0;
        for (int i = 0; i < baseUISpawnObjs.Count; i++)
        {
            conNum += baseUISpawnObjs[i].baseConUIElements.Count;
        }

        // Logs the number of pages, the total number of connection elements (including inactive
        // ones), and the earned value captured before collection.
        Dictionary<string, string> eventParameters = new Dictionary<string, string>();
        eventParameters.Add("NumBases", baseUISpawnObjs.Count.ToString());
        eventParameters.Add("NumConnections", conNum.ToString());
        eventParameters.Add("XPCollected", baseCurrentCollectVal.ToString());
        AnalyticsManager.Instance.LogEventWithParameters("Bases_Collected", eventParameters, true);

        int count = 0;
        int baseIndex = 0;

        int startIndex = baseIndex;
        float subtractVal = 0f;

        float startCollectVal = baseCurrentCollectVal;

        while (count < baseUISpawnObjs.Count)
        {
            float timer = 0f; //total flip timer

            float subtractMiniVal = 0f;

            float currentBaseEarningVal = 0f;

            // The base's total is summed from the displayed values before CollectAllLocalEarners
            // runs, so the countdown starts from what was on screen.
            for (int i = 0; i < baseUISpawnObjs[baseIndex].baseConUIElements.Count; i++)
            {
                currentBaseEarningVal += baseUISpawnObjs[baseIndex].baseConUIElements[i].currentDisplayVal;
            }

            baseUISpawnObjs[baseIndex].baseRef.CollectAllLocalEarners();

            // Each step adds Time.deltaTime and then yields about 0.01 seconds, so the countdown
            // lasts about one second.
            while (timer < 1)
            {
                timer += Time.deltaTime;
                subtractMiniVal = 0f;

                float totalVal = 0f;

                for (int i = 0; i < baseUISpawnObjs[baseIndex].baseConUIElements.Count; i++)
                {
                    if (baseUISpawnObjs[baseIndex].baseConUIElements[i].currentDisplayVal != 0)
                    {
                        float displayValue = baseUISpawnObjs[baseIndex].baseConUIElements[i].currentDisplayVal;
                        float capacityVal = baseUISpawnObjs[baseIndex].baseConUIElements[i].earningCapVal;
                        // Example: a displayed value of 40 at timer 0.25 removes round(10),
                        // leaving 30. At timer 1.03, round(41.2) is 41, giving -1, which is
                        // clamped to 0.
                        float endValue = displayValue - Mathf.RoundToInt(timer * displayValue);

                        if (endValue < 0f)
                        {
                            endValue = 0f;
                        }

                        totalVal += endValue;

                        if (baseUISpawnObjs[baseIndex].baseConUIElements[i].CurrentState == BaseStates.ConnectedNotMaxUpgrades)
                        {
                            baseUISpawnObjs[baseIndex].baseConUIElements[i].currentEarnText_Left.text = endValue.ToString();
                            baseUISpawnObjs[baseIndex].baseConUIElements[i].currentEarnText_Right.text = endValue.ToString();
                            baseUISpawnObjs[baseIndex].baseConUIElements[i].currentEarnFillBar.fillAmount = endValue / capacityVal;
                        }
                        else if (baseUISpawnObjs[baseIndex].baseConUIElements[i].CurrentState == BaseStates.ConnectedMaxUpgrades)
                        {
                            baseUISpawnObjs[baseIndex].baseConUIElements[i].maxcurrentEarnText_Left.text = endValue.ToString();
                            baseUISpawnObjs[baseIndex].baseConUIElements[i].maxcurrentEarnText_Right.text = endValue.ToString();
                            baseUISpawnObjs[baseIndex].baseConUIElements[i].maxcurrentEarnFillBar.fillAmount = endValue / capacityVal;
                        }
                        // Tracks how much of this base has been drained so far, so the total
                        // counter can fall along with the bars.
                        subtractMiniVal += Mathf.RoundToInt(timer * displayValue);
                    }
                }

                // Rounding and timer overshoot can push the drained amount past the base's total.
                // Example: elements of 40 and 20 at timer 1.03 sum to 62, which is clamped to 60.
                // The counter then shows the start value minus earlier bases minus this base's
                // drained amount.
                subtractMiniVal = Mathf.Clamp(subtractMiniVal, 0f, currentBaseEarningVal);
                totalEarnCollectText.text = ((startCollectVal) - (subtractVal + subtractMiniVal)).ToString() + "/" + baseTotalCollectVal;

                yield return new WaitForSeconds(0.01f);
            }

            // Once a base is finished, its full displayed total is added to the running
            // subtraction, clamped so the counter never drops below zero.
            subtractVal += currentBaseEarningVal;

            subtractVal = Mathf.Clamp(subtractVal, 0f, startCollectVal);
            totalEarnCollectText.text = ((startCollectVal) - (subtractVal)).ToString() + "/" + baseTotalCollectVal;

            yield return new WaitForSeconds(1f);

            // Moves forward until it reaches a page with earnings. Every step increases count,
            // including skipped empty pages. On the first step of a multi-page run a copy panel is
            // added to the scroll view. Reaching the last page ends the search and the outer loop.
            bool foundCollectibleBase = false;
            while (!foundCollectibleBase)
            {
                count += 1;
                // Example with three bases where the second is empty: after base 0, count becomes
                // 1 and the index 1 page is skipped. Count becomes 2 and base 2 is collected. The
                // next search reaches the end with count 3, which stops the outer loop.
                if (baseIndex < baseUISpawnObjs.Count - 1)
                {
                    if (count == 1)
                    {
                        if (baseUISpawnObjs.Count > 1)
                        {
                            scrollSnapRectSetup.AddCopyPanel();
                        }
                    }

                    scrollSnapRectSetup.NextScreen();
                    baseIndex++;
                }
                else
                {
                    // Only multi-page runs start the scroll view's end-of-collect routine.
                    // Single-page runs simply stop.
                    if (baseUISpawnObjs.Count > 1)
                    {
                        StartCoroutine(scrollSnapRectSetup.EndOfCollect());
                    }

                    foundCollectibleBase = true;
                    break;
                }

                for (int i3 = 0; i3 < baseUISpawnObjs[baseIndex].baseRef.allIdleEarners.Count; i3++)
                {
                    if (baseUISpawnObjs[baseIndex].baseRef.allIdleEarners[i3].currentEarnedAmount > 0)
                    {
                        foundCollectibleBase = true;
                    }
                }

                if (baseIndex == startIndex)
                {
                    foundCollectibleBase = true;
                    break;
                }
            }
            yield return new WaitForSeconds(0.25f);
        }

        // Earnings refreshes resume before the final pause. After that pause the gacha-only reward
        // flow opens, notification timers are recalculated from the new idle state, and the back
        // buttons return.
        isCollecting = false;

        scrollSnapRectSetup.GetScrollRect.enabled = true;
        yield return new WaitForSeconds(0.25f);

        SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.OpenGachaOnlyAfterBasesCompleteRewarding();

        metaMapMan.idleMan.IdleEarnBasesInfo.CalculateFullTimerForNotifications();

        for (int i = 0; i < backButtons.Length; i++)
        {
            backButtons[i].SetActive(true);
        }
    }

    /// <summary>
    /// Asks the special events manager to fast-track the event of the shown city's format.
    /// currentCityRef and its active event must both be set.
    /// </summary>
    public void SpeedUpSpecialEventActivation()
    {
        SpeedwayGameManager.Instance.eventsMan.specialEventsMan.AttemptFastTrackSpecialEvent(currentCityRef.activeSpecialEvent.RaceFormat);
    }

    /// <summary>
    /// Plays the reveal only when the shown city's active event matches the given format and no
    /// upgrade animation is running.
    /// </summary>
    public void ActivateSpecialEventInCity(RaceFormats format)
    {
        if (currentCityRef != null)
        {
            if (currentCityRef.activeSpecialEvent != null)
            {
                if (currentCityRef.activeSpecialEvent.RaceFormat == format)
                {
                    if (doingUpgradeAni)
                    {
                        return;
                    }

                    if (currentCityRef != null)
                    {
                        StartCoroutine(RevealSpecialEventAnimation());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the completion only while the event view is visible and the city's event has already
    /// been cleared.
    /// </summary>
    public void DeactivateSpecialEventInCity(RaceFormats format)
    {
        if (currentCityRef != null)
        {
            if (specialEventUIObj.activeInHierarchy)
            {
                if (currentCityRef.activeSpecialEvent == null)
                {
                    if (doingUpgradeAni)
                    {
                        return;
                    }

                    if (currentCityRef != null)
                    {
                        StartCoroutine(CompleteSpecialEventAnimation());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the reveal group, waits for its slowest delay plus duration, then rebuilds the screen
    /// and re-enables it so the event view replaces the waiting panels.
    /// </summary>
    IEnumerator RevealSpecialEventAnimation()
    {
        float delayTimer = 0f;

        for (int i = 0; i < specialEventRevealAnimation.Length; i++)
        {
            float timer = specialEventRevealAnimation[i].delayTimer + specialEventRevealAnimation[i].animationTimer;
            if (timer > delayTimer)
            {
                delayTimer = timer;
            }
        }

        for (int i = 0; i < specialEventRevealAnimation.Length; i++)
        {
            if (specialEventRevealAnimation[i] != null)
            {
                specialEventRevealAnimation[i].BeginAnimation();
            }
        }

        yield return new WaitForSeconds(delayTimer);

        ActivateCityUI(currentCityRef, false);
        EnableUIScreen();
    }

    /// <summary>
    /// Plays the completion group, waits the same way, then rebuilds the screen so it falls back to
    /// the tier or personal best view.
    /// </summary>
    IEnumerator CompleteSpecialEventAnimation()
    {
        float delayTimer = 0f;

        for (int i = 0; i < specialEventCompleteAnimation.Length; i++)
        {
            float timer = specialEventCompleteAnimation[i].delayTimer + specialEventCompleteAnimation[i].animationTimer;
            if (timer > delayTimer)
            {
                delayTimer = timer;
            }
        }

        for (int i = 0; i < specialEventCompleteAnimation.Length; i++)
        {
            specialEventCompleteAnimation[i].BeginAnimation();
        }

        yield return new WaitForSeconds(delayTimer);

        ActivateCityUI(currentCityRef, false);
    }

    /// <summary>
    /// Requests a rewarded video with the "auto_fill_base" placement name.
    /// </summary>
    public void WatchVideoForBaseFill()
    {
        SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.ShowRewardedVideoButtonClicked("auto_fill_base");
    }

    /// <summary>
    /// Adds the idle manager's flat earning amount, truncated to int, to every earner of the page
    /// at currentBaseIndex.
    /// </summary>
    public void AutoFillSingleBase()
    {
        for (int i = 0; i < baseUISpawnObjs[currentBaseIndex].baseRef.allIdleEarners.Count; i++)
        {
            baseUISpawnObjs[currentBaseIndex].baseRef.allIdleEarners[i].AddEarn((int)metaMapMan.idleMan.flatEarningAmount, true);
        }
    }

    /// <summary>
    /// Shows the platform leaderboard whose ID is the tile's cityBaseID.
    /// </summary>
    public void OpenLeaderboards()
    {
        SpeedwayGameManager.Instance.apisdkMan.socialHandler.ShowLeaderboard(currentCityRef.cityBaseID);
    }

    public void CloseCity()
    {
        metaMapMan.mapUIMan.CloseCityUI();
    }

    /// <summary>
    /// The dock upgrade and dock unlock buttons both call PurchaseUpgrade on the selected base
    /// page.
    /// </summary>
    public void PurchaseDockUpgrade()
    {
        currentBaseUI.PurchaseUpgrade();
    }

    public void PurchaseDockUnlock()
    {
        currentBaseUI.PurchaseUpgrade();
    }

    /// <summary>
    /// Colours purchase text: the RGB colour (241, 3, 10) when the cost exceeds the player's
    /// balance, white otherwise. This applies to the unlock text of elements 4 and 5 on every page,
    /// and to the selected page's upgrade text.
    /// </summary>
    public void UpdateButtonText()
    {
        Color32 transColor = new Color32(241, 3, 10, 255);

        // int.Parse throws if the constant is missing or not an integer.
        int maxbaseLevels = int.Parse(StickJsonData.Constants.Get("max_base_levels").Value);

        for (int i = 0; i < baseUISpawnObjs.Count; i++)
        {
            // The idle-earn rows are fetched by an ID derived from max_base_levels. With a value
            // of 10, element 4 reads row 40 and element 5 reads row 50. Each row's cost is
            // compared against the currency of that row's type.
            ResourceIdleEarnData data = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(maxbaseLevels * 4);
            baseUISpawnObjs[i].baseConUIElements[4].unlockButtonText.color = data.UpgradeCost > SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(data.CurrencyType) ? transColor : Color.white;

            data = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(maxbaseLevels * 5);
            if (data.UpgradeCost > SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(data.CurrencyType))
            {
                baseUISpawnObjs[i].baseConUIElements[5].unlockButtonText.color = transColor;
                // continue skips the white reset for element 5 only. Element 4 was already
                // coloured by the conditional above.
                continue;
            }
            baseUISpawnObjs[i].baseConUIElements[5].unlockButtonText.color = Color.white;
        }

        // The selected page's upgrade cost is always compared against soft currency, and then its
        // unlock text is refreshed.
        if (currentBaseUI != null)
        {
            if (SpeedwayGameManager.Instance.rewardsMan.softCurrencyVal < currentBaseUI.currentCost)
            {
                currentBaseUI.upgradeButtonText.color = transColor;
            }
            else
            {
                currentBaseUI.upgradeButtonText.color = Color.white;
            }

            currentBaseUI.UpdateUnlockText();
        }
    }

    /// <summary>
    /// Toggles the box-slots-full warning, which ActivateCityUI always leaves closed.
    /// </summary>
    public void OpenCloseFullBoxWarning()
    {
        if (slotsFullWarningObj.activeSelf)
        {
            slotsFullWarningObj.SetActive(false);
        }
        else
        {
            slotsFullWarningObj.SetActive(true);
        }
    }

    /// <summary>
    /// Lays out the countdown for a special event that is not yet unlocked. It depends on seCatRef,
    /// which ActivateCityUI sets before calling it.
    /// </summary>
    void DetermineSpecialEventWaitingDisplay()
    {
        // A won current sprint (BestSprintResult 1) uses the personal-best-side panels. Any other
        // result uses the opponent-side panels.
        if (currentCityRef.currentSprint.BestSprintResult == 1)
        {
            sePendingPanel_opp.SetActive(false);
            sePendingPanel_opp_video.SetActive(false);

            TimeSpan timeSpan = seCatRef.SeAvailableTime - DateTime.Now;

            // In each format, the ad variant is shown when the category can be fast-tracked with
            // an ad, and the plain panel otherwise. Icons 1 to 4 map to Head_to_Head,
            // Elimination_Race, Revenge_Race and Special_Event_4, and the countdown is time until
            // the event is available.
            switch (currentCityRef.activeSpecialEvent.RaceFormat)
            {
                case RaceFormats.Head_to_Head:

                    if (seCatRef.CanFastTrackWithAd())
                    {
                        sePendingPanel_pb.SetActive(false);
                        sePendingPanel_pb_video.SetActive(true);
                        sePendingIcon_se1_pb_video.SetActive(true);
                        sePendingIcon_se2_pb_video.SetActive(false);
                        sePendingIcon_se3_pb_video.SetActive(false);
                        sePendingIcon_se4_pb_video.SetActive(false);

                        seWaitingTimeText_pb_video.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }
                    else
                    {
                        sePendingPanel_pb.SetActive(true);
                        sePendingPanel_pb_video.SetActive(false);
                        sePendingIcon_se1_pb.SetActive(true);
                        sePendingIcon_se2_pb.SetActive(false);
                        sePendingIcon_se3_pb.SetActive(false);
                        sePendingIcon_se4_pb.SetActive(false);

                        seWaitingTimeText_pb.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }

                    break;

                case RaceFormats.Elimination_Race:

                    if (seCatRef.CanFastTrackWithAd())
                    {
                        sePendingPanel_pb.SetActive(false);
                        sePendingPanel_pb_video.SetActive(true);
                        sePendingIcon_se1_pb_video.SetActive(false);
                        sePendingIcon_se2_pb_video.SetActive(true);
                        sePendingIcon_se3_pb_video.SetActive(false);
                        sePendingIcon_se4_pb_video.SetActive(false);

                        seWaitingTimeText_pb_video.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }
                    else
                    {
                        sePendingPanel_pb.SetActive(true);
                        sePendingPanel_pb_video.SetActive(false);
                        sePendingIcon_se1_pb.SetActive(false);
                        sePendingIcon_se2_pb.SetActive(true);
                        sePendingIcon_se3_pb.SetActive(false);
                        sePendingIcon_se4_pb.SetActive(false);

                        seWaitingTimeText_pb.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }

                    break;

                case RaceFormats.Revenge_Race:

                    if (seCatRef.CanFastTrackWithAd())
                    {
                        sePendingPanel_pb.SetActive(false);
                        sePendingPanel_pb_video.SetActive(true);
                        sePendingIcon_se1_pb_video.SetActive(false);
                        sePendingIcon_se2_pb_video.SetActive(false);
                        sePendingIcon_se3_pb_video.SetActive(true);
                        sePendingIcon_se4_pb_video.SetActive(false);

                        seWaitingTimeText_pb_video.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }
                    else
                    {
                        sePendingPanel_pb.SetActive(true);
                        sePendingPanel_pb_video.SetActive(false);
                        sePendingIcon_se1_pb.SetActive(false);
                        sePendingIcon_se2_pb.SetActive(false);
                        sePendingIcon_se3_pb.SetActive(true);
                        sePendingIcon_se4_pb.SetActive(false);

                        seWaitingTimeText_pb.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }

                    break;

                case RaceFormats.Special_Event_4:

                    if (seCatRef.CanFastTrackWithAd())
                    {
                        sePendingPanel_pb.SetActive(false);
                        sePendingPanel_pb_video.SetActive(true);
                        sePendingIcon_se1_pb_video.SetActive(false);
                        sePendingIcon_se2_pb_video.SetActive(false);
                        sePendingIcon_se3_pb_video.SetActive(false);
                        sePendingIcon_se4_pb_video.SetActive(true);

                        seWaitingTimeText_pb_video.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }
                    else
                    {
                        sePendingPanel_pb.SetActive(true);
                        sePendingPanel_pb_video.SetActive(false);
                        sePendingIcon_se1_pb.SetActive(false);
                        sePendingIcon_se2_pb.SetActive(false);
                        sePendingIcon_se3_pb.SetActive(false);
                        sePendingIcon_se4_pb.SetActive(true);

                        seWaitingTimeText_pb.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }

                    break;
            }
        }
        else
        {
            // The opponent-side plain panel is switched on as a default, and each format case then
            // chooses between the plain and ad panels.
            sePendingPanel_opp.SetActive(true);
            sePendingPanel_pb.SetActive(false);

            TimeSpan timeSpan = seCatRef.SeAvailableTime - DateTime.Now;

            switch (currentCityRef.activeSpecialEvent.RaceFormat)
            {
                case RaceFormats.Head_to_Head:

                    if (seCatRef.CanFastTrackWithAd())
                    {
                        sePendingPanel_opp.SetActive(false);
                        sePendingPanel_opp_video.SetActive(true);
                        sePendingIcon_se1_opp_video.SetActive(true);
                        sePendingIcon_se2_opp_video.SetActive(false);
                        sePendingIcon_se3_opp_video.SetActive(false);
                        sePendingIcon_se4_opp_video.SetActive(false);

                        seWaitingTimeText_opp_video.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }
                    else
                    {
                        sePendingPanel_opp.SetActive(true);
                        sePendingPanel_opp_video.SetActive(false);
                        sePendingIcon_se1_opp.SetActive(true);
                        sePendingIcon_se2_opp.SetActive(false);
                        sePendingIcon_se3_opp.SetActive(false);
                        sePendingIcon_se4_opp.SetActive(false);

                        seWaitingTimeText_opp.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }

                    break;

                case RaceFormats.Elimination_Race:

                    if (seCatRef.CanFastTrackWithAd())
                    {
                        sePendingPanel_opp.SetActive(false);
                        sePendingPanel_opp_video.SetActive(true);
                        sePendingIcon_se1_opp_video.SetActive(false);
                        sePendingIcon_se2_opp_video.SetActive(true);
                        sePendingIcon_se3_opp_video.SetActive(false);
                        sePendingIcon_se4_opp_video.SetActive(false);

                        seWaitingTimeText_opp_video.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }
                    else
                    {
                        sePendingPanel_opp.SetActive(true);
                        sePendingPanel_opp_video.SetActive(false);
                        sePendingIcon_se1_opp.SetActive(false);
                        sePendingIcon_se2_opp.SetActive(true);
                        sePendingIcon_se3_opp.SetActive(false);
                        sePendingIcon_se4_opp.SetActive(false);

                        seWaitingTimeText_opp.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }

                    break;

                case RaceFormats.Revenge_Race:

                    if (seCatRef.CanFastTrackWithAd())
                    {
                        sePendingPanel_opp.SetActive(false);
                        sePendingPanel_opp_video.SetActive(true);
                        sePendingIcon_se1_opp_video.SetActive(false);
                        sePendingIcon_se2_opp_video.SetActive(false);
                        sePendingIcon_se3_opp_video.SetActive(true);
                        sePendingIcon_se4_opp_video.SetActive(false);

                        seWaitingTimeText_opp_video.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }
                    else
                    {
                        sePendingPanel_opp.SetActive(true);
                        sePendingPanel_opp_video.SetActive(false);
                        sePendingIcon_se1_opp.SetActive(false);
                        sePendingIcon_se2_opp.SetActive(false);
                        sePendingIcon_se3_opp.SetActive(true);
                        sePendingIcon_se4_opp.SetActive(false);

                        seWaitingTimeText_opp.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }

                    break;

                case RaceFormats.Special_Event_4:

                    if (seCatRef.CanFastTrackWithAd())
                    {
                        sePendingPanel_opp.SetActive(false);
                        sePendingPanel_opp_video.SetActive(true);
                        sePendingIcon_se1_opp_video.SetActive(false);
                        sePendingIcon_se2_opp_video.SetActive(false);
                        sePendingIcon_se3_opp_video.SetActive(false);
                        sePendingIcon_se4_opp_video.SetActive(true);

                        seWaitingTimeText_opp_video.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }
                    else
                    {
                        sePendingPanel_opp.SetActive(true);
                        sePendingPanel_opp_video.SetActive(false);
                        sePendingIcon_se1_opp.SetActive(false);
                        sePendingIcon_se2_opp.SetActive(false);
                        sePendingIcon_se3_opp.SetActive(false);
                        sePendingIcon_se4_opp.SetActive(true);

                        seWaitingTimeText_opp.text = SpeedwayTime.SecondsToHMSString((int)timeSpan.TotalSeconds);
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Asks the helper panel to check its entry for the "city" screen ID.
    /// </summary>
    public void PromptFastTrackPopup()
    {
        metaMapMan.mapUIMan.helperPanel.CheckHelperForActivatedScreen("city");
    }
}
