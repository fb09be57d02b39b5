/// <summary>
/// Declares three zone kinds, None, Interstitial and V4VC, valued 0 to 2.
/// </summary>
public enum ADCVideoZoneType
{
	None,
	Interstitial,
	V4VC
};
