using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationManager : MonoBehaviour, ISprintLocalNotification
{
  private ISprintLocalNotification m_localNotification;

  private readonly Dictionary<string, LocalNotificationData> m_localNotificationDatas = new Dictionary<string, LocalNotificationData>();
  private bool m_isInitialized = false;

  public event Action ApplicationPausing;
  public event Action ApplicationQuitting;

  public void Setup()
  {
#if UNITY_IOS
    m_localNotification = new IOSLocalNotification();
#elif UNITY_ANDROID
    m_localNotification = new AndroidLocalNotification();
#endif
    m_isInitialized = true;

    m_localNotification.Setup();

    CancelAllNotifications();

    int count = StickPlayerPrefs.GetInt("notificationsCount", 0);
    for (int i = 0; i < count; ++i)
    {
      Dictionary<string, string> notificationDict = new Dictionary<string, string>();
      notificationDict["trigger"] = StickPlayerPrefs.GetString(string.Format("Notification_{0}_id", i));

      RegisterNotification(new LocalNotificationData
      {
        ID = StickPlayerPrefs.GetString(string.Format("Notification_{0}_id", i)),
        Title = StickPlayerPrefs.GetString(string.Format("Notification_{0}_title", i)),
        Message = StickPlayerPrefs.GetString(string.Format("Notification_{0}_message", i)),
        TriggerDate = StickPlayerPrefs.GetDate(string.Format("Notification_{0}_time", i)),
        IsUTC = StickPlayerPrefs.GetBool(string.Format("Notification_{0}_utc", i)),
        DestroyOnAppRefocus = StickPlayerPrefs.GetBool(string.Format("Notification_{0}_destroyOnAppRefocus", i)),
        notificationDict = notificationDict
      });
    }
  }

  public void Update()
  {
    if (m_localNotification != null)
    {
      m_localNotification.Update();
    }
  }

  private void CheckNotificationTrigger()
  {
    bool hardNotificationSeen = false;
    string openID = m_localNotification.GetNotificationTriggerIDIfPressed("trigger");
    if (openID != string.Empty)
    {
      AnalyticsManager.Instance.LogEventWithParameters("Notification_Open",
        new Dictionary<string, string> { { "NotificationID", openID }, { "NotificationType", "Hard" } }, true);
      hardNotificationSeen = true;
    }
    
    int maxValidTimeForNotification = int.Parse(StickJsonData.Constants.Get("soft_notification").Value);

    int count = StickPlayerPrefs.GetInt("notificationsCount", 0);
    for (int i = 0; i < count; ++i)
    {
      Dictionary<string, string> notificationDict = new Dictionary<string, string>();
      notificationDict["trigger"] = StickPlayerPrefs.GetString(string.Format("Notification_{0}_id", i));

      LocalNotificationData notificationData = new LocalNotificationData
      {
        ID = StickPlayerPrefs.GetString(string.Format("Notification_{0}_id", i)),
        Title = StickPlayerPrefs.GetString(string.Format("Notification_{0}_title", i)),
        Message = StickPlayerPrefs.GetString(string.Format("Notification_{0}_message", i)),
        TriggerDate = StickPlayerPrefs.GetDate(string.Format("Notification_{0}_time", i)),
        IsUTC = StickPlayerPrefs.GetBool(string.Format("Notification_{0}_utc", i)),
        DestroyOnAppRefocus = StickPlayerPrefs.GetBool(string.Format("Notification_{0}_destroyOnAppRefocus", i)),
        notificationDict = notificationDict
      };

      //The notification the user opened was already logged above, so it is skipped here.
      if (hardNotificationSeen && notificationData.ID == openID)
        continue;
      
      if (notificationData.TriggerDate < DateTime.Now)
      {
        if ((DateTime.Now - notificationData.TriggerDate).TotalMinutes <= maxValidTimeForNotification)
      	{
      	  AnalyticsManager.Instance.LogEventWithParameters("Notification_Open",
                 new Dictionary<string, string> {
                   { "NotificationID", notificationData.ID },
                   { "NotificationType", "Soft" } }, true);
      	}

      	AnalyticsManager.Instance.LogEventWithParameters("Notification_Sent",
      	  new Dictionary<string, string> { { "NotificationID", notificationData.ID } }, true);
      }
    }
  }

  public string GetNotificationTriggerIDIfPressed(string triggerID)
  {
    return string.Empty;
  }

  public void RegisterNotification(LocalNotificationData notificationData)
  {
    notificationData.notificationDict = new Dictionary<string, string>();
    notificationData.notificationDict["trigger"] = notificationData.ID;
    m_localNotificationDatas[notificationData.ID] = notificationData;
  }

  public void CancelAllNotifications()
  {
    CheckNotificationTrigger();

    if (m_isInitialized)
    {
      var tempNotifications = new Dictionary<string, LocalNotificationData>();
      foreach (var entry in m_localNotificationDatas)
        tempNotifications.Add(entry.Key, entry.Value);

      m_localNotificationDatas.Clear();
      m_localNotification.CancelAllNotifications();

      foreach (var data in tempNotifications)
      {
        if (!data.Value.DestroyOnAppRefocus && data.Value.TriggerDate > DateTime.Now)
        {
          m_localNotificationDatas[data.Value.ID] = data.Value;
        }
      }
    }
  }

  public void CancelNotification(string id)
  {
    m_localNotificationDatas.Remove(id);
  }

  private void RegisterNotifications()
  {
    if (!m_isInitialized)
    {
      return;
    }

    Dictionary<string, LocalNotificationData>.Enumerator enumerator = m_localNotificationDatas.GetEnumerator();

    int index = 0;
    while (enumerator.MoveNext())
    {
      var value = enumerator.Current.Value;
      m_localNotification.RegisterNotification(enumerator.Current.Value);
      StickPlayerPrefs.SetString(string.Format("Notification_{0}_id", index), value.ID);
      StickPlayerPrefs.SetBool(string.Format("Notification_{0}_utc", index), value.IsUTC);
      StickPlayerPrefs.SetDate(string.Format("Notification_{0}_time", index), value.TriggerDate);
      StickPlayerPrefs.SetString(string.Format("Notification_{0}_title", index), value.Title);
      StickPlayerPrefs.SetString(string.Format("Notification_{0}_message", index), value.Message);
      StickPlayerPrefs.SetBool(string.Format("Notification_{0}_destroyOnAppRefocus", index), value.DestroyOnAppRefocus);

      index++;
			Debug.LogFormat("Register notification {0} {1} {2}", value.ID, value.TriggerDate.ToShortTimeString(), value.TriggerDate.ToShortDateString());
    }

    if (StickPlayerPrefs.GetInt("notificationsCount") != index)
      StickPlayerPrefs.SetInt("notificationsCount", index);

    StickPlayerPrefs.Save(true, true);
  }

	private void OnApplicationFocus(bool focusStatus)
  {
    if (!m_isInitialized)
    {
      return;
    }

    if (focusStatus)
    {
      CancelAllNotifications();
    }
    else
    {
      if (ApplicationPausing != null)
        ApplicationPausing();

      scheduleAwayNotifications();
      RegisterNotifications();
    }
  }

  private void OnApplicationQuit()
  {
    if (!m_isInitialized)
    {
      return;
    }

    if (ApplicationQuitting != null)
      ApplicationQuitting();

    RegisterNotifications();
  }

  private void scheduleAwayNotifications()
  {
    scheduleWeekNotification();
    scheduleDayNotification();
  }

  private void scheduleWeekNotification()
  {
    DateTime timeToTrigger = DateTime.Now.AddDays(7);
    ConstantsData message = StickJsonData.Constants.Get("local_notif_away_week");

    SpeedwayGameManager.Instance.LocalNotificationManager.RegisterNotification(new LocalNotificationData
    {
      ID = "AwayWeek",
      TriggerDate = timeToTrigger,
      Title = "Stick Sprint",
      Message = message.Value
    });
  }

  private void scheduleDayNotification()
  {
    DateTime timeToTrigger = DateTime.Now.AddDays(1);
    ConstantsData message = StickJsonData.Constants.Get("local_notif_away_day");

    SpeedwayGameManager.Instance.LocalNotificationManager.RegisterNotification(new LocalNotificationData
    {
      ID = "AwayDay",
      TriggerDate = timeToTrigger,
      Title = "Stick Sprint",
      Message = message.Value
    });
  }
}
