/// <summary>
/// Offer screens; each name is matched, ignoring case, against a pop-up's screen field.
/// </summary>
public enum PopUpScreen
{
	RemoveAds,
	MoreHints,
	MoreEnergy
}
