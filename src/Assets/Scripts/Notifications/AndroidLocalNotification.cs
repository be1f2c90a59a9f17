/*
 * Schedules, reads and cancels Android local notifications through NotificationManager. Each
 * notification's ID is sent as callback data and is returned when the app is opened from it.
 */
using System;
using UnityEngine;
using Assets.SimpleAndroidNotifications;

public class AndroidLocalNotification : ISprintLocalNotification
{
  public AndroidLocalNotification()
  {
  }

  public void Setup()
  {
  }

  public void Update()
  {
  }

  /// <summary>
  /// The argument is ignored. The result is the callback data of the notification that opened the
  /// app, or empty if there is none.
  /// </summary>
  public string GetNotificationTriggerIDIfPressed(string triggerID)
  {
    NotificationCallback callback = NotificationManager.GetNotificationCallback();
    return callback == null ? string.Empty : callback.Data;
  }

  public void RegisterNotification(LocalNotificationData notificationData)
  {
    // Now is taken on the same clock kind as TriggerDate, and triggers at or before now are
    // dropped. For example, a trigger at 18:00 with now at 17:30 gives a 30 minute delay.
    DateTime now = notificationData.IsUTC ? DateTime.UtcNow : DateTime.Now;

    if (notificationData.TriggerDate.CompareTo(now) <= 0)
      return;

    TimeSpan delay = notificationData.TriggerDate - now;

    var notificationParams = new NotificationParams
    {
      Id = NotificationIdHandler.GetNotificationId(),
      Delay = delay,
      Title = notificationData.Title,
      Message = notificationData.Message,
      Sound = true,
      Vibrate = true,
      Light = true,
      SmallIcon = NotificationIcon.Coin,
      SmallIconColor = Color.white,
      LargeIcon = "app_icon",
      CallbackData = notificationData.ID
    };

    NotificationManager.SendCustom(notificationParams);
  }

  public void CancelAllNotifications()
  {
    NotificationManager.CancelAll();
  }
}
