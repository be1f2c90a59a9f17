using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A section of extra onboarding: a run of steps (1 up), each with its own objects shown while it is the current step.
/// A step object's button is the step's "next" tap (ProgressOBSection).
/// The sections with a class of their own drive their steps from the map's and the race's check actions. The race
/// sections have none: in the race (Rookie/Pro Shortlands, Rookie Burley, Rookie Bobby Lake) the section is done
/// once the race is won, and on the map (Play Wolf Point, First Revenge Race) once its steps have all been shown.
/// </summary>
public class OnBoardingSection : MonoBehaviour
{
    public ExtraOnBoardingSteps extraOBStepState;

    [Tooltip("The objects shown during each step, by step index (0 is none)")]
    public GameObject[] stepObjects;

    public int currentIndex;

    private void Awake()
    {
        for (int i = 0; i < stepObjects.Length; i++)
        {
            if (stepObjects[i] != null)
            {
                Button nextButton = stepObjects[i].GetComponent<Button>();
                if (nextButton != null)
                {
                    nextButton.onClick.AddListener(FinishStep);
                }
            }
        }
    }

    public void SetupOBSection()
    {
        currentIndex = 1;
        DoStepStuff();
    }

    public virtual void DoStepStuff()
    {
        SetActiveForStep(currentIndex, true);

        switch (extraOBStepState)
        {
            //map race sections: a prompt per step, done when the last one has been tapped
            case ExtraOnBoardingSteps.Play_Wolf_Point:
            case ExtraOnBoardingSteps.First_Revenge_Race:
                if (currentIndex >= stepObjects.Length)
                {
                    SpeedwayGameManager.Instance.onBoardingMan.CompleteOBSection(extraOBStepState, SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm);
                }
                break;
        }
    }

    public virtual void FinishStep()
    {
        SetActiveForStep(currentIndex, false);
        currentIndex++;
        DoStepStuff();
    }

    public virtual void CheckOBSectionForAction(OBSectionCheckActions_Map checkAction)
    {
    }

    public virtual void CheckOBSectionForAction(OBSectionCheckActions_Game checkAction, int value = 0)
    {
        if (checkAction != OBSectionCheckActions_Game.Victory)
        {
            return;
        }

        //race sections: done once the race is won, and the main onboarding moves on from playing that race
        switch (extraOBStepState)
        {
            case ExtraOnBoardingSteps.Rookie_Shortlands_Race:
                CompleteRaceSection();
                SpeedwayGameManager.Instance.onBoardingMan.UpdateOnBoardingState(OnBoardingProgress.Finished_Level_1_rookie);
                break;
            case ExtraOnBoardingSteps.Pro_Shortlands_Race:
                CompleteRaceSection();
                SpeedwayGameManager.Instance.onBoardingMan.UpdateOnBoardingState(OnBoardingProgress.Finished_Level_1_pro);
                break;
            case ExtraOnBoardingSteps.Rookie_Burley_Race:
                CompleteRaceSection();
                SpeedwayGameManager.Instance.onBoardingMan.UpdateOnBoardingState(OnBoardingProgress.Finished_Level_2_rookie);
                break;
            case ExtraOnBoardingSteps.Rookie_Bobby_Lake:
                CompleteRaceSection();
                break;
        }
    }

    void CompleteRaceSection()
    {
        SetActiveForStep(currentIndex, false);
        SpeedwayGameManager.Instance.onBoardingMan.CompleteOBSection(extraOBStepState, SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm);
    }

    public void SetActiveForStep(int step, bool setActive)
    {
        if (step >= 0 && step < stepObjects.Length && stepObjects[step] != null)
        {
            stepObjects[step].SetActive(setActive);
        }
    }
}
