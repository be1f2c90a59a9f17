using UnityEngine;

/// <summary>
/// The device settings the game runs with, applied when it launches and again after its data is reset.
/// </summary>
public class GameSettingsManager : MonoBehaviour
{
    public int targetFrameRate = 60;

    public void LaunchSettings()
    {
        Application.targetFrameRate = targetFrameRate;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
}
