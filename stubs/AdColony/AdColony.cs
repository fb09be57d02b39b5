// Stand-in for the AdColony plug-in: rewarded-video zones that become available on a later frame; a "played" video reports its reward on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
	public const string RewardCurrency = "coins";
	public const int RewardAmount = 10;   // every zone's reward per video watched

	public static Action<bool, string> OnAdAvailabilityChange;       // (available, zoneId)
	public static Action<bool, string, int> OnV4VCResult;            // (success, currencyName, amount)

	static readonly Dictionary<string, bool> zones = new Dictionary<string, bool>(); // zone -> video available
	static int generation;

	static AdColony()
	{
		Host.Resetting += () => { zones.Clear(); OnAdAvailabilityChange = null; OnV4VCResult = null; generation++; };
	}

	static void Later(Action action)
	{
		int g = generation;
		Host.Later(() => { if (g == generation) action(); });
	}

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		Debug.Log("[adcolony] configured app " + appId + " " + appVersion + ", zones " + string.Join(", ", zoneIds));
		foreach (string zone in zoneIds)
		{
			zones[zone] = false;
			Later(() =>
			{
				zones[zone] = true;
				Debug.Log("[adcolony] video available in zone " + zone);
				OnAdAvailabilityChange?.Invoke(true, zone);
			});
		}
	}

	public static bool IsVideoAvailable(string zoneId)
	{
		bool available;
		return zoneId != null && zones.TryGetValue(zoneId, out available) && available;
	}

	public static bool OfferV4VC(bool showPrePopup, string zoneId)
	{
		if (!IsVideoAvailable(zoneId)) { Debug.Log("[adcolony] no video in zone " + zoneId); return false; }
		Debug.Log("[adcolony] playing video in zone " + zoneId);
		Later(() =>
		{
			Debug.Log("[adcolony] video watched: reward " + RewardAmount + " " + RewardCurrency);
			OnV4VCResult?.Invoke(true, RewardCurrency, RewardAmount);
		});
		return true;
	}
}
