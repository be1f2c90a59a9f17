using UnityEngine;

public static class BuildInfo
{
    public static bool IsReleaseBuild { get { return !Debug.isDebugBuild; } }

    public static bool IsSocialSharingEnabled()
    {
        return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
    }
}
