using UnityEngine;
using System;

public class RemoveAdsTool : PopUpToolBase
{
	static bool hasPopUpsRemoveAds = true;

	public static bool ShouldShowAds ()
	{
		Debug.Log("[ShouldShowAds] " + DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds + " " + PlayerPrefs.GetFloat("ShowAdsTime_Seconds"));
		// Times are seconds since DateTime.MinValue, stored as a float. When the key is absent it
		// reads 0, so ads show.
		return (float)DateTime.Now.Subtract (DateTime.MinValue).TotalSeconds > PlayerPrefs.GetFloat ("ShowAdsTime_Seconds");
	}

	public static float DelayToShowAds()
	{
		Debug.Log("[DelayToShowAds] " + (PlayerPrefs.GetFloat ("ShowAdsTime_Seconds") - DateTime.Now.Subtract (DateTime.MinValue).TotalSeconds));
		return PlayerPrefs.GetFloat ("ShowAdsTime_Seconds") - (float)DateTime.Now.Subtract (DateTime.MinValue).TotalSeconds;
	}

	protected override void Process (PopUp popup)
	{
		base.Process (popup);

		// Here credit is in hours, so 2 gives 7200 seconds.
		float seconds = popup.credit*60*60;

		// An existing ad-free period is only extended, never shortened.
		if(DelayToShowAds() < seconds)
		{
			PlayerPrefs.SetFloat("ShowAdsTime_Seconds", (float)DateTime.Now.Subtract (DateTime.MinValue).TotalSeconds + seconds);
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

		// This notification keeps the remove-ads button's visibility in step with the flag.
		NotificationCenter.DefaultCenter ().PostNotification ("ToggleRemoveAdsButton");
	}

	public override bool GetHasPopUps ()
	{
		return hasPopUpsRemoveAds;
	}
}
