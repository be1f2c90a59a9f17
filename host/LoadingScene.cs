public static partial class Scenes
{
    /// <summary>Scene 0: the loading scene. Its starter boots the persistent game manager and carries on to the map.</summary>
    static void BuildLoading()
    {
        Roots(typeof(SprintAndroidLauncher), typeof(LoadingSceneStarter));
    }
}
