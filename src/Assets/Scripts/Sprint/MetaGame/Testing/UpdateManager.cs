using UnityEngine;

public class UpdateManager : MonoBehaviour
{
    public float currentVersionNumber;

    public void RunUpdateManager()
    {
        StickPlayerPrefs.SetFloat("StickSprintcurrentVersionNumber", currentVersionNumber);
    }
}
