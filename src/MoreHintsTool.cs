/*
 * Pop-up tool whose confirmed offer adds the pop-up's credit to the hint count, with its own
 * static availability flag.
 */
using UnityEngine;

public class MoreHintsTool : PopUpToolBase
{
	static bool hasPopUpsHints = true;

	protected override void Process (PopUp popup)
	{
		base.Process (popup);

		Hints.AddHints(popup.credit);
	}

	public override void SetHasPopUps (bool value)
	{
		hasPopUpsHints = value;
	}

	public override bool GetHasPopUps ()
	{
		return hasPopUpsHints;
	}
}
