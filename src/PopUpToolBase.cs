/*
 * Base for one screen's offer pop-up. When the list loads it keeps the pop-ups for its screen, and
 * Activate, run by the notification named after the screen, shows the first one whose link is not
 * yet stored in PlayerPrefs. Confirming opens the link, and on returning after more than 60
 * seconds, Process stores the link so that pop-up is skipped from then on.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(NativePopUp))]
public class PopUpToolBase : MonoBehaviour
{
	[SerializeField] PopUpScreen screen;
	[SerializeField] protected System.Collections.Generic.List<PopUp> popups;
	protected NativePopUp nativePopUp;
	protected bool isRequestConfirmed;
	protected DateTime startTime;
	PopUpTool.PopUpsLoaded onPopUpsLoaded;

	static bool hasPopUpsBase = true;

	void Awake ()
	{
		// The handler is kept in a field so OnDestroy can unsubscribe the same delegate.
		PopUpTool.OnPopUpsLoaded += onPopUpsLoaded = delegate(System.Collections.Generic.List<PopUp> _popups) {
						foreach (PopUp popup in _popups) {
								if (popup.screen.Equals (screen.ToString (), StringComparison.OrdinalIgnoreCase)) {
										popups.Add (popup);
								}
						}

						SetHasPopUps (GetActivePopUp () != null);
				};
		nativePopUp = GetComponent<NativePopUp> ();
		NotificationCenter.DefaultCenter ().AddObserver (this, screen.ToString (), "Activate");
	}

	void OnDestroy ()
	{
		PopUpTool.OnPopUpsLoaded -= onPopUpsLoaded;
	}

	public void Activate ()
	{
		PopUp popup = GetActivePopUp ();

		SetHasPopUps (popup != null);

		if (GetHasPopUps ()) {
						nativePopUp.onSuccess = delegate {
								isRequestConfirmed = true;
								startTime = System.DateTime.Now;
								Application.OpenURL (popup.link);
						};

						nativePopUp.Show (popup.title, 
		                              popup.description, 
		                              popup.linkButton, 
		                              popup.closeButton);
				} else {
						NoPopUps ();
				}
	}

	public virtual void SetHasPopUps (bool value)
	{
		hasPopUpsBase = value;
	}

	public virtual bool GetHasPopUps ()
	{
		return hasPopUpsBase;
	}

	protected virtual void NoPopUps ()
	{
		Debug.Log ("No pop ups");
	}

	protected virtual void Process (PopUp popup)
	{
		PlayerPrefs.SetString (popup.link, popup.link);
	}

	void OnApplicationPause (bool isPause)
	{
		if (!isPause && isRequestConfirmed) {
			isRequestConfirmed = false;

			double seconds = System.DateTime.Now.Subtract (startTime).TotalSeconds;

			// Example: coming back 45 seconds after the link opened grants nothing and clears the
			// confirmation, so the offer has to be accepted again.
			if (seconds > 60) {
				Process(GetActivePopUp());
			}
		}
	}

	public PopUp GetActivePopUp ()
	{
		foreach (PopUp popup in popups) {
						// A pop-up counts as used once PlayerPrefs has a key equal to its link,
						// the key Process writes.
						if (!PlayerPrefs.HasKey (popup.link)) {
								return popup;
						}
				}
				return null;
	}
}
