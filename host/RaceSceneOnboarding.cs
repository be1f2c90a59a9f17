/// <summary>The onboarding of the race scene: the race's onboarding layer (OnBoardingGameManager) is spawned by the
/// race from the persistent manager's prefab, and its sections are the manager's section prefabs.</summary>
public static partial class Scenes
{
    static void BuildRaceOnboarding()
    {
        BuildOnBoardingPrefabs(SpeedwayGameManager.Instance.onBoardingMan);
    }
}
