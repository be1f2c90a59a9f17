/*
 * Shows post-migration notices. After a preference migration, and only once per component
 * lifetime, it instantiates under itself each notification prefab tagged for version 3 when the
 * map migrator reports changes.
 */
using UnityEngine;

public class NotificationsUI : MonoBehaviour
{
    public SingleNotificationUI[] allNotifications;

    bool notificationShown = false;
    public void CheckNotifications()
    {
        // notificationShown is set inside the loop, so every matching prefab in one pass is
        // instantiated, but later calls do nothing.
        if (!notificationShown && StickPlayerPrefs.migrationOccured)
        {
            for (int i = 0; i < allNotifications.Length; i++)
            {
                if (allNotifications[i].versionUpdatedTo == 3 && MapMigrator.DidMakeChanges)
                {
                    SingleNotificationUI tempNotification = Instantiate(allNotifications[i], transform);
                    tempNotification.ActivateThisNotificationUI();

                    notificationShown = true;
                }
            }
        }
    }
}
