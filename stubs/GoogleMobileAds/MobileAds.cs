// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): serves blank ads, raising every event on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		internal static bool failLoading;

		/// <summary>
		/// The app ID is ignored and nothing is set up, whereas the real SDK starts its
		/// initialization with it.
		/// </summary>
		public static void Initialize(string appId) { }

		/// <summary>Test hook: true makes later loads raise OnAdFailedToLoad instead of OnAdLoaded.</summary>
		public static void SetFailLoading(bool fail) { failLoading = fail; }

		/// <summary>Runs the steps one frame apart, starting next frame, while alive() holds.</summary>
		internal static void Later(Func<bool> alive, params Action[] steps) { Run(alive, steps, 0); }

		static void Run(Func<bool> alive, Action[] steps, int i)
		{
			if (i >= steps.Length) return;
			Engine.Later(() =>
			{
				if (!alive()) return;
				steps[i]();
				Run(alive, steps, i + 1);
			});
		}

		internal static AdFailedToLoadEventArgs NoFill() { return new AdFailedToLoadEventArgs { Message = "No fill" }; }
	}

	public class AdSize
	{
		public static AdSize SmartBanner { get { return new AdSize(); } }
	}

	public class AdRequest
	{
		public class Builder
		{
			/// <summary>
			/// The key and value are dropped, whereas the real builder adds them to the request as
			/// an extra parameter.
			/// </summary>
			public Builder AddExtra(string key, string value) { return this; }

			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class BannerView
	{
		bool destroyed;

		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		/// <summary>
		/// The unit ID, size and position are ignored, and no banner is laid out on screen as it is
		/// in the real SDK.
		/// </summary>
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

		public void LoadAd(AdRequest request)
		{
			bool fail = MobileAds.failLoading;
			MobileAds.Later(() => !destroyed, () =>
			{
				if (fail) { if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, MobileAds.NoFill()); }
				else if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
			});
		}

		/// <summary>
		/// Does nothing, whereas the real banner is hidden from view.
		/// </summary>
		public void Hide() { }

		public void Destroy() { destroyed = true; }

		/// <summary>
		/// Always 150 pixels, whereas the real SDK reports the banner's measured height.
		/// </summary>
		public float GetHeightInPixels() { return 150f; }
	}

	public class InterstitialAd
	{
		bool destroyed, loaded;

		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public InterstitialAd(string adUnitId) { }

		public void LoadAd(AdRequest request)
		{
			bool fail = MobileAds.failLoading;
			MobileAds.Later(() => !destroyed, () =>
			{
				if (fail) { if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, MobileAds.NoFill()); return; }
				loaded = true;
				if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded() { return loaded && !destroyed; }

		/// <summary>A loaded ad opens next frame and closes the frame after.</summary>
		public void Show()
		{
			if (!IsLoaded()) return;
			loaded = false;
			MobileAds.Later(() => !destroyed,
				() => { if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty); },
				() => { if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); });
		}

		public void Destroy() { destroyed = true; }
	}

	public class RewardBasedVideoAd
	{
		static RewardBasedVideoAd instance;
		static bool closesEarly;
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdRewarded, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		RewardBasedVideoAd() { }

		public static RewardBasedVideoAd Instance
		{
			get
			{
				if (instance == null) instance = new RewardBasedVideoAd();
				return instance;
			}
		}

		/// <summary>Test hook: true makes the player close later ads before the reward.</summary>
		public static void SetClosesEarly(bool early) { closesEarly = early; }

		public void LoadAd(AdRequest request, string adUnitId)
		{
			bool fail = MobileAds.failLoading;
			MobileAds.Later(() => true, () =>
			{
				if (fail) { if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, MobileAds.NoFill()); return; }
				loaded = true;
				if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
			});
		}

		/// <summary>A loaded ad raises, a frame apart: opening, started, rewarded (unless closed early), closed.</summary>
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			List<Action> steps = new List<Action>
			{
				() => { if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty); },
				() => { if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty); }
			};
			if (!closesEarly) steps.Add(() => { if (OnAdRewarded != null) OnAdRewarded(this, EventArgs.Empty); });
			steps.Add(() => { if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); });
			MobileAds.Later(() => true, steps.ToArray());
		}
	}
}
