using System;
using System.Collections.Generic;
using LocalNotifications;
using UnityEngine;

// Local notifications: set up when the game starts, and the queued ones handed to the device when the game is left.
public class NotificationsMNG : MonoBehaviour
{
    protected LocalNotificationProvider m_notificationProvider;

    readonly List<TelvanoNotificationData> m_toSchedule = new List<TelvanoNotificationData>();

    void Start()
    {
        Init();
    }

    void OnApplicationQuit()
    {
        ScheduleNotifications();
    }

    protected virtual void Init()
    {
        m_notificationProvider = new LocalNotificationProvider();
    }

    protected void AddNotificationToSchedule(string text, string title, string icon, DateTime when)
    {
        m_toSchedule.Add(new TelvanoNotificationData(text, title, icon, when));
    }

    public virtual void ScheduleNotifications()
    {
        foreach (TelvanoNotificationData notification in m_toSchedule)
            notification.Id = m_notificationProvider.ScheduleLocalNotification(notification.Title, notification.Text, notification.Icon, notification.When);
        m_toSchedule.Clear();
    }
}
