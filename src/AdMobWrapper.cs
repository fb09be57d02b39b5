/*
 * Static wrapper over the Google Mobile Ads banner and interstitial APIs. Only one banner exists
 * at a time, and asking for a different banner type destroys the old one and loads the new one.
 * End-of-round interstitials take two calls. The first call starts loading and runs the callback
 * at once. A later call shows the ad once it is loaded and at least 90 seconds have passed since
 * the last one; it then mutes environment music and holds the callback. KillInterstitial runs when
 * the ad closes, fails or leaves the app. It fires the held callback and resets the flags, so the
 * next call starts a fresh load.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;



public class AdMobWrapper : MonoBehaviour
{
	/// <summary>
	/// Starts at -1, so the first interstitial can show only once currentTime - (-1) &gt;= 90, that
	/// is at 89 seconds of real time.
	/// </summary>
	private static float timeOfLastEORInterstitial = -1;

	private static GameObject es;



	/*
	 * banner control
	 */
	
	public static BannerView currentBanner = null;
	private static BannerType currentBannerType;
	
	public static void ShowBanner(BannerType type)
	{
		// The same type keeps the existing banner rather than reloading it; a different type falls
		// through and replaces it.
		if (currentBanner != null && currentBannerType == type) return;
	
		string bannerAdUnitID = TypeToID(type);
		// TypeToID gives null outside iOS and Android, so any current banner stays in place there.
		if (bannerAdUnitID != null)
		{
			KillBanner();
			if (DisplayBannerType(type))
			{
				currentBanner = new BannerView(bannerAdUnitID, AdSize.Banner, BannerPosition(type));
				currentBanner.LoadAd(new AdRequest.Builder().Build());
				currentBannerType = type;
			}
		}
	}
	
	public static void KillBanner()
	{
		if (currentBanner != null)
		{
			currentBanner.Hide();
			currentBanner.Destroy();
			currentBanner = null;
		}
	}
	
	
	
	/*
	 * interstitial control
	 */
	
	public static InterstitialAd currentInterstitial = null;
	private static InterstitialType currentInterstitialType;
	public static bool currentInterstitialShowing = false;
	
	private static bool interstitialLoading = false;
	private static bool interstitialLoaded = false;
	
	private static InterstitialCallback interstitialCallback;
	
	private static void ShowInterstitial(InterstitialType type)
	{
		if (currentInterstitial != null && currentInterstitialType == type) return;
	
		string interstitialAdUnitID = TypeToID(type);
		if (interstitialAdUnitID != null)
		{
			// This also fires any pending callback and clears the loading flags before the new ad
			// is created.
			KillInterstitial();
		
			currentInterstitial = new InterstitialAd(interstitialAdUnitID);
			currentInterstitial.AdLoaded += HandleAdLoaded;
			currentInterstitial.AdFailedToLoad += HandleAdFailedToLoad;
			currentInterstitial.AdOpened += HandleAdOpened;
			currentInterstitial.AdClosed += HandleAdClosed;
			currentInterstitial.AdClosing += HandleAdClosing;
			currentInterstitial.AdLeftApplication += HandleAdLeftApplication;
		
			currentInterstitial.LoadAd(new AdRequest.Builder().Build());
		}
	}
	
	public static void ShowEORInterstitial(InterstitialCallback cb)
	{
		DebugPrint("ShowEORInterstitial");
		
		float delay = 90;
		float currentTime = Time.realtimeSinceStartup;
		
		// The first call, or the first after a kill, only starts loading. The flag is set even
		// when no ad unit exists, so on other platforms later calls skip the show branch and just
		// run the callback.
		if (!interstitialLoading)
		{
			ShowInterstitial(InterstitialType.EndOfRound);
			interstitialLoading = true;
		}
		else if (interstitialLoaded && (currentTime - timeOfLastEORInterstitial >= delay))
		{
			// The ad is loaded and the gap has passed, so the callback is deferred until the ad is
			// killed.
			Debug.Log("showing interstitial");
			currentInterstitial.Show();
			currentInterstitialShowing = true;
			timeOfLastEORInterstitial = currentTime;
			
			interstitialCallback = cb;
			SetEnvironmentMusic(false);
			return;
		}
		
		// Example: shown at 100s and called again at 130s gives 90 - 30 = 60s. The value is only
		// logged, and it goes negative when the gap has passed but the ad is still loading.
		float timeRemaining = delay - (currentTime - timeOfLastEORInterstitial);
		Debug.Log("time until next ad: " + timeRemaining + "s");
		
		// When no ad is shown, the callback runs straight away so the caller's flow continues.
		if (cb != null) cb();
		
		SetEnvironmentMusic(true);
	}
	
	public static void KillInterstitial()
	{
		if (currentInterstitial != null)
		{
			if (interstitialCallback != null)
			{
				// It is cleared after being called, so each stored callback fires once.
				interstitialCallback();
				interstitialCallback = null;
			}
			
			SetEnvironmentMusic(true);
			
			currentInterstitial.Destroy();
			currentInterstitial = null;
		}
		// These reset even when no interstitial exists, so the next ShowEORInterstitial always
		// begins with a load.
		currentInterstitialShowing = false;
		
		interstitialLoaded = false;
		interstitialLoading = false;
	}
	
	
	
	/*
	 * helpers
	 */
	
	private static string TypeToID(BannerType type)
	{
		// Other platforms match neither branch and get null, which callers treat as "no ad".
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			switch (type)
			{
				case BannerType.MainMenu: return "YOUR_IOS_MAIN_MENU_BANNER_AD_UNIT_ID";
				case BannerType.PauseMenu: return "YOUR_IOS_PAUSE_MENU_BANNER_AD_UNIT_ID";
				case BannerType.Store: return "YOUR_IOS_STORE_BANNER_AD_UNIT_ID";
			}
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			switch (type)
			{
				case BannerType.MainMenu: return "YOUR_ANDROID_MAIN_MENU_BANNER_AD_UNIT_ID";
				case BannerType.PauseMenu: return "YOUR_ANDROID_PAUSE_MENU_BANNER_AD_UNIT_ID";
				case BannerType.Store: return "YOUR_ANDROID_STORE_BANNER_AD_UNIT_ID";
			}
		}
		
		return null;
	}
	
	private static string TypeToID(InterstitialType type)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			switch (type)
			{
				case InterstitialType.EndOfRound: return "YOUR_IOS_END_OF_ROUND_INTERSTITIAL_AD_UNIT_ID";
			}
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			switch (type)
			{
				case InterstitialType.EndOfRound: return "YOUR_ANDROID_END_OF_ROUND_INTERSTITIAL_AD_UNIT_ID";
			}
		}
		
		return null;
	}
	
	private static AdPosition BannerPosition(BannerType type)
	{
		switch (type)
		{
			case BannerType.MainMenu: return AdPosition.Top;
			case BannerType.PauseMenu: return AdPosition.Bottom;
			case BannerType.Store: return AdPosition.Bottom;
		}
	
		// Unmatched types fall back to the bottom of the screen.
		return AdPosition.Bottom;
	}
	
	private static bool DisplayBannerType(BannerType type)
	{
		switch (type)
		{
			case BannerType.MainMenu: return true;
			case BannerType.PauseMenu: return true;
			case BannerType.Store: return true;
		}
		
		return false;
	}
	
	
	
	/*
	 * callbacks
	 */
	
	private static void HandleAdLoaded(object sender, EventArgs args)
	{
		DebugPrint("HandleAdLoaded");
		
		// Comparing the sender ignores events from an interstitial that has already been replaced.
		if (sender == currentInterstitial) interstitialLoaded = true;
	}

	private static void HandleAdFailedToLoad(object sender, EventArgs args)
	{
		DebugPrint("HandleAdFailedToLoad");
		
		// A failed load clears everything, so the next end-of-round call retries loading.
		if (sender == currentInterstitial) KillInterstitial();
	}

	private static void HandleAdOpened(object sender, EventArgs args)
	{
		DebugPrint("HandleAdOpened");
	}
	
	private static void HandleAdClosing(object sender, EventArgs args)
	{
		DebugPrint("HandleAdClosing");			
	}

	private static void HandleAdClosed(object sender, EventArgs args)
	{
		DebugPrint("HandleAdClosed");
		
		if (sender == currentInterstitial) KillInterstitial();
	}

	private static void HandleAdLeftApplication(object sender, EventArgs args)
	{
		DebugPrint("HandleAdLeftApplication");
		
		if (sender == currentInterstitial) KillInterstitial();
	}
	
	private static void DebugPrint(string message)
	{
		Debug.Log("[### AdMob ###] " + message);
	}
	
	private static void SetEnvironmentMusic(bool active)
	{
		GameManager.SetEnvironmentMusic(active);
	}
	
	/// <summary>
	/// Run once the end-of-round ad flow is over, either immediately or after the ad is dismissed.
	/// </summary>
	public delegate void InterstitialCallback();
}
