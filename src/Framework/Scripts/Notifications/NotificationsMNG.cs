using System;
using System.Collections.Generic;
using LocalNotifications;
using UnityEngine;

// Local notifications: set up when the game starts, and the queued ones handed to the device when the game is left
// (quit or sent to the background); those handed on a pause are taken back when the game comes back.
public class NotificationsMNG : MonoBehaviour
{
    protected LocalNotificationProvider m_notificationProvider;

    readonly List<TelvanoNotificationData> m_toSchedule = new List<TelvanoNotificationData>();
    readonly List<int> m_scheduledIds = new List<int>();

    void Start()
    {
        Init();
    }

    void OnApplicationQuit()
    {
        ScheduleNotifications();
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
            ScheduleNotifications();
        else
            CancelScheduledNotifications();
    }

    void CancelScheduledNotifications()
    {
        foreach (int id in m_scheduledIds)
            m_notificationProvider.CancelLocalNotification(id);
        m_scheduledIds.Clear();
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
        CancelScheduledNotifications();
        foreach (TelvanoNotificationData notification in m_toSchedule)
        {
            notification.Id = m_notificationProvider.ScheduleLocalNotification(notification.Title, notification.Text, notification.Icon, notification.When);
            m_scheduledIds.Add(notification.Id.Value);
        }
        m_toSchedule.Clear();
    }
}
