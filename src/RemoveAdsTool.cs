/*
 * Turns a confirmed pop-up into an ad-free period. Credit counts hours added to the current time
 * and stored as ShowAdsTime_Seconds; then the banner is removed and ToggleRemoveAdsButton is
 * posted. ShouldShowAds and DelayToShowAds compare the stored time with the current time.
 */
using UnityEngine;
using System;
using System.Globalization;

public class RemoveAdsTool : PopUpToolBase
{
	static bool hasPopUpsRemoveAds = true;

	public static bool ShouldShowAds ()
	{
		Debug.Log("[ShouldShowAds] " + DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds + " " + GetShowAdsTime());
		// Times are seconds since DateTime.MinValue, stored as a double in a string, as a float cannot
		// hold them to the second. When the key is absent it reads 0, so ads show.
		return DateTime.Now.Subtract (DateTime.MinValue).TotalSeconds > GetShowAdsTime ();
	}

	public static float DelayToShowAds()
	{
		Debug.Log("[DelayToShowAds] " + (GetShowAdsTime () - DateTime.Now.Subtract (DateTime.MinValue).TotalSeconds));
		// Negative once the stored end time has passed.
		return (float)(GetShowAdsTime () - DateTime.Now.Subtract (DateTime.MinValue).TotalSeconds);
	}

	static double GetShowAdsTime ()
	{
		double seconds;
		double.TryParse (PlayerPrefs.GetString ("ShowAdsTime_Seconds"), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
		return seconds;
	}

	protected override void Process (PopUp popup)
	{
		base.Process (popup);

		// Example: a credit of 2 gives 2*60*60 = 7200 seconds.
		float seconds = popup.credit*60*60;

		// The end time moves only when the remaining ad-free time is shorter than the new grant,
		// so a longer period already running is kept; an ended period gives a negative delay, so
		// any positive grant applies.
		if(DelayToShowAds() < seconds)
		{
			PlayerPrefs.SetString("ShowAdsTime_Seconds", (DateTime.Now.Subtract (DateTime.MinValue).TotalSeconds + seconds).ToString ("R", CultureInfo.InvariantCulture));
		}

		admob.Admob.Instance().removeBanner("defaultBanner");
		NotificationCenter.DefaultCenter().PostNotification("ToggleRemoveAdsButton");
	}

	protected override void NoPopUps ()
	{
		base.NoPopUps ();

		NotificationCenter.DefaultCenter().PostNotification("ToggleRemoveAdsButton");
	}

	public override void SetHasPopUps (bool value)
	{
		hasPopUpsRemoveAds = value;

		// Posting here refreshes the remove-ads button whenever availability changes.
		NotificationCenter.DefaultCenter ().PostNotification ("ToggleRemoveAdsButton");
	}

	public override bool GetHasPopUps ()
	{
		return hasPopUpsRemoveAds;
	}
}
