/*
 * Keeps one shared registry from notification names to observers and method names; posting a name
 * calls that method by SendMessage on each observer's object. Observers are appended, so one added
 * twice is called twice, and the list is copied before sending, so a handler may add observers.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter
{
	static NotificationCenter defaultCenter;

	Dictionary<string, List<KeyValuePair<Component, string>>> observers = new Dictionary<string, List<KeyValuePair<Component, string>>>();

	public static NotificationCenter DefaultCenter()
	{
		if (defaultCenter == null)
			defaultCenter = new NotificationCenter();
		return defaultCenter;
	}

	public void AddObserver(Component observer, string name)
	{
		AddObserver(observer, name, name);
	}

	/// <summary>
	/// Posting name calls method on observer by SendMessage.
	/// </summary>
	public void AddObserver(Component observer, string name, string method)
	{
		if (!observers.ContainsKey(name))
			observers[name] = new List<KeyValuePair<Component, string>>();
		observers[name].Add(new KeyValuePair<Component, string>(observer, method));
	}

	public void PostNotification(string name)
	{
		if (!observers.ContainsKey(name))
			return;

		// Destroyed observers compare equal to null and are dropped.
		observers[name].RemoveAll(o => o.Key == null);
		foreach (var o in observers[name].ToArray())
		{
			o.Key.SendMessage(o.Value);
		}
	}
}
