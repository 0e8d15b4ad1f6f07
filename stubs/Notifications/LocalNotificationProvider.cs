// Stand-in for the device's local notification service (no device here): it shows nothing, and records what the game schedules and cancels.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LocalNotifications
{
    public class ScheduledNotification
    {
        public int Id;
        public string Title;
        public string Text;
        public string Icon;
        public DateTime When;
    }

    public class LocalNotificationProvider
    {
        // The notifications pending on the device.
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();
        static int s_LastId;

        public int ScheduleLocalNotification(string title, string text, string icon, DateTime when)
        {
            var notification = new ScheduledNotification { Id = ++s_LastId, Title = title, Text = text, Icon = icon, When = when };
            Scheduled.Add(notification);
            Debug.Log("Local notification " + notification.Id + " scheduled for " + when.ToString("u") + ": " + title + " - " + text);
            return notification.Id;
        }

        public void CancelLocalNotification(int id)
        {
            Scheduled.RemoveAll(n => n.Id == id);
        }
    }
}
