/*
 * Drives a reward-video button. On Start it fills in placeholder app and zone identifiers and sets
 * the disabled overlay from current ad availability. It then registers itself as the AdColony
 * availability and reward handler, and configures the SDK once per process. Pressing the button
 * offers the video when one is available, and otherwise shows the button as unavailable. A
 * successful reward adds the awarded amount to the coins.
 */
using UnityEngine;



public class AdColonyButton : MonoBehaviour {
	/// <summary>
	/// Static, so Configure runs once even when several buttons start or the scene reloads.
	/// </summary>
	private static bool initialised = false;
	public GameObject activeButton;
	public GameObject disabledButton;
	[HideInInspector]
	public string appVersion = string.Empty;
	[HideInInspector]
	public string appId = string.Empty;
	[HideInInspector]
	public string zoneId = string.Empty;
	
	public void Start()
	{
		ConfigureZoneString();

		OnAdAvailabilityChange(AdColony.IsVideoAvailable(zoneId), zoneId);
		// These are assignments rather than additions, so the most recently started button
		// replaces any earlier handler.
		AdColony.OnAdAvailabilityChange = OnAdAvailabilityChange;
		AdColony.OnV4VCResult = OnAdCompleted;

		if (initialised == false)
		{
			AdColony.Configure(appVersion, appId, new string[] { zoneId });

			initialised = true;
		}
	}
	
	void OnDestroy()
	{
		// Reports that come before the next button's Start must not reach this destroyed one.
		if (AdColony.OnAdAvailabilityChange == OnAdAvailabilityChange)
		{
			AdColony.OnAdAvailabilityChange = null;
		}
	}
	
	public void ConfigureZoneString()
	{
		appId = "YOUR_ADCOLONY_APP_ID";
		zoneId = "YOUR_ADCOLONY_ZONE_ID";
		appVersion = "1.0";
	}
	
	public void OnAdAvailabilityChange(bool available, string zoneIdChanged)
	{
		if (zoneId == zoneIdChanged)
		{
			// The overlay shows exactly when no ad is available; reports for other zones are
			// ignored.
			disabledButton.SetActive(!available);
		}
	}
	
	public void OnAdCompleted(bool success, string currencyName, int currencyAwarded)
	{
		if (success)
		{
			GameManager.Coins += currencyAwarded;
		}
	}
	
	public void OnButtonPressed()
	{
		if (AdColony.IsVideoAvailable(zoneId))
		{
			Debug.Log("showing v4vc ad");
			AdColony.OfferV4VC(true, zoneId);
		}
		else
		{
			Debug.Log("no ad colony video available");
			OnAdAvailabilityChange(false, zoneId);
		}
	}
}
