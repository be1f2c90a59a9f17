/*
 * iOS backend that only logs the notification permission answer. Scheduling, cancelling and the
 * open lookup do nothing, and the lookup always returns empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class IOSLocalNotification : ISprintLocalNotification
{
  bool _shouldSendNotificationWithRequestResponse;
  bool _notificationRequestResponse;

  public IOSLocalNotification()
  {
  }

  public void Setup()
  {
  }

  /// <summary>
  /// onNotificationRequestResponse stores the answer, and the next Update logs it once. Clearing
  /// the flag stops repeat logging until another answer arrives.
  /// </summary>
  public void Update()
  {
    if (_shouldSendNotificationWithRequestResponse == true)
    {
      string response = _notificationRequestResponse.ToString();
      AnalyticsManager.Instance.LogEventWithParameters("Notification_Request",
        new Dictionary<string, string> { { "RequestAccepted", response } },
        false);

      _shouldSendNotificationWithRequestResponse = false;
    }
  }

  void onNotificationRequestResponse(bool response)
  {
    _notificationRequestResponse = response;
    _shouldSendNotificationWithRequestResponse = true;
  }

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
}
