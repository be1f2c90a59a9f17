using UnityEngine;

/// <summary>
/// A section of extra onboarding: a run of steps, each with its own objects shown while it is the current step.
/// </summary>
public class OnBoardingSection : MonoBehaviour
{
    public ExtraOnBoardingSteps extraOBStepState;

    [Tooltip("The objects shown during each step, by step index")]
    public GameObject[] stepObjects;

    public int currentIndex;

    public void SetupOBSection()
    {
        currentIndex = 1;
        DoStepStuff();
    }

    public virtual void DoStepStuff()
    {
        SetActiveForStep(currentIndex, true);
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
    }

    public void SetActiveForStep(int step, bool setActive)
    {
        if (step >= 0 && step < stepObjects.Length && stepObjects[step] != null)
        {
            stepObjects[step].SetActive(setActive);
        }
    }
}
