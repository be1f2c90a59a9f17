using UnityEngine;

/// <summary>
/// The objects of one main onboarding step: shown while it is the current step, and after it is finished.
/// </summary>
[System.Serializable]
public class OnBoardingTutorialObjects
{
    public OnBoardingProgress thisProgress;
    public GameObject objForStep;
    public GameObject objAfterStep;
}
