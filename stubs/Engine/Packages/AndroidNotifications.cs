// Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications): keeps and logs the scheduled notifications.
using System;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications.Enums;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications.Enums
{
    public enum NotificationIcon { Lullo }
}

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        public static readonly List<(TimeSpan delay, string title, string message)> Scheduled = new List<(TimeSpan, string, string)>();

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor,
            NotificationIcon smallIcon = NotificationIcon.Lullo, bool silent = false)
        {
            // This stub only records and logs the call; the library schedules a real Android
            // notification.
            Scheduled.Add((delay, title, message));
            Debug.Log($"Notification scheduled in {delay}: {title} - {message}");
            return Scheduled.Count;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            Debug.Log("Notifications cancelled");
        }
    }
}
