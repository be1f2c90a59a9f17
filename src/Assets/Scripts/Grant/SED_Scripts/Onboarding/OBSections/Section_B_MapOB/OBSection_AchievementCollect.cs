/*
 * Drives the onboarding step in which the player opens their profile and collects an earned
 * achievement. DoStepStuff sets up the map UI for the current state. CheckOBSectionForAction
 * advances only when the reported action matches the state it is waiting for: entering the profile
 * ends MapReturn_AchievementEarned, and collecting the achievement ends Go_to_Profile. States are
 * compared with currentIndex by their enum values, so the enum order must match the section's step
 * indices.
 */
using UnityEngine;

public class OBSection_AchievementCollect : OnBoardingSection
{
    enum OBStates_AchievementCollect
    {
        None,
        MapReturn_AchievementEarned,
        Go_to_Profile,
        Achievement_Collected,
        Finish
    }

    public override void DoStepStuff()
    {
        base.DoStepStuff();

        switch ((OBStates_AchievementCollect)currentIndex)
        {

            // Locks the map down to the achievements button: base clicks and box slots are
            // disabled, while that button is made interactable.
            case OBStates_AchievementCollect.MapReturn_AchievementEarned:
                MetaMapManager.Instance.mapUIMan.OpenMainMenu(true, false, false);
                MetaMapManager.Instance.metaCam.MoveToVectorLocation(6f, 10, .5f);
                MetaMapManager.Instance.metaCam.DisableCameraMover_HardMode_SetActive(false);

                MetaMapManager.Instance.baseClickHandler.canClickOnBase = false;

                MetaMapManager.Instance.metaRewardsUI.ShowRewardsUI();
                MetaMapManager.Instance.mapUIMan.mainMenuPanel.boxSlotUI.BoxSlotsInteractive(false);
                MetaMapManager.Instance.mapUIMan.mainMenuPanel.achievementsButton.interactable = true;
                break;
            case OBStates_AchievementCollect.Go_to_Profile:
                StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_8", (int)ExtraOnBoardingSteps.Achievement_Collect);

                break;
            case OBStates_AchievementCollect.Achievement_Collected:
                MetaMapManager.Instance.mapUIMan.mainMenuPanel.editModeButton.interactable = true;
                StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_7", (int)ExtraOnBoardingSteps.Achievement_Collect);
                StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_8", (int)ExtraOnBoardingSteps.Achievement_Collect);

                break;
            case OBStates_AchievementCollect.Finish:

                MetaMapManager.Instance.mapUIMan.CloseAchievementsPanel();
                MetaMapManager.Instance.mapUIMan.OpenMainMenu(true, false, false);
                SpeedwayGameManager.Instance.onBoardingMan.CompleteOBSection(extraOBStepState, true);
                break;
        }
    }


    public override void FinishStep()
    {
        switch ((OBStates_AchievementCollect)currentIndex)
        {

            case OBStates_AchievementCollect.Go_to_Profile:
              // Needs a prefab whose achievement ID is "ach5"; otherwise List.Find returns null
              // and this call throws. The base step is not finished here, so the section stays on
              // Go_to_Profile until an Achievement_Collected action arrives.
              MetaMapManager.Instance.mapUIMan.achievementPanel.allAchievementPrefabs.Find(x => x.achieveRef.achieveDataRef.AchievementID == "ach5").CollectThisAchievement();
                break;
            default:
                base.FinishStep();
                break;
        }



    }
    public override void CheckOBSectionForAction(OBSectionCheckActions_Map checkAction)
    {
        base.CheckOBSectionForAction(checkAction);
        switch (checkAction)
        {
            case OBSectionCheckActions_Map.Profile_Entered:

                if (currentIndex == (int)OBStates_AchievementCollect.MapReturn_AchievementEarned)
                {
                    FinishStep();
                }

                break;

            case OBSectionCheckActions_Map.Achievement_Collected:
                Debug.Log("A");
                if (currentIndex == (int)OBStates_AchievementCollect.Go_to_Profile)
                {
                    Debug.Log("B");
                    // Calls base.FinishStep directly rather than the override. At Go_to_Profile
                    // the override would collect the achievement again instead of finishing the
                    // step.
                    base.FinishStep();
                }
                break;

        }
    }
}
