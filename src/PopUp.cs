/*
 * Holds the data for one offer pop-up, read from a deserialized JSON dictionary.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PopUp
{
	public string title;
	public string description;
	public int credit;
	public string linkButton;
	public string closeButton;
	public string link;
	public int timer;
	public string screen;

	/// <summary>
	/// Every key must be present with a non-null value, or the ToString call throws; credit and
	/// timer must also parse as integers.
	/// </summary>
	public PopUp (System.Collections.IDictionary dict)
	{
		title = dict["title"].ToString ();
		description = dict["description"].ToString ();
		credit = int.Parse (dict["credit"].ToString ());
		linkButton = dict["link_button_text"].ToString ();
		closeButton = dict["close_button_text"].ToString ();
		link = dict["button_link"].ToString ();
		timer = int.Parse (dict ["timer"].ToString ());
		screen = dict ["screen"].ToString ();
	}
}
