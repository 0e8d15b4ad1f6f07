/*
 * A static event bus. Components register per event type, and Notify sends a Unity SendMessage
 * whose method name is the enum value's name to each registered component. The dictionary and
 * per-type lists are created on first Subscribe, and Notify returns quietly before then.
 */
using System.Collections.Generic;
using UnityEngine;
using Telvano.Debugging;

public static class SSHeroEvents
{
	public enum SSHEventTypes
	{
		OnEnergyUpdated,
		OnStarsUpdated,
		OnRetryStart,
		OnCoinsUpdated,
		OnPopularityCurrencyUpdated,
		OnFacebookLoged,
		OnPlayfabLoggedIn,
		OnLevelEnd,
		OnGoalLocal,
		OnGoalVisitor,
		OnRetryLevel,
		OnLevelIntro,
		OnLocalize,
		OnLevelOutro,
		OnDataLoaded,
		OnCelebrationStart,
		OnCelebrationEnd,
		OnNewFBSession
	}


	public static Dictionary<SSHEventTypes, List<Component>> m_subscribers;
	#region Base Events Functions

	public static void Subscribe(SSHEventTypes type, Component subscriber)
	{
		Debugger.Log("HIGHLIGHTS", "Subscribe: " + subscriber.gameObject.name + " " + type);
		if(m_subscribers == null)
			m_subscribers = new Dictionary<SSHEventTypes, List<Component>>();

		if(!m_subscribers.ContainsKey(type))
			m_subscribers[type] = new List<Component>();

		// Duplicates are not checked, so a component subscribed twice receives each message twice.
		m_subscribers[type].Add(subscriber);
	}

	public static void Notify(SSHEventTypes type)
	{
		if(m_subscribers == null) return;
		if(!m_subscribers.ContainsKey(type)) return;

		foreach(Component subscriber in m_subscribers[type])
		{
			// A destroyed component compares equal to null in Unity, so it is skipped but stays in
			// the list.
			if(subscriber != null)
				subscriber.SendMessage(type.ToString(), SendMessageOptions.DontRequireReceiver);
		}
	}
	#endregion
}
