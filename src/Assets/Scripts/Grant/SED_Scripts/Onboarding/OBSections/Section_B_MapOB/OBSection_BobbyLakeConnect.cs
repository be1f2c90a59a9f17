/*
 * Walks the player through entering edit mode and saving a map edit. Level_up_pending prepares the
 * main menu and finishes itself at once. Enter_Edit_Mode and Connect_BL then wait for the
 * Edit_Entered and Edit_Saved actions, each accepted only while its own state is current. Finish
 * restores the menu and completes the section.
 */
using UnityEngine;
using UnityEngine.UI;

public class OBSection_BobbyLakeConnect : OnBoardingSection
{
    enum OBStates_BobbyLakeConnect
    {
        None,
        Level_up_pending,
        Enter_Edit_Mode,
        Connect_BL,
        Finish,
       
    }

    public override void DoStepStuff()
    {
        base.DoStepStuff();

            switch ((OBStates_BobbyLakeConnect)currentIndex)
        {
            case OBStates_BobbyLakeConnect.Level_up_pending:
                MetaMapManager.Instance.mapUIMan.OpenMainMenu();
                MetaMapManager.Instance.metaCam.MoveToVectorLocation(6f, 10, .5f);
                MetaMapManager.Instance.metaCam.DisableCameraMover_HardMode_SetActive(false);
                MetaMapManager.Instance.mapUIMan.mainMenuPanel.boxSlotUI.BoxSlotsInteractive(false);
                MetaMapManager.Instance.mapUIMan.mainMenuPanel.editModeButton.interactable = true;
                MetaMapManager.Instance.baseClickHandler.canClickOnBase = false;
                // No player action is awaited here: after setting up the menu, the step finishes
                // immediately.
                FinishStep();
                break;
            case OBStates_BobbyLakeConnect.Enter_Edit_Mode:
                break;
            case OBStates_BobbyLakeConnect.Connect_BL:
                // Edit buttons are turned off and tile grabbing is disabled for this step. Both
                // are turned back on in OBSection_FastTrackBox's Finish step.
                MetaMapManager.Instance.mapUIMan.editUIPanel.TurnButtonsOff();

                MetaMapManager.Instance.metaCam.MoveToVectorLocation(6f, 9, .5f);
                MetaMapManager.Instance.metaCam.DisableCameraMover_HardMode_SetActive(false);
                MetaMapManager.Instance.playerClicker.canGrabTilesOnMap = false;
                break;

            case OBStates_BobbyLakeConnect.Finish:
                MetaMapManager.Instance.mapUIMan.OpenMainMenu(true, false, false);

                MetaMapManager.Instance.metaCam.MoveToVectorLocation(6f, 10, .5f);
                // Passes false before the move and true after it, the same order used in
                // OBSection_FastTrackBox's Finish step.
                MetaMapManager.Instance.metaCam.DisableCameraMover_HardMode_SetActive(true);

                MetaMapManager.Instance.metaRewardsUI.ShowRewardsUI();

            SpeedwayGameManager.Instance.onBoardingMan.CompleteOBSection(extraOBStepState, true);
                break;
        }
    }

    public override void CheckOBSectionForAction(OBSectionCheckActions_Map checkAction)
    {
        base.CheckOBSectionForAction(checkAction);
        switch (checkAction)
        {
            case OBSectionCheckActions_Map.Edit_Entered:

                // The state check ignores Edit_Entered when it is reported at any other time, so
                // early or repeated edits don't skip steps.
                if (currentIndex == (int)OBStates_BobbyLakeConnect.Enter_Edit_Mode)
                {
                    FinishStep();
                }

                break;
            case OBSectionCheckActions_Map.Edit_Saved:

                if (currentIndex == (int)OBStates_BobbyLakeConnect.Connect_BL)
                {
                    FinishStep();
                }
                break;
           

        }
    }
}
