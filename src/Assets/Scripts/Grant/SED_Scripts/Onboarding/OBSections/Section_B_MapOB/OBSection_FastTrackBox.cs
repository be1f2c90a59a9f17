/*
 * Leads the player to the first box slot, where its box is either fast-tracked or opened. It then
 * ends onboarding by re-enabling the map controls that earlier sections locked. FinishStep
 * branches on whether boxSlots[0] is ready to open. Its branches that act on the box do not call
 * the base. In this class, Fast_Track_Popup is left only when a Gacha_Closed action calls
 * base.FinishStep.
 */
using UnityEngine;
using UnityEngine.UI;

public class OBSection_FastTrackBox : OnBoardingSection
{
    enum OBStates_FastTrackBox
    {
        None,

        Map_Prompt,
        Fast_Track_Popup,
        End_OnBoarding,
        Finish
    }

    public override void DoStepStuff()
    {
        base.DoStepStuff();

        switch ((OBStates_FastTrackBox)currentIndex)
        {
            case OBStates_FastTrackBox.Map_Prompt:
                MetaMapManager.Instance.mapUIMan.OpenMainMenu();
                MetaMapManager.Instance.metaCam.MoveToVectorLocation(6f, 10, .5f);
                MetaMapManager.Instance.metaCam.DisableCameraMover_HardMode_SetActive(false);
                MetaMapManager.Instance.mapUIMan.mainMenuPanel.boxSlotUI.BoxSlotsInteractive(true);
                MetaMapManager.Instance.metaRewardsUI.ShowRewardsUI();

                break;
            case OBStates_FastTrackBox.Fast_Track_Popup:

                // Opens the popup for the first box slot, matching the boxSlots[0] checks in
                // FinishStep.
                MetaMapManager.Instance.mapUIMan.mainMenuPanel.boxSlotUI.boxPopup.OpenPopup(MetaMapManager.Instance.mapUIMan.mainMenuPanel.boxSlotUI.allBoxSlots[0]);

                break;


            case OBStates_FastTrackBox.End_OnBoarding:

                break;
            case OBStates_FastTrackBox.Finish:
                // Finish undoes the restrictions set by the other onboarding sections. Buttons,
                // base clicks, currency buttons, box slots, edit buttons, tile grabbing and the
                // city back buttons are all turned on, and the single clickable city is cleared.
                MetaMapManager.Instance.mapUIMan.CloseStorePage();
                MetaMapManager.Instance.mapUIMan.OpenMainMenu(false,false,false);

                MetaMapManager.Instance.mapUIMan.mainMenuPanel.EnableAllButtons();

                MetaMapManager.Instance.baseClickHandler.canClickOnBase = true;

                MetaMapManager.Instance.metaRewardsUI.hardCurrencyButton.interactable = true;
                MetaMapManager.Instance.metaRewardsUI.softCurrencyButton.interactable = true;

                // The camera mover flag is passed false before the move and true after it.
                MetaMapManager.Instance.metaCam.DisableCameraMover_HardMode_SetActive(false);
                MetaMapManager.Instance.metaCam.MoveToVectorLocation(6f, 10, .5f);
                MetaMapManager.Instance.metaCam.DisableCameraMover_HardMode_SetActive(true);
                MetaMapManager.Instance.mapUIMan.mainMenuPanel.boxSlotUI.BoxSlotsInteractive(true);
                MetaMapManager.Instance.mapUIMan.editUIPanel.TurnButtonsOn();
                MetaMapManager.Instance.baseClickHandler.cityBaseIDForOnlyAvailableCityToClickOn = string.Empty;
                MetaMapManager.Instance.playerClicker.canGrabTilesOnMap = true;
                SpeedwayGameManager.Instance.rewardsMan.SetupDailyNotification();

                for (int i = 0; i < MetaMapManager.Instance.mapUIMan.cityUIPanel.backButtons.Length; i++)
                {
                    MetaMapManager.Instance.mapUIMan.cityUIPanel.backButtons[i].SetActive(true);

                }

                // Unlike the other map sections, this one passes false as the second argument.
                SpeedwayGameManager.Instance.onBoardingMan.CompleteOBSection(extraOBStepState, false);
                break;
        }
    }


    public override void FinishStep()
    {

        switch ((OBStates_FastTrackBox)currentIndex)
        {
            case OBStates_FastTrackBox.Map_Prompt:
                // If the box is not ready, the default path handles the step. If it is ready, the
                // popup step is skipped: both step guides are hidden, the flag is stored and the
                // box is opened directly, with the index left on Fast_Track_Popup.
                if(SpeedwayGameManager.Instance.rewardsMan.boxSlots[0].readyToOpen == false)
                {
                    base.FinishStep();
                }
                else
                {
                    SetActiveForStep(currentIndex, false);
                    currentIndex = (int)OBStates_FastTrackBox.Fast_Track_Popup;
                    SetActiveForStep(currentIndex, false);
                    StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_9", (int)ExtraOnBoardingSteps.Fast_Track_Box);

                    MetaMapManager.Instance.mapUIMan.mainMenuPanel.boxSlotUI.allBoxSlots[0].OpenBox();
                }

                break;
            case OBStates_FastTrackBox.Fast_Track_Popup:
                // Reached when the popup closes. A box still counting down is fast-tracked, and a
                // ready one is opened after the popup closes. Either way the flag is stored and
                // the guide hidden, but the step is not finished here.
                if (SpeedwayGameManager.Instance.rewardsMan.boxSlots[0].readyToOpen == false)
                {
                    MetaMapManager.Instance.mapUIMan.mainMenuPanel.boxSlotUI.boxPopup.FastTrackOpeningBox();
                    StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_9", (int)ExtraOnBoardingSteps.Fast_Track_Box);

                    SetActiveForStep(currentIndex, false);
                }
                else
                {
                    MetaMapManager.Instance.mapUIMan.mainMenuPanel.boxSlotUI.boxPopup.ClosePopup();
                    MetaMapManager.Instance.mapUIMan.mainMenuPanel.boxSlotUI.allBoxSlots[0].OpenBox();
                    StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_9", (int)ExtraOnBoardingSteps.Fast_Track_Box);
                    SetActiveForStep(currentIndex, false);

                }

                break;


            default:
                base.FinishStep();
                break;
        }
    }
    public override void CheckOBSectionForAction(OBSectionCheckActions_Map checkAction)
    {
        
        base.CheckOBSectionForAction(checkAction);
        if(checkAction == OBSectionCheckActions_Map.Gacha_Closed)
        {
            if(currentIndex == (int)OBStates_FastTrackBox.Fast_Track_Popup)
            {
                // Calls base.FinishStep and bypasses the override, which would try to fast-track
                // or open the box again.
                base.FinishStep();
            }
        }
        else
        if (checkAction == OBSectionCheckActions_Map.Box_Popup_Closed)
        {
            if (currentIndex == (int)OBStates_FastTrackBox.Fast_Track_Popup)
            {
                FinishStep();
            }
        }

       
    }
}
