/*
 * Runs the map-side tutorial as a linear series of OnBoardingProgress steps, whose current value
 * is held by SpeedwayGameManager's onboarding manager, and then as a chain of extra
 * OnBoardingSection objects. DoOnBoardingStepStuff sets up the current step: it locks map input,
 * shows that step's tutorial objects and applies camera, menu and click limits for the step.
 * FinishOnBoardingStepStuff tears the step down and usually advances, which re-enters
 * DoOnBoardingStepStuff for the next step. The Check* hooks finish a step only when the stored
 * progress is the step waiting for that action, and they forward the action to any active section.
 * SetupMapOnBoarding must run first, because it caches the map managers and sets the inOnBoarding
 * flag that every step method checks.
 */
using NaughtyAttributes;
using static RemoteConfig;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnBoardingMapManager : MonoBehaviour
{
    /// <summary>
    /// Local copy of the persistent onboarding flag. SetupMapOnBoarding sets it, and it is cleared
    /// only when Final_Map_Appearance finishes. MoveOnBoardingForwardOne, SetOnBoardingToState,
    /// DoOnBoardingStepStuff and FinishOnBoardingStepStuff all do nothing while it is false.
    /// </summary>
    public bool inOnBoarding = false;
    //========================================================================Listed tutorial objects for On Boarding
    [Header("On Boarding Screen Objects")]
    public List<OnBoardingTutorialObjects> tutorialObjects = new List<OnBoardingTutorialObjects>();

    /// <summary>
    /// mapUIMan can be set in the inspector, but SetupMapOnBoarding overwrites it with the
    /// MetaMapManager's own reference, so an inspector value is replaced at setup.
    /// </summary>
    [Header("Map References")]
    public MetaMapUIManager mapUIMan;
    [Header("Profile Popup")]
    public TextMeshProUGUI playerNameText = null;
    public TextMeshProUGUI playerNumText = null;
    /// <summary>
    /// Filled when Player_Profile_Setup starts, with the flag sprite looked up from the profile's
    /// country code.
    /// </summary>
    public Image playerFlag = null;
    /// <summary>
    /// When Player_Profile_Setup starts, shows the driver whose VehicleSkinID matches the profile's
    /// current vehicle skin, at DriverPositions.City.
    /// </summary>
    public DriverUIElement driverAni = null;
    [Header("Edit grid indicators")]
    public GameObject tileIndicatorPREFAB = null;
    /// <summary>
    /// Indicator instance spawned under the MetaMapManager's transform when Edit_Mode_1,
    /// Edit_Mode_2b or Edit_Mode_3 starts, and destroyed when that same step finishes.
    /// </summary>
    private GameObject tileIndicatorObj = null;
    /// <summary>
    /// Cached by SetupMapOnBoarding and null until then, so that method has to run before any step
    /// is set up or finished.
    /// </summary>
    private MetaMapManager metaMapMan;
    /// <summary>
    /// Gate for FinishOnBoardingStepStuff. DoOnBoardingStepStuff lowers it and AllowStepOnDelay
    /// raises it after stepMinDelayTime. Hooks that finish a step raise it themselves, so their
    /// finish goes through at once.
    /// </summary>
    private bool canProgressStep;
    /// <summary>
    /// Indicator positions for Edit_Mode_1 (which uses the 2a value), Edit_Mode_2b and Edit_Mode_3.
    /// Each step's camera move uses the same x and z; for example, the 2a position (-1, 0.05, 6)
    /// pairs with MoveToVectorLocation(-1, 6, ...).
    /// </summary>
    public Vector3 editMode_2a_indicatorPos =  new Vector3(-1, 0.05f, 6);
    public Vector3 editMode_2b_indicatorPos =  new Vector3(0, 0.05f, 8);
    public Vector3 editMode_3_indicatorPos =  new Vector3(4, 0.05f, 8);

    /// <summary>
    /// Caches MetaMapManager.Instance and its UI manager. Only when the persistent onboarding flag
    /// is set does it turn on inOnBoarding and switch off every step object and after-step object
    /// in tutorialObjects, so that each one appears only when its step enables it. When the flag is
    /// false, inOnBoarding keeps its current value and the tutorial objects are left as they are.
    /// </summary>
    public void SetupMapOnBoarding()
    {
        metaMapMan = MetaMapManager.Instance;
        mapUIMan = this.metaMapMan.mapUIMan;

        //=======================================================================Set up in Progress OnBoarding which are active or not
        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm == true)
        {
            this.inOnBoarding = true;

            for (int i = 0; i < this.tutorialObjects.Count; i++)
            {
                // Null objects are skipped, so an entry may hold only a step object or only an
                // after-step object.
                if (this.tutorialObjects[i].objForStep != null)
                {
                    this.tutorialObjects[i].objForStep.SetActive(false);
                }

                if (this.tutorialObjects[i].objAfterStep != null)
                {
                    this.tutorialObjects[i].objAfterStep.SetActive(false);
                }
            }
        }
    }

    //========================================================================Move to next On Boarding step
    public void MoveOnBoardingForwardOne()
    {
        // The persistent state advances first, so the DoOnBoardingStepStuff call below reads the
        // new step. This is how one step's finish chains straight into the next step's setup.
        if (this.inOnBoarding == true)
        {
            SpeedwayGameManager.Instance.onBoardingMan.MoveOnBoardingForwardOne();

            DoOnBoardingStepStuff(false);
        }
    }

    /// <summary>
    /// stateNum is cast straight to the enum, so it must be an OnBoardingProgress value. Callers
    /// pass, for example, (int)OnBoardingProgress.First_Map_Appearance. Unlike
    /// MoveOnBoardingForwardOne, this jumps to the given step instead of moving one forward.
    /// </summary>
    public void SetOnBoardingToState(int stateNum)
    {
        if (this.inOnBoarding == true)
        {
            SpeedwayGameManager.Instance.onBoardingMan.UpdateOnBoardingState((OnBoardingProgress)stateNum);

            DoOnBoardingStepStuff(false);
        }
    }

    //========================================================================DO on Boarding step actions
    public void DoOnBoardingStepStuff(bool fromLoad)
    {
        // Sets up the step stored in progressOB_perm. Cases that finish at once or call
        // MoveOnBoardingForwardOne re-enter this method for the next step, and the outer call then
        // resumes below the switch with its own local step value.
        if (this.inOnBoarding == true)
        {
            // Cancels any DoStepOnDelay or AllowStepOnDelay still pending from the last setup, so
            // a delayed show or flag raise for an old step cannot land in the new one.
            this.StopAllCoroutines();

            // Read once; nested calls in the switch can change the stored progress, but this local
            // keeps the step this call started with. The subtraction below is enum arithmetic: it
            // picks the member whose underlying value is one lower. That is the previous step only
            // where the values run consecutively, and at the lowest value no entry matches, so
            // nothing changes.
            OnBoardingProgress progressOnBoarding = SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm;

            //=============================================================Turn off objects for last On Boarding step
            SetActiveForStepEnd(progressOnBoarding - 1, false);

            //=============================================================Turn on objects for current On Boarding step
            SetActiveForStep(progressOnBoarding, true);

            //=============================================================Prevent box slot clicks during onboarding
            mapUIMan.mainMenuPanel.boxSlotUI.BoxSlotsInteractive(false);

            //=============================================================Lock (turn off) Camera, base clicking, box unlocking/opening prompts
            metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(false);

            // Both currency buttons stay locked through every step until Final_Map_Appearance
            // turns them back on.
            metaMapMan.metaRewardsUI.hardCurrencyButton.interactable = false;
            metaMapMan.metaRewardsUI.softCurrencyButton.interactable = false;

            // Only EnableAllButtons in Final_Map_Appearance undoes this. Steps that need the edit
            // button set editModeButton.interactable again after this point.
            mapUIMan.mainMenuPanel.DisableAllButtons();

            // Base clicks start off in every step. Cases that need a city tapped turn them back on
            // and name the one base id allowed.
            metaMapMan.baseClickHandler.canClickOnBase = false;

            //=============================================================Step needs a progress event to move/finish step
            this.canProgressStep = false;

            //=============================================================Do EACH steps, some need delays to properly animate
            switch (progressOnBoarding)
            {
                // Pass-through step: it advances at once, so the next step's setup runs inside
                // this call.
                case OnBoardingProgress.Loading_Complete:
                    MoveOnBoardingForwardOne();
                    break;
                // Hides the main menu panel so that only the profile popup objects for this step
                // are shown.
                case OnBoardingProgress.Player_Profile_Setup:
                    mapUIMan.mainMenuPanel.gameObject.SetActive(false);
                    this.playerFlag.sprite = SpeedwayGameManager.Instance.sprintPlayerProfile.flagDataRef.GetFlagSpriteForID(SpeedwayGameManager.Instance.sprintPlayerProfile.playerCountryCode);
                    this.driverAni.DisplayDriverUI(StickJsonData.Drivers.GetData<ResourceDriverData>((x) => x.VehicleSkinID == SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID), DriverPositions.City);
                    break;
                // Also a pass-through step that moves straight on.
                case OnBoardingProgress.Second_Race_Finish_Win:
                    MoveOnBoardingForwardOne();
                    break;
                // First map view: the sectors are shown through CheatUpdateAllSectors(true), and
                // the camera is set up before base clicks are limited to c_sc_1. CheckCityClicked
                // finishes this step.
                case OnBoardingProgress.First_Map_Appearance:
                    mapUIMan.OpenMainMenu(true, false, false);
                    metaMapMan.sectorHandler.CheatUpdateAllSectors(true);

                    // Offsets the camera by (7, 0, 15) from where it is, so the move to (-2, 5) on
                    // the next line starts from that offset spot.
                    metaMapMan.metaCam.transform.position = metaMapMan.metaCam.transform.position + new Vector3(7, 0, 15);

                    metaMapMan.metaCam.MoveToVectorLocation(-2, 5, 5f);

                    // Names c_sc_1 in the handler's single-city field and turns base clicks back
                    // on after the lock above.
                    metaMapMan.baseClickHandler.cityBaseIDForOnlyAvailableCityToClickOn = "c_sc_1";
                    metaMapMan.baseClickHandler.canClickOnBase = true;

                    // Hides both the main and the constant panels, leaving only the map and the
                    // tutorial objects.
                    mapUIMan.mainMenuPanel.DisableUIScreen();
                    mapUIMan.constantPanel.DisableUIScreen();
                    mapUIMan.constantPanel.gameObject.SetActive(false);
                    break;
                // Opens c_sc_1's base UI directly and hides every back button so the city view
                // cannot be left. Only Final_Map_Appearance shows the back buttons again.
                case OnBoardingProgress.Focused_On_Level_1a:
                    metaMapMan.baseClickHandler.canClickOnBase = true;
                    metaMapMan.baseClickHandler.ActivateBase(metaMapMan.metaTileBuilder.GetCityWithID("c_sc_1"), false);

                    //--------------------------------------------------------------------Remove Back button
                    for (int i = 0; i < mapUIMan.cityUIPanel.backButtons.Length; i++)
                    {
                        mapUIMan.cityUIPanel.backButtons[i].SetActive(false);
                    }

                    break;
                // Focused_On_Level_1b and Focused_On_Level_1c need no setup. They end in
                // FinishOnBoardingStepStuff, where the 1c case starts the race through RaceCity.
                case OnBoardingProgress.Focused_On_Level_1b:

                    break;
                case OnBoardingProgress.Focused_On_Level_1c:

                    break;
                // While a race plays the method returns here. That skips the camera call and
                // AllowStepOnDelay below, so canProgressStep stays false and a bare
                // FinishOnBoardingStepStuff call does nothing. The pro, elite and level 2 rookie
                // race steps behave the same way.
                case OnBoardingProgress.Playing_Level_1_rookie:
                    return;
                // Advances at once. The nested setup lowers canProgressStep again right after this
                // line raises it.
                case OnBoardingProgress.Finished_Level_1_rookie:
                    this.canProgressStep = true;

                    MoveOnBoardingForwardOne();
                    break;
                // Switches the sectors from the CheatUpdateAllSectors view used in
                // First_Map_Appearance back to UpdateSectors. Then it sets up sprint 1, brings the
                // map back to c_sc_1 and limits clicks to that city for CheckCityClicked.
                case OnBoardingProgress.Second_Map_Appearance:
                    metaMapMan.sectorHandler.CheatUpdateAllSectors(false);
                    metaMapMan.sectorHandler.UpdateSectors(true);

                    mapUIMan.OpenMainMenu(false, false, false);
                    SpeedwayGameManager.Instance.eventsMan.SetupCurrentSprint(1);

                    //--------------------------------------------------------------------Move to Level 1
                    metaMapMan.metaCam.MoveToVectorLocation(-2, 5, .75f);

                    metaMapMan.ReturnFromGameScene("c_sc_1", true);

                    mapUIMan.mainMenuPanel.DisableUIScreen();

                    metaMapMan.baseClickHandler.canClickOnBase = false;
                    metaMapMan.baseClickHandler.cityBaseIDForOnlyAvailableCityToClickOn = "c_sc_1";
                    metaMapMan.baseClickHandler.canClickOnBase = true;
                    break;
                // ClearPassedData runs before c_sc_1 is reopened. The step objects are hidden
                // here, and DoStepOnDelay shows them three seconds later unless the next setup
                // cancels it first.
                case OnBoardingProgress.Focused_On_Level_1_pro:
                    SpeedwayGameManager.Instance.eventsMan.ClearPassedData();

                    metaMapMan.baseClickHandler.canClickOnBase = true;
                    metaMapMan.baseClickHandler.ActivateBase(metaMapMan.metaTileBuilder.GetCityWithID("c_sc_1"), true);

                    //--------------------------------------------------------------------Remove Back button
                    for (int i = 0; i < mapUIMan.cityUIPanel.backButtons.Length; i++)
                    {
                        mapUIMan.cityUIPanel.backButtons[i].SetActive(false);
                    }

                    SetActiveForStep(progressOnBoarding, false); 

                    StartCoroutine(DoStepOnDelay(progressOnBoarding));
                    break;
                case OnBoardingProgress.Playing_Level_1_pro:
                    return;
                case OnBoardingProgress.Finished_Level_1_pro:
                    MoveOnBoardingForwardOne();
                    break;
                // After the second race: sets up sprint 2 and returns to c_sc_1. Base clicks stay
                // off and only the box slots are usable, so CheckBoxPreview and CheckBoxUnlocking
                // drive this step.
                case OnBoardingProgress.Third_Map_Appearance:


                    mapUIMan.OpenMainMenu(false, false, false);
                    SpeedwayGameManager.Instance.eventsMan.SetupCurrentSprint(2);

                    metaMapMan.ReturnFromGameScene("c_sc_1", true);

                    //======================================================================Garauntee don't move before others finish
                    metaMapMan.baseClickHandler.canClickOnBase = false;

                    mapUIMan.mainMenuPanel.boxSlotUI.BoxSlotsInteractive(true);
                    break;
                // If box slot 0 is already ready to open, the wait is skipped and the step
                // finishes at once. Otherwise the unlocking popup starts, box slots stay locked,
                // and CheckBoxReadyToOpen finishes the step later.
                case OnBoardingProgress.Box_Unlock_Waiting:
                    if (
                            SpeedwayGameManager.Instance.rewardsMan.boxSlots[0].readyToOpen == true
                        )
                    {
                        this.canProgressStep = true;
                        FinishOnBoardingStepStuff();
                    }
                    else
                    {
                        mapUIMan.mainMenuPanel.boxSlotUI.boxPopup.BeginUnlockingPopup();

                        mapUIMan.OpenMainMenu(false, false, false);
                        //======================================================================Only main map box can be tapped for free gacha
                        mapUIMan.mainMenuPanel.boxSlotUI.BoxSlotsInteractive(false);
                    }
                    break;
                // Unlocks the box slots so the ready box can be opened. CheckGachaStep then
                // finishes this step.
                case OnBoardingProgress.Box_Unlock_Ready_To_Open:

                    mapUIMan.OpenMainMenu(false, false, false);
                    mapUIMan.mainMenuPanel.boxSlotUI.BoxSlotsInteractive(true);
                    break;

                // The four gacha steps need no setup. Each CheckGachaStep call finishes one of 1a
                // to 1c, and CheckGachaClosed finishes the summary.
                case OnBoardingProgress.Gacha_Opened_1a:

                    break;

                case OnBoardingProgress.Gacha_Opened_1b:

                    break;
                case OnBoardingProgress.Gacha_Opened_1c:

                    break;

                case OnBoardingProgress.Gacha_Opened_1_summary:

                    break;
                // Re-enables only the edit mode button after DisableAllButtons.
                // CheckEditModeEntered finishes this step.
                case OnBoardingProgress.Box_Earned_To_Edit:
                    mapUIMan.OpenMainMenu(false, false, false);

                    mapUIMan.mainMenuPanel.editModeButton.interactable = true;
                    break;
                case OnBoardingProgress.Edit_Mode_1:
                    // Spawns the indicator, turns the edit panel buttons off and stops tile
                    // grabbing. CheckEditSaved finishes the step, and that finish destroys this
                    // instance.
                    this.tileIndicatorObj = Instantiate(tileIndicatorPREFAB, metaMapMan.transform);
                    this.tileIndicatorObj.SetActive(true);

                    this.tileIndicatorObj.transform.position = this.editMode_2a_indicatorPos;

                    this.mapUIMan.editUIPanel.TurnButtonsOff();

                    metaMapMan.metaCam.MoveToVectorLocation(-1, 6, .75f);

                    //=============================Remove camera restrictions for map
                    metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(false);

                    //=======================================================disable interaction when panning
                    metaMapMan.playerClicker.canGrabTilesOnMap = false;
                    
                    break;
                case OnBoardingProgress.Level_Up_2:

                    break;

                // Limits clicks to base b_1 and shows the rewards UI. CheckCityClicked finishes
                // this step.
                case OnBoardingProgress.Base_Unlocked_1:
                    metaMapMan.baseClickHandler.canClickOnBase = true;
                    metaMapMan.baseClickHandler.cityBaseIDForOnlyAvailableCityToClickOn = "b_1";

                    mapUIMan.OpenMainMenu(true, false, false);
                    metaMapMan.metaRewardsUI.ShowRewardsUI();

                    metaMapMan.metaCam.MoveToVectorLocation(1, 6, .75f);

                    break;
                // Opens b_1's base UI directly, with clicks limited to that base, and hides the
                // back buttons.
                case OnBoardingProgress.Focused_On_Base_2:
                    metaMapMan.baseClickHandler.canClickOnBase = true;
                    metaMapMan.baseClickHandler.cityBaseIDForOnlyAvailableCityToClickOn = "b_1";
                    metaMapMan.baseClickHandler.ActivateBase(metaMapMan.metaTileBuilder.GetCityWithID("b_1"), false);

                    //--------------------------------------------------------------------Remove Back button
                    for (int i = 0; i < mapUIMan.cityUIPanel.backButtons.Length; i++)
                    {
                        mapUIMan.cityUIPanel.backButtons[i].SetActive(false);
                    }
                    break;
                //tap clicked and grid activated, move to step
                case OnBoardingProgress.Upgrade_Base_1:

                    break;

                case OnBoardingProgress.Upgrade_Base_2:
                    // Opens the upgrade panel of the first construction element of the first base
                    // UI. Both arrays must have an entry at index 0.
                    mapUIMan.cityUIPanel.BaseUIOBJ[0].baseConUIElements[0].OpenUpgradePanel();
                    //upgrade UI panel opened, move to step

                    break;

                // If a base UI is still open, the dock upgrade is bought here. Otherwise the step
                // finishes at once.
                case OnBoardingProgress.Return_To_Map_3a3b:

                    if (mapUIMan.cityUIPanel.currentBaseUI != null)
                    {
                        //upgrade purchased, move to step
                        mapUIMan.cityUIPanel.PurchaseDockUpgrade();

                    }
                    else
                    {
                        this.canProgressStep = true;
                        FinishOnBoardingStepStuff();
                    }
                    break;
                // Reopens the main menu with the edit button enabled and moves the camera back
                // over c_sc_1.
                case OnBoardingProgress.Map_Appearance_3b:

                    mapUIMan.OpenMainMenu(true, false, false);

                    mapUIMan.mainMenuPanel.editModeButton.interactable = true;

                    metaMapMan.metaCam.MoveToVectorLocation(-2, 5, .75f);
                    break;

                // Same setup as Focused_On_Level_1_pro, with c_sc_1 also named as the only
                // clickable base. The step objects appear after DoStepOnDelay's three seconds.
                case OnBoardingProgress.Focused_On_Level_1_elite:
                    SpeedwayGameManager.Instance.eventsMan.ClearPassedData();

                    metaMapMan.baseClickHandler.canClickOnBase = true;
                    metaMapMan.baseClickHandler.cityBaseIDForOnlyAvailableCityToClickOn = "c_sc_1";
                    metaMapMan.baseClickHandler.ActivateBase(metaMapMan.metaTileBuilder.GetCityWithID("c_sc_1"), true);

                    //--------------------------------------------------------------------Remove Back button
                    for (int i = 0; i < mapUIMan.cityUIPanel.backButtons.Length; i++)
                    {
                        mapUIMan.cityUIPanel.backButtons[i].SetActive(false);
                    }

                    SetActiveForStep(progressOnBoarding, false);

                    StartCoroutine(DoStepOnDelay(progressOnBoarding));
                    break;
                case OnBoardingProgress.Playing_Level_1_elite:
                    return;
                case OnBoardingProgress.Finished_Level_1_elite:
                    MoveOnBoardingForwardOne();
                    break;
                // After the elite race: sets up sprint 3 and returns to c_sc_1. Base clicks stay
                // off and the box slots are opened up for the box steps that follow.
                case OnBoardingProgress.Fourth_Map_Appearance:


                    mapUIMan.OpenMainMenu(false, false, false);
                    SpeedwayGameManager.Instance.eventsMan.SetupCurrentSprint(3);

                    metaMapMan.ReturnFromGameScene("c_sc_1", true);

                    metaMapMan.baseClickHandler.canClickOnBase = false;

                    mapUIMan.mainMenuPanel.boxSlotUI.BoxSlotsInteractive(true);
                    break;
                // Starts the unlocking popup while the box slots stay locked and the edit button
                // is enabled. CheckEditModeEntered finishes this step.
                case OnBoardingProgress.Fourth_Map_Appearance_box:

                    mapUIMan.OpenMainMenu(false, false, false);

                    mapUIMan.mainMenuPanel.boxSlotUI.boxPopup.BeginUnlockingPopup();

                    mapUIMan.OpenMainMenu(false, false, false);
                    mapUIMan.mainMenuPanel.boxSlotUI.BoxSlotsInteractive(false);

                    mapUIMan.mainMenuPanel.editModeButton.interactable = true;
                    break;
                case OnBoardingProgress.Edit_Mode_2b:
                    // Same indicator, button and camera setup as Edit_Mode_1, placed at
                    // editMode_2b_indicatorPos.
                    this.tileIndicatorObj = Instantiate(tileIndicatorPREFAB, metaMapMan.transform);
                    this.tileIndicatorObj.SetActive(true);

                    this.tileIndicatorObj.transform.position = this.editMode_2b_indicatorPos;

                    this.mapUIMan.editUIPanel.TurnButtonsOff();

                    metaMapMan.metaCam.MoveToVectorLocation(0, 8, .75f);

                    //=============================Remove camera restrictions for map
                    metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(false);

                    //=======================================================disable interaction when panning
                    metaMapMan.playerClicker.canGrabTilesOnMap = false;
                    break;
                // Limits base clicks to c_st_13 for CheckCityClicked, with the camera moved to
                // (-1, 9) and the rewards UI shown.
                case OnBoardingProgress.Level_2_Unlocked:

                    mapUIMan.OpenMainMenu(true, false, false);
                    metaMapMan.metaCam.MoveToVectorLocation(-1, 9, .75f);

                    metaMapMan.metaRewardsUI.ShowRewardsUI();

                    metaMapMan.baseClickHandler.cityBaseIDForOnlyAvailableCityToClickOn = "c_st_13";

                    metaMapMan.baseClickHandler.canClickOnBase = true;
                    break;
                // Opens c_st_13's base UI directly and hides the back buttons; the race starts
                // when this step finishes.
                case OnBoardingProgress.Focused_On_Level_2:
                    metaMapMan.baseClickHandler.canClickOnBase = true;
                    metaMapMan.baseClickHandler.cityBaseIDForOnlyAvailableCityToClickOn = "c_st_13";
                    metaMapMan.baseClickHandler.ActivateBase(metaMapMan.metaTileBuilder.GetCityWithID("c_st_13"), false);

                    //--------------------------------------------------------------------Remove Back button
                    for (int i = 0; i < mapUIMan.cityUIPanel.backButtons.Length; i++)
                    {
                        mapUIMan.cityUIPanel.backButtons[i].SetActive(false);
                    }
                    break;
                case OnBoardingProgress.Playing_Level_2_rookie:
                    return;
                case OnBoardingProgress.Finished_Level_2_rookie:
                    MoveOnBoardingForwardOne();
                    break;
                // Returns from the level 2 race with sprint 127 set up, but allows clicks only on
                // b_1. Three seconds later DoStepOnDelay shows the step objects and fills all idle
                // bases.
                case OnBoardingProgress.Fifth_Map_Appearance:
                    mapUIMan.OpenMainMenu(false, false, false);
                    metaMapMan.metaCam.MoveToVectorLocation(-1, 9, .75f);

                    SpeedwayGameManager.Instance.eventsMan.SetupCurrentSprint(127);

                    metaMapMan.ReturnFromGameScene("c_st_13", true);

                    metaMapMan.baseClickHandler.canClickOnBase = true;
                    metaMapMan.baseClickHandler.cityBaseIDForOnlyAvailableCityToClickOn = "b_1";

                    SetActiveForStep(progressOnBoarding, false); 

                    StartCoroutine(DoStepOnDelay(progressOnBoarding));
                    break;
                // Activates b_1's city base and hides the step objects. CheckGachaClosed shows
                // them again and raises canProgressStep; a later FinishOnBoardingStepStuff call
                // then advances.
                case OnBoardingProgress.Base_Collect:

                    metaMapMan.metaTileBuilder.GetCityWithID("b_1").ActivateCityBase(false);

                    SetActiveForStep(progressOnBoarding, false); 

                    break;

                // When not in A/B test group A, this step finishes at once. Group A waits here,
                // and the finish calls LocalNotificationManager.Setup through abNotification.
                case OnBoardingProgress.Bases_Noti_Req:

                    if (RemoteConfig.AbConfigData.IsTestGroupA() == false)
                    {
                        this.canProgressStep = true;
                        FinishOnBoardingStepStuff();
                    }
                    break;
                // Re-enables the edit button with the box slots locked and the rewards UI shown.
                // CheckEditModeEntered finishes this step.
                case OnBoardingProgress.Fifth_Map_Appearance_3b:
                    mapUIMan.OpenMainMenu(false, false, false);

                    mapUIMan.mainMenuPanel.editModeButton.interactable = true;
                    mapUIMan.mainMenuPanel.boxSlotUI.BoxSlotsInteractive(false);

                    metaMapMan.metaRewardsUI.ShowRewardsUI();

                    break;
                case OnBoardingProgress.Edit_Mode_3:
                    // Third indicator placement, at editMode_3_indicatorPos, with the same button,
                    // camera and tile-grab limits as the earlier edit steps.
                    this.tileIndicatorObj = Instantiate(tileIndicatorPREFAB, metaMapMan.transform);
                    this.tileIndicatorObj.SetActive(true);

                    this.tileIndicatorObj.transform.position = this.editMode_3_indicatorPos;

                    this.mapUIMan.editUIPanel.TurnButtonsOff();

                    metaMapMan.metaCam.MoveToVectorLocation(4, 8, .75f);

                    //=============================Remove camera restrictions for map
                    metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(false);
                    metaMapMan.playerClicker.canGrabTilesOnMap = false;
                    break;

                // Leaves the linear step flow. This step is recorded as saved progress, and
                // CheckForNextOBSection either sets up the next section or saves
                // OnBoarding_Completed.
                case OnBoardingProgress.Fifth_Map_Appearance_3c:
                    mapUIMan.OpenMainMenu(false, false, false);

                    SetActiveForStep(OnBoardingProgress.Fifth_Map_Appearance_3c, false);

                    //=======================================================Save OB state then run next OB section
                    SpeedwayGameManager.Instance.onBoardingMan.SaveOnBoardingProgress(OnBoardingProgress.Fifth_Map_Appearance_3c);
                    this.CheckForNextOBSection();
                    break;

                case OnBoardingProgress.Daily_Box_Open_3b:
                    // Opens the store and scrolls its content to the fixed anchored offset (0,
                    // 900).
                    mapUIMan.OpenStorePage();
                    mapUIMan.storePageV2Panel.contentParent.anchoredPosition = new Vector2(0f, 900f);
                    break;

                // Hides the step objects. CheckGachaStep shows them again only for gacha index 1.
                case OnBoardingProgress.Gacha_Opened_2a:
                    SetActiveForStep(progressOnBoarding, false);                    
                    break;

                // Opens the store, enables the edit button and asks for the Play_Wolf_Point
                // section through the manager's obMapMan. CheckMapEntered finishes this step.
                case OnBoardingProgress.Daily_Box_Finished:

                    mapUIMan.OpenStorePage();

                    mapUIMan.mainMenuPanel.editModeButton.interactable = true;
                    SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckForOBSection(ExtraOnBoardingSteps.Play_Wolf_Point);
                    break;
                // Closes the store and returns to the map. If a box slot is unlocking, the camera
                // moves to it. Otherwise the step finishes at once, and that finish fast-tracks or
                // opens the box in slot 0.
                case OnBoardingProgress.Map_Box_Fast_Track:

                    mapUIMan.CloseStorePage();

                    mapUIMan.OpenMainMenu(true, false, false);

                    if(SpeedwayGameManager.Instance.rewardsMan.CheckIfBoxSlotIsUnlocking() == true)
                    {
                        metaMapMan.metaCam.MoveToVectorLocation(4, 7, .75f);
                        metaMapMan.metaRewardsUI.ShowRewardsUI();
                    }
                    else
                    {
                        this.canProgressStep = true;
                        FinishOnBoardingStepStuff();
                    }
                    break;

                // Undoes the locks set at the top of this method: buttons, base clicks, currency
                // buttons, box slots, edit panel, tile grabbing and back buttons. It also clears
                // the single-city id set by earlier steps and sets up the daily notification.
                case OnBoardingProgress.Final_Map_Appearance:
                    mapUIMan.CloseStorePage();
                    mapUIMan.OpenMainMenu(false, false, false);

                    mapUIMan.mainMenuPanel.EnableAllButtons();
                    metaMapMan.baseClickHandler.canClickOnBase = true;

                    metaMapMan.metaRewardsUI.hardCurrencyButton.interactable = true;
                    metaMapMan.metaRewardsUI.softCurrencyButton.interactable = true;

                    metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(false);

                    metaMapMan.metaCam.MoveToVectorLocation(4, 7, .75f);

                    mapUIMan.mainMenuPanel.boxSlotUI.BoxSlotsInteractive(true);
                    mapUIMan.editUIPanel.TurnButtonsOn();
                    metaMapMan.baseClickHandler.cityBaseIDForOnlyAvailableCityToClickOn = string.Empty;
                    metaMapMan.playerClicker.canGrabTilesOnMap = true;
                    SpeedwayGameManager.Instance.rewardsMan.SetupDailyNotification();
                    //--------------------------------------------------------------------Restore Back button
                    for (int i = 0; i < mapUIMan.cityUIPanel.backButtons.Length; i++)
                    {
                        mapUIMan.cityUIPanel.backButtons[i].SetActive(true);
                    }
                    break;
                
                // Hands over to the section system, as Fifth_Map_Appearance_3c does.
                case OnBoardingProgress.OnBoarding_Completed:

                    this.CheckForNextOBSection();
                    break;
            }

            //========================Keep player from panning until completing onboarding
            if (progressOnBoarding < OnBoardingProgress.Open_Daily_Gacha)
            {
                // Steps whose enum value is below Open_Daily_Gacha get the camera call with false
                // once more, after their case. Steps at or past Open_Daily_Gacha keep whatever
                // their case set.
                metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(false);
            }

            // Starts the minimum-delay timer. Until stepMinDelayTime runs out (0.5 seconds by
            // default), only hooks that raise canProgressStep themselves can finish the step.
            // Cases that returned early never reach this line.
            StartCoroutine(AllowStepOnDelay());        
        }
    }

    /// <summary>
    /// Ends the stored step. It hides the step objects, shows the after-step objects, runs the
    /// case's exit action and in most cases advances, which sets up the next step. It returns at
    /// once unless both inOnBoarding and canProgressStep are true. The next step's setup lowers
    /// canProgressStep again, so a raised flag is used up once the step advances.
    /// </summary>
    public void FinishOnBoardingStepStuff()
    {
        if (this.inOnBoarding == true)
        {
            if (this.canProgressStep == false)
            {
                return;
            }

            OnBoardingProgress progressOnBoarding = SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm;


            //=============================================================Turn off objects for current On Boarding step
            SetActiveForStep(progressOnBoarding, false);

            //=============================================================Turn on objects for last On Boarding step
            SetActiveForStepEnd(progressOnBoarding, true);

            switch (progressOnBoarding)
            {
                case OnBoardingProgress.Loading_Complete:

                    break;
                case OnBoardingProgress.Player_Profile_Setup:
                    // abNotification sets up local notifications here only outside test group A.
                    // SetOnBoardingToState already runs the First_Map_Appearance setup, so the
                    // next call runs it a second time, and the second StopAllCoroutines cancels
                    // the first run's delay timer.
                    this.abNotification();
                    SpeedwayGameManager.Instance.sprintPlayerProfile.UpdatePlayerProfile(this.playerNameText.text, this.playerNumText.text, SpeedwayGameManager.Instance.sprintPlayerProfile.playerCountryCode);

                    SetOnBoardingToState((int)OnBoardingProgress.First_Map_Appearance);
                    DoOnBoardingStepStuff(false);
                    break;
                case OnBoardingProgress.First_Map_Appearance:
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Focused_On_Level_1a:
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Focused_On_Level_1b:
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Focused_On_Level_1c:
                    // RaceCity starts the race before the step advances. The same order is used
                    // for the pro, elite and level 2 races.
                    mapUIMan.cityUIPanel.RaceCity();
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Second_Map_Appearance:
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Focused_On_Level_1_pro:
                    mapUIMan.cityUIPanel.RaceCity();
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Finished_Level_1_pro:
                    mapUIMan.CloseCityUI();
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Third_Map_Appearance:

                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Box_Unlock_Waiting:
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Box_Unlock_Ready_To_Open:
                    MoveOnBoardingForwardOne();
                    break;

                case OnBoardingProgress.Gacha_Opened_1a:
                    MoveOnBoardingForwardOne();
                    break;

                case OnBoardingProgress.Gacha_Opened_1b:
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Gacha_Opened_1c:
                    MoveOnBoardingForwardOne();
                    break;

                case OnBoardingProgress.Gacha_Opened_1_summary:
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Box_Earned_To_Edit:
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Edit_Mode_1:

                    //=============================Remove edit indicator
                    Destroy(this.tileIndicatorObj);

                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Level_Up_2:

                    // Closes the level-up popup before the next step is set up.
                    metaMapMan.metaRewardsUI.CloseLevelupPopup();

                    MoveOnBoardingForwardOne();
                    break;

                case OnBoardingProgress.Base_Unlocked_1:
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Focused_On_Base_2:
                    MoveOnBoardingForwardOne();
                    break;
                //tap clicked and grid activated, move to step
                case OnBoardingProgress.Upgrade_Base_1:

                    MoveOnBoardingForwardOne();
                    break;

                case OnBoardingProgress.Upgrade_Base_2:
                    MoveOnBoardingForwardOne();
                    //upgrade UI panel opened, move to step

                    break;

                case OnBoardingProgress.Return_To_Map_3a3b:
                    MoveOnBoardingForwardOne();

                    break;
                case OnBoardingProgress.Map_Appearance_3b:
                    MoveOnBoardingForwardOne();
                    break;

                case OnBoardingProgress.Focused_On_Level_1_elite:
                    mapUIMan.cityUIPanel.RaceCity();
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Finished_Level_1_elite:
                    mapUIMan.CloseCityUI();

                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Fourth_Map_Appearance:

                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Fourth_Map_Appearance_box:
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Edit_Mode_2b:
                    //=============================Remove edit indicator
                    Destroy(this.tileIndicatorObj);

                    MoveOnBoardingForwardOne();

                    break;

                case OnBoardingProgress.Level_2_Unlocked:
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Focused_On_Level_2:
                    mapUIMan.cityUIPanel.RaceCity();
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Finished_Level_2_rookie:

                    mapUIMan.CloseCityUI();
                    MoveOnBoardingForwardOne();
                    break;

                case OnBoardingProgress.Fifth_Map_Appearance:
                    // Saves Bases_Noti_Req as the stored progress and then advances.
                    SpeedwayGameManager.Instance.onBoardingMan.SaveOnBoardingProgress(OnBoardingProgress.Bases_Noti_Req);

                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Base_Collect:
                    MoveOnBoardingForwardOne();
                    break;

                case OnBoardingProgress.Bases_Noti_Req:
                    // In test group A, abNotification sets up local notifications here. The idle
                    // notification timer is worked out before the city UI closes.
                    this.abNotification();
                    metaMapMan.idleMan.IdleEarnBasesInfo.CalculateFullTimerForNotifications();
                    mapUIMan.CloseCityUI();
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Fifth_Map_Appearance_3b:

                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Edit_Mode_3:
                    //=============================Remove edit indicator
                    Destroy(this.tileIndicatorObj);

                    MoveOnBoardingForwardOne();
                    break;

                case OnBoardingProgress.Fifth_Map_Appearance_3c:
                    MoveOnBoardingForwardOne();
                    break;

                case OnBoardingProgress.Daily_Box_Open_3b:
                    // Saves Map_Box_Fast_Track as progress and adds the daily gacha before
                    // advancing.
                    SpeedwayGameManager.Instance.onBoardingMan.SaveOnBoardingProgress(OnBoardingProgress.Map_Box_Fast_Track);
                    SpeedwayGameManager.Instance.rewardsMan.AddDailyGacha(true);
                    MoveOnBoardingForwardOne();
                    break;

                case OnBoardingProgress.Gacha_Opened_2a:

                    MoveOnBoardingForwardOne();
                    break;

                case OnBoardingProgress.Daily_Box_Finished:
                    MoveOnBoardingForwardOne();
                    break;
                case OnBoardingProgress.Map_Box_Fast_Track:
                    // This case does not advance. It fast-tracks box slot 0 if that box is not
                    // ready, and opens it otherwise. CheckGachaClosed advances once the gacha
                    // closes.
                    if (SpeedwayGameManager.Instance.rewardsMan.boxSlots[0].readyToOpen == false)
                    {
                        mapUIMan.mainMenuPanel.boxSlotUI.boxPopup.FastTrackOpeningBox();
                    }
                    else
                    {
                        mapUIMan.mainMenuPanel.boxSlotUI.allBoxSlots[0].OpenBox();
                    }
                    break;

                case OnBoardingProgress.Final_Map_Appearance:


                    
                    //=============================Remove camera restrictions for map
                    metaMapMan.metaCam.DisableCameraMover_HardMode_SetActive(true);

                    // Cleared before calling the onboarding manager's advance directly, so this
                    // class sets up no further step. This class's own MoveOnBoardingForwardOne
                    // would return early from now on.
                    this.inOnBoarding = false;
                    SpeedwayGameManager.Instance.onBoardingMan.MoveOnBoardingForwardOne();

                    break;
            }
        }
    }

    /// <summary>
    /// Hook for a city tap. It finishes the step only at the four map steps that wait for a tap and
    /// ignores taps at any other step. Raising canProgressStep first lets the finish through even
    /// within the minimum delay.
    /// </summary>
    public void CheckCityClicked()
    {
        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.First_Map_Appearance)
        {
            this.canProgressStep = true;
            this.FinishOnBoardingStepStuff();
        }

        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Second_Map_Appearance)
        {
            this.canProgressStep = true;
            this.FinishOnBoardingStepStuff();
        }

        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Base_Unlocked_1)
        {
            this.canProgressStep = true;
            this.FinishOnBoardingStepStuff();
            print("BasUnlocked2");
        }
        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Level_2_Unlocked)
        {
            this.canProgressStep = true;
            this.FinishOnBoardingStepStuff();
        }
    }

    /// <summary>
    /// Calls LocalNotificationManager.Setup once per A/B group, at a step that depends on the
    /// group. Group A gets it when Bases_Noti_Req finishes; everyone else gets it when
    /// Player_Profile_Setup finishes. FinishOnBoardingStepStuff calls this at both of those steps,
    /// and each group's call matches only one of them.
    /// </summary>
    void abNotification()
    {
        bool abb = RemoteConfig.AbConfigData.IsTestGroupA();
        if (abb == true && SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Bases_Noti_Req)//group A
        {
            SpeedwayGameManager.Instance.LocalNotificationManager.Setup();

        }
        else if (abb == false && SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Player_Profile_Setup)//group B
        {
            SpeedwayGameManager.Instance.LocalNotificationManager.Setup();
        }
    }

    public void CheckRaceBegun()
    {
    }

    /// <summary>
    /// Opens the preview popup for box slot 0 and swaps the step objects for the after-step objects
    /// without advancing. CheckBoxUnlocking later finishes the two map steps.
    /// </summary>
    public void CheckBoxPreview()
    {
        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Third_Map_Appearance)
        {
            mapUIMan.mainMenuPanel.boxSlotUI.boxPopup.OpenPopup(mapUIMan.mainMenuPanel.boxSlotUI.allBoxSlots[0]);

            SetActiveForStep(OnBoardingProgress.Third_Map_Appearance, false);
            SetActiveForStepEnd(OnBoardingProgress.Third_Map_Appearance, true);
        }
        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Fourth_Map_Appearance)
        {
            mapUIMan.mainMenuPanel.boxSlotUI.boxPopup.OpenPopup(mapUIMan.mainMenuPanel.boxSlotUI.allBoxSlots[0]);

            SetActiveForStep(OnBoardingProgress.Fourth_Map_Appearance, false);
            SetActiveForStepEnd(OnBoardingProgress.Fourth_Map_Appearance, true);
        }
        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Map_Box_Fast_Track)
        {
            // When the fast-track box is already ready to open, the popup is skipped and the box
            // is opened directly.
            if (SpeedwayGameManager.Instance.rewardsMan.boxSlots[0].readyToOpen == false)
            {
                mapUIMan.mainMenuPanel.boxSlotUI.boxPopup.OpenPopup(mapUIMan.mainMenuPanel.boxSlotUI.allBoxSlots[0]);

                SetActiveForStep(OnBoardingProgress.Map_Box_Fast_Track, false);
                SetActiveForStepEnd(OnBoardingProgress.Map_Box_Fast_Track, true);
            }
            else
            {
                SetActiveForStep(OnBoardingProgress.Map_Box_Fast_Track, false);
                mapUIMan.mainMenuPanel.boxSlotUI.allBoxSlots[0].OpenBox();
            }
        }
    }

    /// <summary>
    /// Hides both object sets for the fast-track step, then always forwards Box_Popup_Closed to the
    /// active section.
    /// </summary>
    public void CheckBoxPreviewClosed()
    {
        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Map_Box_Fast_Track)
        {
            SetActiveForStep(OnBoardingProgress.Map_Box_Fast_Track, false);
            SetActiveForStepEnd(OnBoardingProgress.Map_Box_Fast_Track, false);
        }

        this.CheckStepToProgressOBSection(OBSectionCheckActions_Map.Box_Popup_Closed);
    }

    /// <summary>
    /// Finishes the two map steps once box unlocking begins.
    /// </summary>
    public void CheckBoxUnlocking()
    {
        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Third_Map_Appearance)
        {
            this.canProgressStep = true;
            FinishOnBoardingStepStuff();
        }

        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Fourth_Map_Appearance)
        {
            this.canProgressStep = true;
            FinishOnBoardingStepStuff();
        }
    }

    /// <summary>
    /// Finishes the waiting step when the box becomes ready to open. This is the later path for the
    /// case that Box_Unlock_Waiting's setup did not skip.
    /// </summary>
    public void CheckBoxReadyToOpen()
    {
        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Box_Unlock_Waiting)
        {
            this.canProgressStep = true;
            FinishOnBoardingStepStuff();
        }
    }

    /// <summary>
    /// Finishes Daily_Box_Finished when the map is entered. Map_Entered is forwarded to the active
    /// section in every case.
    /// </summary>
    public void CheckMapEntered()
    {
        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Daily_Box_Finished)
        {
            this.canProgressStep = true;
            FinishOnBoardingStepStuff();
        }

        this.CheckStepToProgressOBSection(OBSectionCheckActions_Map.Map_Entered);
    }

    /// <summary>
    /// Finishes the three steps that wait for edit mode to be opened. Edit_Entered is forwarded in
    /// every case.
    /// </summary>
    public void CheckEditModeEntered()
    {
        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Box_Earned_To_Edit)
        {
            this.canProgressStep = true;
            FinishOnBoardingStepStuff();
        }

        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Fourth_Map_Appearance_box)
        {
            this.canProgressStep = true;
            FinishOnBoardingStepStuff();
        }
        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Fifth_Map_Appearance_3b)
        {
            this.canProgressStep = true;
            FinishOnBoardingStepStuff();
        }

        this.CheckStepToProgressOBSection(OBSectionCheckActions_Map.Edit_Entered);
    }

    /// <summary>
    /// Finishes the three edit steps on save; each of those finishes destroys the tile indicator.
    /// Edit_Saved is forwarded in every case.
    /// </summary>
    public void CheckEditSaved()
    {
        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Edit_Mode_1)
        {
            this.canProgressStep = true;
            FinishOnBoardingStepStuff();
        }

        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Edit_Mode_2b)
        {
            this.canProgressStep = true;
            FinishOnBoardingStepStuff();
        }
        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Edit_Mode_3)
        {
            this.canProgressStep = true;
            FinishOnBoardingStepStuff();
        }

        this.CheckStepToProgressOBSection(OBSectionCheckActions_Map.Edit_Saved);
    }


    public void CheckGachaOpened()
    {
        // Stores Box_Earned_To_Edit as saved progress and hides the step objects, without
        // advancing the current step.
        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Box_Unlock_Ready_To_Open)
        {
            //================Fix A/B notifications
            SpeedwayGameManager.Instance.onBoardingMan.SaveOnBoardingProgress(OnBoardingProgress.Box_Earned_To_Edit);
            this.SetActiveForStep(OnBoardingProgress.Box_Unlock_Ready_To_Open, false);
        }

        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Map_Box_Fast_Track)
        {
            this.SetActiveForStepEnd(OnBoardingProgress.Map_Box_Fast_Track, false);
        }
    }

    /// <summary>
    /// Each call while at Box_Unlock_Ready_To_Open or Gacha_Opened_1a, 1b or 1c finishes one step.
    /// Repeated gacha steps therefore walk through those steps one per call.
    /// </summary>
    public void CheckGachaStep(int gachaIndex)
    {
        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Box_Unlock_Ready_To_Open ||
            SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Gacha_Opened_1a ||
            SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Gacha_Opened_1b ||
            SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Gacha_Opened_1c
            )
        {
            this.canProgressStep = true;
            FinishOnBoardingStepStuff();
        }



        // The progress is read again here, after the block above may have advanced it. In
        // Gacha_Opened_2a the step objects are shown only while gachaIndex is 1.
        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Gacha_Opened_2a)
        {
            if (gachaIndex == 1)
            {
                SetActiveForStep(OnBoardingProgress.Gacha_Opened_2a, true);
            }
            else
            {
                SetActiveForStep(OnBoardingProgress.Gacha_Opened_2a, false);
            }
        }

        this.CheckStepToProgressOBSection(OBSectionCheckActions_Map.Gacha_Step);

    }

    /// <summary>
    /// Finishes the gacha summary and Gacha_Opened_2a. For Base_Collect it only shows the step
    /// objects and raises the flag for a later finish.
    /// </summary>
    public void CheckGachaClosed()
    {
        if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Gacha_Opened_1_summary)
        {
            this.canProgressStep = true;

            FinishOnBoardingStepStuff();
        }

        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Base_Collect)
        {
            this.canProgressStep = true;

            SetActiveForStep(OnBoardingProgress.Base_Collect, true);
        }
        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Gacha_Opened_2a)
        {
            this.canProgressStep = true;

            this.FinishOnBoardingStepStuff();
        }

        else if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Map_Box_Fast_Track)
        {
            // Advances directly instead of going through FinishOnBoardingStepStuff, whose
            // Map_Box_Fast_Track case would open the box again.
            this.canProgressStep = true;

            MoveOnBoardingForwardOne();
        }

        this.CheckStepToProgressOBSection(OBSectionCheckActions_Map.Gacha_Closed);
    }

    public void CheckStoreEntered()
    {
    }

    public void CheckLevelUpPopup()
    {
    }


    /// <summary>
    /// These hooks only forward their action to the active section and have no linear-step
    /// handling.
    /// </summary>
    public void CheckProfileEntered()
    {
        this.CheckStepToProgressOBSection(OBSectionCheckActions_Map.Profile_Entered);
    }

    public void CheckAchievementCollected()
    {
        this.CheckStepToProgressOBSection(OBSectionCheckActions_Map.Achievement_Collected);
    }

    public void CheckSpecialEventActivated()
    {
        this.CheckStepToProgressOBSection(OBSectionCheckActions_Map.SE_Activated);
    }

    /// <summary>
    /// Inspector button that orders the list by step. Order is not needed for the lookups, since
    /// SetActiveForStep and SetActiveForStepEnd scan every entry.
    /// </summary>
    [Button("Sort Tutorial Objects List")]
    void SortTutorialObjectsList()
    {
        this.tutorialObjects.Sort((x, y) => x.thisProgress.CompareTo(y.thisProgress));
    }



    /// <summary>
    /// Sets the step object of every entry whose thisProgress matches, so several entries may share
    /// a step. Null objects are skipped, and a step with no entry changes nothing.
    /// </summary>
    void SetActiveForStep(OnBoardingProgress progress, bool setActive)
    {
        for (int i = 0; i < this.tutorialObjects.Count; i++)
        {
            if(this.tutorialObjects[i].thisProgress == progress)
            {
                if (this.tutorialObjects[i].objForStep != null)
                {
                    this.tutorialObjects[i].objForStep.SetActive(setActive);
                }
            }
        }   
    }

    /// <summary>
    /// Same scan as SetActiveForStep, applied to the after-step objects.
    /// </summary>
    void SetActiveForStepEnd(OnBoardingProgress progress, bool setActive)
    {
        for (int i = 0; i < this.tutorialObjects.Count; i++)
        {
            if (this.tutorialObjects[i].thisProgress == progress)
            {
                if (this.tutorialObjects[i].objAfterStep != null)
                {
                    this.tutorialObjects[i].objAfterStep.SetActive(setActive);
                }
            }
        }
    }

    /// <summary>
    /// Shows a step's objects three seconds after its setup hid them; Fifth_Map_Appearance also
    /// fills all idle bases then. Any other step does nothing. The next setup's StopAllCoroutines
    /// cancels a pending wait.
    /// </summary>
    private IEnumerator DoStepOnDelay(OnBoardingProgress obStep)
    {
        switch (obStep)
        {
            case OnBoardingProgress.Focused_On_Level_1_pro:
                yield return new WaitForSeconds(3f);

                SetActiveForStep(obStep, true);
                break;
            case OnBoardingProgress.Focused_On_Level_1_elite:
                yield return new WaitForSeconds(3f);

                SetActiveForStep(obStep, true);
                break;
            case OnBoardingProgress.Fifth_Map_Appearance:

                yield return new WaitForSeconds(3f);

                this.SetActiveForStep(obStep, true);

                metaMapMan.idleMan.IdleEarnBasesInfo.FillAllBases();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Raises canProgressStep once stepMinDelayTime has passed, using WaitForSeconds, which follows
    /// scaled time.
    /// </summary>
    private IEnumerator AllowStepOnDelay()
    {
        yield return new WaitForSeconds(this.stepMinDelayTime);

        this.canProgressStep = true;
    }

    /// <summary>
    /// activeOBSection is read right after RunNextOBState, so a section assigned during that call
    /// is the one set up here. With no section, the progress is saved as OnBoarding_Completed.
    /// </summary>
    public void CheckForNextOBSection()
    {
        SpeedwayGameManager.Instance.onBoardingMan.RunNextOBState();

        //=======================================================Set OB by "current section"
        if(this.activeOBSection != null)
        {
            this.activeOBSection.SetupOBSection();
        }
        else
        {
            SpeedwayGameManager.Instance.onBoardingMan.SaveOnBoardingProgress(OnBoardingProgress.OnBoarding_Completed);
        }
    }

    /// <summary>
    /// The one extra section in progress, or null. All section hooks forward to it, and
    /// CompleteOBSection destroys it and clears this field.
    /// </summary>
    public OnBoardingSection activeOBSection = null;
    /// <summary>
    /// Minimum time after each step setup before a step can be finished without a hook.
    /// </summary>
    public float stepMinDelayTime = 0.5f;

    /// <summary>
    /// If the manager reports that this step has already run, nothing is spawned and no section is
    /// set up.
    /// </summary>
    public void CheckForOBSection(ExtraOnBoardingSteps step)
    {
        //=======================================================near start won;t spawn section as its expected as a section right after other section on load in
        //=======================================================This is due to canProgess needed with onBoardingMan updating OB then this object "looking" for a left over section to hook onto after it notifies it has already finished its turn with the player
        if(SpeedwayGameManager.Instance.onBoardingMan.HasRunOBState(step) == false)
        {
            SpeedwayGameManager.Instance.onBoardingMan.SpawnExtraOBState(step);

            if (this.activeOBSection != null)
            {
                this.activeOBSection.SetupOBSection();
            }
        }

        
    }

    /// <summary>
    /// Does nothing when no section is active, so every hook can call it at any step.
    /// </summary>
    public void CheckStepToProgressOBSection(OBSectionCheckActions_Map checkAction)
    {
        if(this.activeOBSection != null)
        {
            this.activeOBSection.CheckOBSectionForAction(checkAction);
        }
    }

    //==============================Default progress event, others need special requirements
    public void ProgressOBSection()
    {
        if (this.activeOBSection != null)
        {
            this.activeOBSection.FinishStep();
        }
    }



    /// <summary>
    /// Ends the active section and starts the next in a fixed chain from Play_Wolf_Point to
    /// Fast_Track_Box. The last link marks the whole onboarding completed.
    /// </summary>
    public void CompleteOBSection()
    {
        if (this.activeOBSection != null)
        {
            // Read before the section is destroyed and the field cleared, because the switch below
            // needs the step after the reference is gone.
            ExtraOnBoardingSteps finishedStep = this.activeOBSection.extraOBStepState;

            Destroy(this.activeOBSection.gameObject);
            // Cleared at once, since Destroy takes effect later. CheckForOBSection then sees no
            // section unless spawning assigns a new one. If the next step has already run, the
            // chain stops here.
            this.activeOBSection = null;

            //=======================================================Spawn next OB section needed (chain complete after fast track)
            switch (finishedStep)
            {
                case ExtraOnBoardingSteps.Play_Wolf_Point:
                    this.CheckForOBSection(ExtraOnBoardingSteps.First_Revenge_Race);
                    break;
                case ExtraOnBoardingSteps.First_Revenge_Race:
                    this.CheckForOBSection(ExtraOnBoardingSteps.Open_Daily_Box);
                    break;
                case ExtraOnBoardingSteps.Open_Daily_Box:
                    this.CheckForOBSection(ExtraOnBoardingSteps.Connect_Bobby_Lake);
                    break;
                case ExtraOnBoardingSteps.Connect_Bobby_Lake:
                    this.CheckForOBSection(ExtraOnBoardingSteps.Achievement_Collect);
                    break;
                case ExtraOnBoardingSteps.Achievement_Collect:
                    this.CheckForOBSection(ExtraOnBoardingSteps.Fast_Track_Box);
                    break;

                // The last link spawns nothing and moves the stored state to OnBoarding_Completed.
                case ExtraOnBoardingSteps.Fast_Track_Box:

                    SpeedwayGameManager.Instance.onBoardingMan.UpdateOnBoardingState(OnBoardingProgress.OnBoarding_Completed);

                    break;
            }
        }
    }
}
