/*
 * Downloads the pop-up list once from baseUrl at startup and passes it to every OnPopUpsLoaded
 * subscriber.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;

public class PopUpTool : MonoBehaviour
{
	public delegate void PopUpsLoaded (List<PopUp> popups);
	public static PopUpsLoaded OnPopUpsLoaded;

	[SerializeField] string baseUrl;
	[SerializeField] List<PopUp> popups = new List<PopUp> ();

	IEnumerator Start()
	{
		if (!string.IsNullOrEmpty (baseUrl)) {
						WWW www = new WWW (baseUrl);
						yield return www;

						// A failed request, an empty body or JSON with no popups entry still
						// notifies subscribers, with the serialized list unchanged.
						if (string.IsNullOrEmpty (www.error) && !string.IsNullOrEmpty (www.text)) {
								IDictionary jDict = Json.Deserialize (www.text) as IDictionary;
								if (jDict != null && jDict.Contains ("popups")) {
										// Each entry must be a dictionary PopUp can read; a bad
										// entry throws, which ends the coroutine before any
										// subscriber is notified.
										foreach (var item in (jDict ["popups"] as IList)) {
												popups.Add (new PopUp (item as IDictionary));
										}
								}
						}
						www.Dispose ();

						if (OnPopUpsLoaded != null) {
								OnPopUpsLoaded (popups);
						}
				}
	}
}
