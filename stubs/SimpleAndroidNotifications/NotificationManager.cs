// Stand-in for the Simple Android Notifications asset (Assets.SimpleAndroidNotifications): the phone's
// notification scheduler. Sent notifications are kept in a scheduled list that cancelling empties; none is shown.
// The app was opened by tapping a notification only when a test or the host sets TappedCallback.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Coin }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public bool Sound;
        public bool Vibrate;
        public bool Light;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
        public string CallbackData;
    }

    public class NotificationCallback
    {
        public int Id;
        public string Data;
    }

    public static class NotificationIdHandler
    {
        static int s_lastId;

        public static int GetNotificationId() { return ++s_lastId; }
    }

    public static class NotificationManager
    {
        /// <summary>Stand-in only: the notifications scheduled on the phone, with the time each one is due.</summary>
        public static readonly List<KeyValuePair<DateTime, NotificationParams>> Scheduled = new List<KeyValuePair<DateTime, NotificationParams>>();
        /// <summary>Stand-in only: the notification the player tapped to open the app (null: opened normally).</summary>
        public static NotificationCallback TappedCallback;

        public static int SendCustom(NotificationParams notificationParams)
        {
            Scheduled.Add(new KeyValuePair<DateTime, NotificationParams>(DateTime.Now + notificationParams.Delay, notificationParams));
            return notificationParams.Id;
        }

        public static void CancelAll() { Scheduled.Clear(); }

        public static NotificationCallback GetNotificationCallback() { return TappedCallback; }
    }
}
