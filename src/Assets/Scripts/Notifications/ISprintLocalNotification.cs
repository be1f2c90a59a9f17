/// <summary>
/// The platform's local notifications.
/// </summary>
public interface ISprintLocalNotification
{
  void Setup();
  void Update();
  string GetNotificationTriggerIDIfPressed(string triggerID);
  void RegisterNotification(LocalNotificationData notificationData);
  void CancelAllNotifications();
}
