/*
 * Writes currentVersionNumber to StickPlayerPrefs under a fixed key whenever RunUpdateManager
 * runs.
 */
using UnityEngine;

public class UpdateManager : MonoBehaviour
{
    public float currentVersionNumber = 3f;

    public void RunUpdateManager()
    {
        StickPlayerPrefs.SetFloat("StickSprintcurrentVersionNumber", currentVersionNumber);
    }
}
