/*
 * Keeps the player's hint count in PlayerPrefs, five until first saved, and posts
 * HintsCountUpdated after every change.
 */
using UnityEngine;

public static class Hints
{
	const string kHintsKey = "Hints";
	const int defaultHintsCount = 5;

	public static int GetHints()
	{
		return PlayerPrefs.GetInt(kHintsKey, defaultHintsCount);
	}

	public static void AddHints(int value)
	{
		PlayerPrefs.SetInt(kHintsKey, GetHints() + value);
		NotificationCenter.DefaultCenter().PostNotification("HintsCountUpdated");
	}
}
