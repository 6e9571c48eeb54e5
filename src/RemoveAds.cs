using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using admob;
using System.Collections;

public class RemoveAds : MonoBehaviour
{
	[SerializeField] Button button;

	void Awake ()
	{
		ToggleRemoveAdsButton ();

		NotificationCenter.DefaultCenter ().AddObserver (this, "ToggleRemoveAdsButton");

		button.onClick.AddListener(delegate {
			NotificationCenter.DefaultCenter().PostNotification(PopUpScreen.RemoveAds.ToString());
		});

		//If no ads should be shown then we remove them
		if (!RemoveAdsTool.ShouldShowAds ()) {
			Admob.Instance ().removeBanner ("defaultBanner");

			/**
			 * Start a coroutine
			 * After expires a certaint time we will show the button 
			 * to remove ads again
			 */
			StartCoroutine (ShowAfterDelay ());
		}
	}

	void ToggleRemoveAdsButton ()
	{
		// GetHasPopUps reads a static flag, so a fresh instance reports the shared value.
		button.gameObject.SetActive (new RemoveAdsTool().GetHasPopUps() && RemoveAdsTool.ShouldShowAds());
	}

	IEnumerator ShowAfterDelay()
	{
		while (!RemoveAdsTool.ShouldShowAds ()) {
			// The check repeats after each wait, because a new reward can push the stored end time
			// later.
			yield return new WaitForSeconds(RemoveAdsTool.DelayToShowAds());
		}
		button.gameObject.SetActive (true);
	}
}
