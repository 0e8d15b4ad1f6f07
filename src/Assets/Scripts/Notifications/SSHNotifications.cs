/*
 * Builds local notifications from player progress, queues them on the base scheduler and records
 * their ids as a JSON array in a file under persistent data. On iPhone, Init reads that file back
 * and cancels each recorded id. Each builder returns null when no player name is set, and null
 * entries are skipped both when scheduling and when saving.
 */
using System.IO;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Debugger = Telvano.Debugging.Debugger;

public class SSHNotifications : NotificationsMNG
{
	override protected void Init()
	{
		base.Init();
		// On iPhone only, this cancels the ids saved by the last ScheduleNotifications call,
		// through m_notificationProvider, before anything new is queued.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			List<int> sentNotificationsIds = GetSavedNotificationIds();
			foreach(int id in sentNotificationsIds)
			{
				m_notificationProvider.CancelLocalNotification(id);
			}
		}
	}

	public override void ScheduleNotifications()
	{
		List<TelvanoNotificationData> sentNotifications = GetNotificationList();
		foreach(TelvanoNotificationData notificationData in GetNotificationList())
		{
			if (notificationData != null)
				AddNotificationToSchedule(notificationData.Text, notificationData.Title, notificationData.Icon, notificationData.When);
		}
		// Entries are added with AddNotificationToSchedule before the base scheduling runs, and
		// the ids are written only after it.
		base.ScheduleNotifications();
		SaveSentNotificationIds(sentNotifications);
	}

    List<TelvanoNotificationData> GetNotificationList()
    {
        List<TelvanoNotificationData> notificationsList = new List<TelvanoNotificationData>();
		notificationsList.Add(GetEnergyNotification());
		notificationsList.Add(GetFansNotification());
        return notificationsList;
    }

    TelvanoNotificationData GetEnergyNotification()
    {
		if (string.IsNullOrEmpty(SSHProgressData.Instance.PlayerName))
			return null;
		// A result of zero minutes returns null, so no full-energy notification is queued when
		// there is nothing left to wait for.
		int minutes = EnergyRecovery.GetRemainingTimeForFullRecovery();
		if (minutes == 0)
			return null;
		string energyNotification = Localization.Get("K_NotificationFullEnergy").Replace("$PlayerName", SSHProgressData.Instance.PlayerName);
        // On Android only, each percent sign is doubled, so "50%" becomes "50%%".
        if (Application.platform == RuntimePlatform.Android)
            energyNotification = energyNotification.Replace("%", "%%");
        Debugger.Log("HIGHLIGHTS", "ScheduleFullEnergy -> minutes: " + minutes + " when: " + System.DateTime.Now.AddMinutes(minutes));
        return new TelvanoNotificationData(energyNotification, "Soccer Star 2017 ", "", System.DateTime.Now.AddMinutes(minutes));
    }

    TelvanoNotificationData GetFansNotification()
    { 
        // The notification fires one day after scheduling: one scheduled at 18:00 fires at 18:00
        // the next day.
        int days= 1;
        if (string.IsNullOrEmpty(SSHProgressData.Instance.PlayerName))
            return null;
        string fansNotification = Localization.Get("K_NotificationFansWaiting").Replace("$PlayerName", SSHProgressData.Instance.PlayerName);
        return new TelvanoNotificationData(fansNotification, "Soccer Star Hero", "", System.DateTime.Now.AddDays(days));
    }

    void SaveSentNotificationIds(List<TelvanoNotificationData> notifications)
    {
        if (notifications == null)
            return;

        Debugger.Log("JSON","Guardando notificaciones enviadas en formato JSON...");

        JSONArray sentNotificationIdArray = new JSONArray();

        foreach (TelvanoNotificationData notification in notifications)
        {
            if (notification == null)
                continue;
            Debugger.Log("HIGHLIGHTS", "ScheduledNotification: " + notification.Title + " " + notification.Text + " " + notification.When);
            if(notification != null && notification.Id != null)
                sentNotificationIdArray.Add(notification.Id.ToString());
        }

        // File.CreateText overwrites any earlier file, so only the latest batch of ids is kept;
        // each id is stored as a string in the array.
        StreamWriter sw = File.CreateText(Application.persistentDataPath + "/SentNotificationsIds.txt");
        sw.WriteLine(sentNotificationIdArray.ToString());
        sw.Close();

        Debugger.Log("JSON","Notificaciones enviadas guardadas correctamente");
    }

    List<int> GetSavedNotificationIds()
    {
        Debugger.Log("JSON", "Cargando notificaciones envíadas desde el archivo JSON...");

        List<int> notificationIds = new List<int>();

        if (File.Exists(Application.persistentDataPath + "/SentNotificationsIds.txt"))
        {
            StreamReader sr = File.OpenText(Application.persistentDataPath + "/SentNotificationsIds.txt");
            string jsonString = sr.ReadToEnd();
            sr.Close();

            // AsInt parses each stored string back to an int. When the file is missing, the list
            // stays empty and Init cancels nothing.
            JSONArray notificationsArray = JSON.Parse(jsonString).AsArray;
            for (int i = 0; i < notificationsArray.Count; ++i)
            {
                int notificationId = notificationsArray[i].AsInt;
                notificationIds.Add(notificationId);
            }
        }

        Debugger.Log("JSON", "Notificaciones cargado correctamente");
        return notificationIds;
    }
}
