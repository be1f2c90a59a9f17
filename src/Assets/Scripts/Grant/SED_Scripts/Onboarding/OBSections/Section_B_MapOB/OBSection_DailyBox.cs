/*
 * Guides the player from a level-up to the store, through claiming a daily box, and back out.
 * DoStepStuff configures the UI for each state. FinishStep grants the daily box when leaving
 * DailyBox_Prompt. CheckOBSectionForAction counts gacha steps during Hard_Currency and ends that
 * state when the gacha is closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class OBSection_DailyBox : OnBoardingSection
{
    enum OBStates_DailyBox
    {
        None,
        Level_up_pending,
        Store_Prompt,
        DailyBox_Prompt,
        Hard_Currency,
        Exit_Store,
        Finish
    }
    /// <summary>
    /// Counts Gacha_Step actions seen while in Hard_Currency. It is not reset anywhere in this
    /// class.
    /// </summary>
    int gachaStepsDetected = 0;

    public override void DoStepStuff()
    {
        base.DoStepStuff();

        switch ((OBStates_DailyBox)currentIndex)
        {
            case OBStates_DailyBox.Level_up_pending:

                // Advances only when the profile level is exactly 3; at any other level this
                // method leaves the step open.
                if (SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel == 3)
                {
                    FinishStep();
                }

                break;
            case OBStates_DailyBox.Store_Prompt:
                MetaMapManager.Instance.metaRewardsUI.CloseLevelupPopup();
                MetaMapManager.Instance.mapUIMan.OpenMainMenu();
                MetaMapManager.Instance.metaCam.MoveToVectorLocation(-2f, 5, .5f);
                MetaMapManager.Instance.metaCam.DisableCameraMover_HardMode_SetActive(false);

                MetaMapManager.Instance.mapUIMan.mainMenuPanel.storeButton.interactable = true;

                MetaMapManager.Instance.metaRewardsUI.ShowRewardsUI();
                break;
            case OBStates_DailyBox.DailyBox_Prompt:
                MetaMapManager.Instance.mapUIMan.OpenStorePage();
                // Sets the store list to a fixed scroll offset when the page opens.
                MetaMapManager.Instance.mapUIMan.storePageV2Panel.contentParent.anchoredPosition = new Vector2(0, 1730);

                break;

            case OBStates_DailyBox.Hard_Currency:

                // This step's guide starts hidden and is shown only by the second Gacha_Step
                // action.
                SetActiveForStep(currentIndex, false);

                break;

            case OBStates_DailyBox.Exit_Store:
                MetaMapManager.Instance.mapUIMan.OpenStorePage();

                MetaMapManager.Instance.mapUIMan.mainMenuPanel.editModeButton.interactable = true;
                break;
            case OBStates_DailyBox.Finish:

                MetaMapManager.Instance.mapUIMan.CloseStorePage();
                MetaMapManager.Instance.mapUIMan.OpenMainMenu(true, false, false);

                SpeedwayGameManager.Instance.onBoardingMan.CompleteOBSection(extraOBStepState, true);
                break;
        }
    }


    public override void FinishStep()
    {

        switch ((OBStates_DailyBox)currentIndex)
        {
            case OBStates_DailyBox.DailyBox_Prompt:

                // The gacha is granted and the step flag stored before base.FinishStep runs, so
                // both are in place before the base step handling.
                SpeedwayGameManager.Instance.rewardsMan.AddDailyGacha(true);
                StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_2", (int)ExtraOnBoardingSteps.Open_Daily_Box);
                break;
        }

        base.FinishStep();
    }
    public override void CheckOBSectionForAction(OBSectionCheckActions_Map checkAction)
    {
        base.CheckOBSectionForAction(checkAction);
        switch (checkAction)
        {
            case OBSectionCheckActions_Map.Gacha_Step:

                if (currentIndex == (int)OBStates_DailyBox.Hard_Currency)
                {
                    gachaStepsDetected++;

                    // Shows the guide only on exactly the second step; counts of 1, 3, 4 and so on
                    // hide it.
                    if (gachaStepsDetected == 2)
                    {
                        SetActiveForStep(currentIndex, true);
                    }
                    else
                    {
                        SetActiveForStep(currentIndex, false);

                    }
                }

                break;
            case OBSectionCheckActions_Map.Gacha_Closed:
                if (currentIndex == (int)OBStates_DailyBox.Hard_Currency)
                {
                    // Closing the gacha during Hard_Currency finishes the step, whatever count was
                    // reached.
                    FinishStep();
                }

                break;
        }
    }
}
