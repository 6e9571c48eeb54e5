/*
 * Shows a two-button dialog: a native alert on iPhone, a DialogManager select dialog on Android,
 * and a log line elsewhere. A confirmed choice runs onSuccess once, then clears it.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.Events;

public class NativePopUp : MonoBehaviour
{
	public UnityAction onSuccess;

	[DllImport("__Internal")] static extern void ShowAlert(string title, string message, string btn1, string btn2);
	[DllImport("__Internal")] static extern void SetupCallback(string gameObject, string callback);

	public void Show(string title, string message, string btn1, string btn2)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// Registers this object's name and the AlertViewClicked method as the target of the
			// native button callback.
			SetupCallback(this.name, "AlertViewClicked");
			ShowAlert(title, message, btn1, btn2);
		} else if (Application.platform == RuntimePlatform.Android) {
			DialogManager.Instance.SetLabel(btn1,btn2,string.Empty);
			DialogManager.Instance.ShowSelectDialog
			(title, 
				message,
				delegate(bool result) {
					if(result && onSuccess != null)
					{
						onSuccess();
						onSuccess = null;
					}
				});	
		} else {
			Debug.Log (string.Format ("[POP UP] | {0} | {1} || {2} | {3}", title, message, btn1, btn2));
		}
	}

    void AlertViewClicked(string msg)
    {
		// The message carries the pressed button index, and only index 1 runs onSuccess; int.Parse
		// throws on a non-numeric message.
		if (int.Parse (msg) == 1) {
						if (onSuccess != null) {
								onSuccess ();
						}
						onSuccess = null;
				}
    }
}
