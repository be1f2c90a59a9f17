using System.Collections;
using UnityEngine;

/// <summary>
/// The loading scene's start: boots the persistent game manager and, once it has loaded the player's data,
/// carries on to the map, or to the tutorial's next step.
/// </summary>
public class LoadingSceneStarter : MonoBehaviour
{
    IEnumerator Start()
    {
        SpeedwayGameManager gameMan = SpeedwayGameManager.Instance;
        while (!gameMan.loadingComplete)
        {
            yield return null;
        }

        if (gameMan.onBoardingMan.inOnBoarding_perm)
        {
            gameMan.onBoardingMan.ContinueTutorial();
        }
        else
        {
            gameMan.sceneMan.OpenMainMenu();
        }
    }
}
