/*
 * Scripts the elite race onboarding as a state machine over the race's lifecycle, from loading
 * through the rolling start to a crash, loss or victory. Game actions arrive through
 * CheckOBSectionForAction, which usually finishes the current step only if it is the one the
 * action follows. For a crash, loss or victory, it first forces currentIndex to a fixed state.
 * Victory completes the section and records Finished_Level_1_elite, and Finish returns to the main
 * menu.
 */
using UnityEngine;

public class OBSection_EliteShortlandsRace : OnBoardingSection
{
    enum OBStates_EliteShortlands
    {
        None,
        Loading,
        Pre_Race,
        Drama_Intro,
        Rolling_Start,
        Racing,
        Crashed,
        Loss,
        Victory,
        Finish,
    }

    public override void DoStepStuff()
    {
        base.DoStepStuff();

        switch ((OBStates_EliteShortlands)currentIndex)
        {

            case OBStates_EliteShortlands.Loading:
                FinishStep();
                break;
            case OBStates_EliteShortlands.Pre_Race:
                SprintGameplayManager.Instance.PlayerInput.EnabledAllControls();
                break;
            case OBStates_EliteShortlands.Drama_Intro:
                SprintGameplayManager.Instance.IntroCamMan.StopIntroCameras();
                break;
            case OBStates_EliteShortlands.Rolling_Start:
                SprintGameplayManager.Instance.pausePanelUI.menuButton.interactable = false;
                break;
            case OBStates_EliteShortlands.Racing:

                break;
            case OBStates_EliteShortlands.Crashed:
                SprintGameplayManager.Instance.gameOverUI.HideRestartPanels(false);
                break;
            case OBStates_EliteShortlands.Victory:
                SprintGameplayManager.Instance.gameOverUI.HideRestartPanels(true);
         
                SpeedwayGameManager.Instance.onBoardingMan.CompleteOBSection(ExtraOnBoardingSteps.Elite_Shortlands_Race, true);
                SpeedwayGameManager.Instance.onBoardingMan.UpdateOnBoardingState(OnBoardingProgress.Finished_Level_1_elite);

                break;
            case OBStates_EliteShortlands.Loss:
                SprintGameplayManager.Instance.gameOverUI.HideRestartPanels(true);
                break;
            case OBStates_EliteShortlands.Finish:

                SpeedwayGameManager.Instance.sceneMan.OpenMainMenu(false);
                break;
        }
    }

    public override void FinishStep()
    {

        switch ((OBStates_EliteShortlands)currentIndex)
        {
            // Finishing the crash step does not advance. It hides the step's guide and restarts
            // the race, and the Rolling_Start action then winds the state back.
            case OBStates_EliteShortlands.Crashed:

                SetActiveForStep(currentIndex, false);
                SpeedwayGameManager.Instance.sceneMan.RestartRace();


                break;

            default:
                base.FinishStep();
                break;
        }
    }

    public override void CheckOBSectionForAction(OBSectionCheckActions_Game checkAction, int value = 0)
    {
        base.CheckOBSectionForAction(checkAction, value);

        switch (checkAction)
        {

            case OBSectionCheckActions_Game.Pre_Race:
                if (currentIndex == (int)OBStates_EliteShortlands.Loading)
                {
                    FinishStep();
                }
                break;
            case OBSectionCheckActions_Game.Drama_Intro:
                if (currentIndex == (int)OBStates_EliteShortlands.Pre_Race)
                {
                    FinishStep();
                }
                break;
            case OBSectionCheckActions_Game.Rolling_Start:
                if (currentIndex == (int)OBStates_EliteShortlands.Drama_Intro)
                {
                    FinishStep();
                }
                else
                if (currentIndex == (int)OBStates_EliteShortlands.Crashed || currentIndex == (int)OBStates_EliteShortlands.Loss)
                {
                    SetActiveForStep(currentIndex, false);
                    currentIndex = (int)OBStates_EliteShortlands.Drama_Intro;
                    FinishStep();
                }

                break;
            case OBSectionCheckActions_Game.Racing:
                if (currentIndex == (int)OBStates_EliteShortlands.Rolling_Start)
                {
                    FinishStep();
                }

                break;
            case OBSectionCheckActions_Game.Crashed:
                 // A crash is accepted in any state. The index is set to Racing (5), the member
                 // just before Crashed (6), and finished through the default path.
                 currentIndex = (int)OBStates_EliteShortlands.Racing;
                FinishStep();
                break;
            case OBSectionCheckActions_Game.Loss:
                // Loss skips FinishStep: the index is set to Loss itself, and its setup runs
                // directly.
                currentIndex = (int)OBStates_EliteShortlands.Loss;
                DoStepStuff();
                break;
            case OBSectionCheckActions_Game.Victory:
                // Victory uses the same pattern as Crashed: the index becomes Loss (7), the member
                // just before Victory (8), and is finished through the default path.
                currentIndex = (int)OBStates_EliteShortlands.Loss;
                FinishStep();
                break;
            default:
                break;
        }
    }
}
