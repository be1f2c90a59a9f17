/*
 * Implements the local-notification interface with methods that do nothing, so calls to register
 * or cancel notifications have no effect.
 */
using UnityEngine;

public class EditorLocalNotification : ISprintLocalNotification
{
    public EditorLocalNotification()
    {

    }

    public void Setup()
	{
	}

	public void Update()
	{
	}

    /// <summary>
    /// Ignores triggerID and returns the same value on every call.
    /// </summary>
    public string GetNotificationTriggerIDIfPressed(string triggerID)
    {
        return string.Empty;
    }

    public void RegisterNotification(LocalNotificationData notificationData)
	{
	}

	public void CancelAllNotifications()
	{
	}

	public void CancelNotification(int id)
	{
	}
}
