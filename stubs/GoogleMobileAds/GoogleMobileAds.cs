// Stand-in for the Google Mobile Ads plug-in: banners and interstitials that show nothing, print what they do and report their events on later frames.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView
	{
		readonly string adUnitId;
		readonly AdPosition position;

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			this.adUnitId = adUnitId;
			this.position = position;
		}

		public void LoadAd(AdRequest request) { Debug.Log("[ads] banner " + adUnitId + " shown at " + position); }
		public void Hide() { Debug.Log("[ads] banner " + adUnitId + " hidden"); }
		public void Destroy() { Debug.Log("[ads] banner " + adUnitId + " destroyed"); }
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> AdLoaded, AdFailedToLoad, AdOpened, AdClosing, AdClosed, AdLeftApplication;

		static int generation; // events still pending from before a Host.Reset are dropped
		static InterstitialAd() { Host.Resetting += () => generation++; }

		readonly string adUnitId;
		bool loaded, showing, destroyed;

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

		void Later(Action action, int frames)
		{
			int g = generation;
			Host.Later(() => { if (g == generation && !destroyed) action(); }, frames);
		}

		public void LoadAd(AdRequest request)
		{
			Debug.Log("[ads] interstitial " + adUnitId + " loading");
			Later(() => { loaded = true; Debug.Log("[ads] interstitial loaded"); AdLoaded?.Invoke(this, EventArgs.Empty); }, 1);
		}

		// Nothing is reported inside Show: opened on the next frame, closed by the player on the frame after.
		public void Show()
		{
			if (!loaded || showing) { Debug.Log("[ads] interstitial not ready, not shown"); return; }
			showing = true;
			Debug.Log("[ads] interstitial shown");
			Later(() => AdOpened?.Invoke(this, EventArgs.Empty), 1);
			Later(() =>
			{
				showing = loaded = false;
				Debug.Log("[ads] interstitial closed");
				AdClosing?.Invoke(this, EventArgs.Empty);
				if (!destroyed) AdClosed?.Invoke(this, EventArgs.Empty);
			}, 2);
		}

		public void Destroy()
		{
			destroyed = true;
			Debug.Log("[ads] interstitial destroyed");
		}
	}
}
