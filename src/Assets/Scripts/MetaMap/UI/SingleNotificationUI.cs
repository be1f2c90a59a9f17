/*
 * A notification object tagged with an ID and a version number that can be shown, and destroyed
 * when dismissed.
 */
using UnityEngine;

public class SingleNotificationUI : MonoBehaviour
{
    public string notificationID;
    public int versionUpdatedTo;
    
    
    public void ActivateThisNotificationUI()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Destroys the object rather than hiding it, so it cannot be shown again afterwards.
    /// </summary>
    public void DeactivateThisNotificationUI()
    {
        Destroy(this.gameObject);
    }
}
