/*
 * Runs banner, interstitial and rewarded ads through the Google Mobile Ads API, keeping all state
 * in static fields so one component drives them. Start reads a stored purchase flag, subscribes to
 * purchases, and starts an IP lookup; for a listed country with no stored consent answer, Init
 * waits until the consent window on the first finished scene load is answered, otherwise Init runs
 * at once. Init starts the SDK, creates the banner and hooks scene loads; Update then loads an
 * interstitial once the interval passes, and each scene load shows it if ready. Every request adds
 * the "npa" extra when consent is off, and a purchase removes the banner and stops new
 * interstitials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class AdsManager : MonoBehaviour
{
	/// <summary>
	/// Static events for other components; each is raised behind a null check, so having no
	/// listeners is allowed.
	/// </summary>
	public static Action OnBannerShow;
	public static Action OnBannerHide;

	public static Action OnInterstitialShow;
	public static Action OnInterstitialHide;

	/// <summary>
	/// OnRewardedFailed fires on a failed load, OnRewardedFinished when the reward is granted,
	/// OnRewardedHide when the ad closes.
	/// </summary>
	public static Action OnRewardedFailed;
	public static Action OnRewardedShow;
	public static Action OnRewardedFinished;
	public static Action OnRewardedHide;

	/// <summary>
	/// Both are set by the IP lookup or the consent window.
	/// </summary>
	public static bool euCountry { get; private set; }
	public static bool accessGdpr { get; private set; }
	/// <summary>
	/// Filled from the "countryCode" field of the lookup response; stays empty when the response is
	/// empty.
	/// </summary>
	public static string countryCode = string.Empty;

	/// <summary>
	/// The first AdsManager to wake; only that component unsubscribes the static handlers in
	/// OnDestroy.
	/// </summary>
	static AdsManager instance;
	/// <summary>
	/// The purchase flag is stored as 1; the consent answer is stored as 1 for yes and 0 for no.
	/// </summary>
	static string prefsKey = "HasPurchases";
	static string interstitialIntervalKey = "InterstitialInterval";
	static string gdprKey = "GDPR";

	static string appId = "YOUR_ADMOB_APP_ID";
	static string bannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
	static string interstitialId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
	static string rewardedId = "YOUR_ADMOB_REWARDED_UNIT_ID";

	/// <summary>
	/// Seconds of unscaled time between interstitial loads, counted from lastInterstitialTime.
	/// </summary>
	static float interstitialInterval = 180;
	static GoogleMobileAds.Api.BannerView banner;
	static GoogleMobileAds.Api.InterstitialAd interstitial;
	static GoogleMobileAds.Api.RewardBasedVideoAd rewarded;

	static bool hasPurchases;
	/// <summary>
	/// Static guards: started makes a second AdsManager skip Start, inited makes Init run once.
	/// </summary>
	static bool started;
	static bool inited;

	static GDPRWindow gdprWindow;

	static void DebugLog(string str)
	{
	}

	void Awake()
	{
		if (instance == null) instance = this;
	}

	void Start()
	{
		if (started) return;
		started = true;

		hasPurchases = false;
		if (PlayerPrefs.HasKey(prefsKey))
		{
			hasPurchases = PlayerPrefs.GetInt(prefsKey) == 1;
		}

		// OnPurchase unsubscribes itself, so this subscription fires at most once.
		if (!hasPurchases)
		{
			PurchaseManager.OnPurchase += OnPurchase;
		}

		StartCoroutine(LoadIpJson());

		ReadFirebaseRemoteConfig();
	}

	void ReadFirebaseRemoteConfig()
	{
	}

	private IEnumerator LoadIpJson()
	{
		// Yields until the request completes, then parses the body as JSON and reads its
		// countryCode.
		using (WWW www = new WWW("http://ip-api.com/json"))
		{
			yield return www;

			// An empty body is handled like a country outside the list: consent granted and Init
			// called right away.
			if (!string.IsNullOrEmpty(www.text))
			{
				var data = SimpleJSON.JSON.Parse(www.text);
				countryCode = (string)data["countryCode"];
				List<string> countries = new List<string>(new string[] { "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "GB" });
				if (countries.Contains(countryCode))
				{
					euCountry = true;
					if (PlayerPrefs.HasKey(gdprKey))
					{
						// HasKey has already confirmed the key, so the default of 1 is never used
						// here.
						accessGdpr = PlayerPrefs.GetInt(gdprKey, 1) == 1;
						Init();
					}
					else
					{
						// No stored answer: the consent window waits for the first finished scene
						// load, and Init runs only after the player answers.
						ScenesManager.OnLoadComplete += OnInitSceneLoad;
					}
				}
				else
				{
					euCountry = false;
					accessGdpr = true;
					Init();
				}
			}
			else
			{
				euCountry = false;
				accessGdpr = true;
				Init();
			}
		}
	}

	void OnDestroy()
	{
		if (instance != this) return;
		instance = null;
		// Unsubscribing a handler that was never added has no effect, so all three removals can
		// run regardless of state.
		ScenesManager.OnLoadComplete -= OnInitSceneLoad;
		ScenesManager.OnLoadComplete -= OnSceneLoad;
		PurchaseManager.OnPurchase -= OnPurchase;
	}

	static void Init()
	{
		if (inited) return;
		inited = true;

		DebugLog("Init: current coutry = " + countryCode + ", is EU = " + euCountry + ", personilize = " + accessGdpr);

		// Starts the interval clock, so the first interstitial loads no sooner than 180 seconds
		// after Init.
		lastInterstitialTime = Time.unscaledTime;

		ScenesManager.OnLoadComplete += OnSceneLoad;

		GoogleMobileAds.Api.MobileAds.Initialize(appId);

		InitBanner();
	}

	/// <summary>
	/// Clears the purchase flag and stored key, restarts the interstitial clock and rebuilds the
	/// banner.
	/// </summary>
	public static void Reset()
	{
		hasPurchases = false;
		PlayerPrefs.DeleteKey(prefsKey);

		lastInterstitialTime = Time.unscaledTime;

		DestroyBanner();
		InitBanner();
	}

	/// <summary>
	/// Unsubscribes first so later purchases skip this; the stored flag makes the next Start skip
	/// the subscription.
	/// </summary>
	static void OnPurchase(Product product)
	{
		PurchaseManager.OnPurchase -= OnPurchase;

		hasPurchases = true;
		PlayerPrefs.SetInt(prefsKey, 1);

		HideBanner();
		DestroyBanner();
	}

	void OnInitSceneLoad()
	{
		ScenesManager.OnLoadComplete -= OnInitSceneLoad;
		// Passing false makes the answer call Init instead of rebuilding the banner.
		ChangeGDPR(false);
	}
	
	public static void ChangeGDPR(bool fromSettings = true)
	{
		// Each call opens the window and attaches new handlers; the captured showAnswer local is
		// shared by all three, so the confirmation dialog appears only when Yes or No was pressed
		// before the window hid.
		gdprWindow = (GDPRWindow)WindowsManager.ShowWindow("GDPRWindow", false);
		gdprWindow.openFromSettings = fromSettings;

		bool showAnswer = false;
		gdprWindow.OnYes += delegate ()
		{
			showAnswer = true;
			accessGdpr = true;
			PlayerPrefs.SetInt(gdprKey, accessGdpr ? 1 : 0);
			// From settings the banner is rebuilt so its request uses the new answer; on first
			// launch Init creates it.
			if (fromSettings)
			{
				DestroyBanner();
				InitBanner();
			}
			else
			{
				Init();
			}
			DebugLog("personilize = " + accessGdpr);
		};
		gdprWindow.OnNo += delegate ()
		{
			showAnswer = true;
			accessGdpr = false;
			PlayerPrefs.SetInt(gdprKey, accessGdpr ? 1 : 0);
			if (fromSettings)
			{
				DestroyBanner();
				InitBanner();
			}
			else
			{
				Init();
			}
			DebugLog("personilize = " + accessGdpr);
		};

		gdprWindow.OnHideComplete += delegate (Window window)
		{
			// Closing the window without answering shows no dialog and, on first launch, leaves
			// Init uncalled.
			if (showAnswer)
			{
				if (accessGdpr)
				{
					MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog", false);
					dialog.kind = MessageDialog.Kind.GDPR;
					dialog.message.text = Strings.Get("Appodeal_AnswerYes");
				}
				else
				{
					MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog", false);
					dialog.kind = MessageDialog.Kind.GDPR;
					dialog.message.text = Strings.Get("Appodeal_AnswerNo");
				}
			}
		};
	}

	static bool _isBannerLoaded;
	static bool _isBannerShown;

	public static bool isBannerLoaded
	{
		get { return _isBannerLoaded; }
	}

	public static bool isBannerShown
	{
		get { return _isBannerShown; }
	}

	/// <summary>
	/// Converts the banner's pixel height to 1080x1920 reference units, rounded up; 0 without a
	/// banner. On 1440x2560, ratio 0.5625 is not below 9/16, so scale = 2560/1920 ≈ 1.333 and a 168
	/// px banner gives 126.
	/// </summary>
	public static int bannerHeight
	{
		get
		{
			float height = 0f;
			if (banner != null)
			{
				float aspectRatio = 9f / 16f;
				float currentRatio = (float)Screen.width / (float)Screen.height;
				float scale = 1f;
				// Screens narrower than 9:16 scale by width, e.g. 1080x2400 gives scale 1 and
				// keeps the pixel height.
				if (currentRatio < aspectRatio)	scale = (float)Screen.width / 1080f;
				else scale = (float)Screen.height / 1920f;

				height = banner.GetHeightInPixels() / scale;
				DebugLog("Banner height = " + (int)Mathf.Ceil(height));
			}
			return (int)Mathf.Ceil(height);
		}
	}

	static bool canShowBanner
	{
		get
		{
			return true;
		}
	}

	static void InitBanner()
	{
		if (hasPurchases) return;

		DebugLog("InitBanner");

		// A bottom SmartBanner view; its load starts immediately below and replaces any earlier
		// reference.
		banner = new GoogleMobileAds.Api.BannerView(bannerId, GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Bottom);
		banner.OnAdLoaded += OnBannerLoaded;
		banner.OnAdFailedToLoad += OnBannerFailedToLoad;
		banner.OnAdOpening += OnBannerOpening;
		banner.OnAdClosed += OnBannerClosed;
		banner.OnAdLeavingApplication += OnBannerLeavingApplication;

		if (accessGdpr)
		{
			GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
			banner.LoadAd(request);
		}
		else
		{
			// When consent is off, the request carries the extra "npa" set to "1".
			GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().AddExtra("npa", "1").Build();
			banner.LoadAd(request);
		}
	}

	static void OnBannerLoaded(object sender, EventArgs args)
	{
		DebugLog("OnBannerLoaded");

		// A loaded banner counts as both loaded and shown.
		_isBannerLoaded = true;
		_isBannerShown = true;
		if (canShowBanner)
		{
			if (OnBannerShow != null) OnBannerShow();
		}
		else
		{
			HideBanner();
		}
	}

	static void OnBannerFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
	{
		// Failure is only logged; no retry, and the loaded flag stays false so HideBanner does
		// nothing.
		DebugLog("OnBannerFailedToLoad: " + args.Message);
	}

	static void OnBannerOpening(object sender, EventArgs args)
	{
		DebugLog("OnBannerOpening");
	}

	static void OnBannerClosed(object sender, EventArgs args)
	{
		DebugLog("OnBannerClosed");
	}

	static void OnBannerLeavingApplication(object sender, EventArgs args)
	{
		DebugLog("OnBannerLeavingApplication");
	}


	public static void ShowBanner()
	{
	}

	public static void HideBanner()
	{
		// Hides and raises OnBannerHide only when the banner is loaded and currently shown, so
		// repeated calls fire once.
		if (!_isBannerLoaded) return;
		if (!_isBannerShown) return;

		_isBannerShown = false;
		if (banner != null)
		{
			banner.Hide();
		}
		if (OnBannerHide != null) OnBannerHide();
	}

	static void DestroyBanner()
	{
		if (banner != null)
		{
			DebugLog("DestroyBanner");

			// Unhooking before Destroy stops callbacks from the old view reaching these handlers;
			// the loaded and shown flags are left unchanged.
			banner.OnAdLoaded -= OnBannerLoaded;
			banner.OnAdFailedToLoad -= OnBannerFailedToLoad;
			banner.OnAdOpening -= OnBannerOpening;
			banner.OnAdClosed -= OnBannerClosed;
			banner.OnAdLeavingApplication -= OnBannerLeavingApplication;

			banner.Destroy();
			banner = null;
		}
	}


	/// <summary>
	/// Restarted by Init, Reset, an interstitial closing and a rewarded reward.
	/// </summary>
	static float lastInterstitialTime;

	/// <summary>
	/// Polls every frame; after Init, an interstitial starts loading only when none exists and the
	/// interval since the last reset has passed.
	/// </summary>
	void Update()
	{
		if (!inited) return;
		if (hasPurchases) return;
		if (interstitial != null) return;

		float time = Time.unscaledTime;
		// Example: with the clock last restarted at 20 s, loading starts on the first frame at or
		// after 200 s.
		if (time - lastInterstitialTime >= interstitialInterval)
		{
			LoadInterstitial();
		}
	}

	static void OnSceneLoad()
	{
		// Calls ShowBanner whenever the shown flag is false.
		if (!_isBannerShown)
		{
			ShowBanner();
		}

		if (hasPurchases) return;
		// Only an interstitial that has finished loading is shown; otherwise it waits for a later
		// scene load.
		if (interstitial != null && interstitial.IsLoaded()) ShowInterstitial();
	}

	static void LoadInterstitial()
	{
		if (hasPurchases) return;
		// One interstitial at a time; a failed load leaves the clock unchanged, so Update starts a
		// new request on the next frame.
		if (interstitial != null) return;

		DebugLog("LoadInterstitial");

		interstitial = new GoogleMobileAds.Api.InterstitialAd(interstitialId);
		interstitial.OnAdLoaded += OnInterstitialLoaded;
		interstitial.OnAdFailedToLoad += OnInterstitialFailedToLoad;
		interstitial.OnAdOpening += OnInterstitialOpening;
		interstitial.OnAdClosed += OnInterstitialClosed;
		interstitial.OnAdLeavingApplication += OnInterstitialLeavingApplication;

		if (accessGdpr)
		{
			GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
			interstitial.LoadAd(request);
		}
		else
		{
			GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().AddExtra("npa", "1").Build();
			interstitial.LoadAd(request);
		}
	}

	public static void ShowInterstitial()
	{
		if (interstitial != null && interstitial.IsLoaded()) interstitial.Show();
	}

	static void OnInterstitialLoaded(object sender, EventArgs args)
	{
		// Showing waits for the next scene load.
		DebugLog("OnInterstitialLoaded");
	}

	static void OnInterstitialFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
	{
		DebugLog("OnInterstitialFailedToLoad: " + args.Message);
		// Failure also raises OnInterstitialHide, so listeners see it like a close.
		DestroyInterstitial();
		if (OnInterstitialHide != null) OnInterstitialHide();
	}

	static void OnInterstitialOpening(object sender, EventArgs args)
	{
		DebugLog("OnInterstitialOpening");
		if (OnInterstitialShow != null) OnInterstitialShow();
	}

	static void OnInterstitialClosed(object sender, EventArgs args)
	{
		DebugLog("OnInterstitialClosed");
		// Restarting the clock on close puts the next load a full interval after this ad.
		lastInterstitialTime = Time.unscaledTime;
		DestroyInterstitial();
		if (OnInterstitialHide != null) OnInterstitialHide();
	}

	static void OnInterstitialLeavingApplication(object sender, EventArgs args)
	{
		DebugLog("OnInterstitialLeavingApplication");
	}

	static void DestroyInterstitial()
	{
		if (interstitial != null)
		{
			interstitial.OnAdLoaded -= OnInterstitialLoaded;
			interstitial.OnAdFailedToLoad -= OnInterstitialFailedToLoad;
			interstitial.OnAdOpening -= OnInterstitialOpening;
			interstitial.OnAdClosed -= OnInterstitialClosed;
			interstitial.OnAdLeavingApplication -= OnInterstitialLeavingApplication;

			interstitial.Destroy();
			interstitial = null;
		}
	}


	public static void ShowRewarded()
	{
		// A rewarded flow already in progress blocks a second one; purchases don't block rewarded
		// ads.
		if (rewarded != null) return;
		
		DebugLog("ShowRewarded");

		// The SDK's shared rewarded instance; handlers are added here and removed in
		// DestroyRewarded, so each flow has one set.
		rewarded = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;
		rewarded.OnAdLoaded += OnRewardedLoaded;
		rewarded.OnAdFailedToLoad += OnRewardedFailedToLoad;
		rewarded.OnAdOpening += OnRewardedOpened;
		rewarded.OnAdStarted += OnRewardedStarted;
		rewarded.OnAdRewarded += OnRewardedRewarded;
		rewarded.OnAdClosed += OnRewardedClosed;
		rewarded.OnAdLeavingApplication += OnRewardedLeavingApplication;

		if (accessGdpr)
		{
			GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
			rewarded.LoadAd(request, rewardedId);
		}
		else
		{
			GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().AddExtra("npa", "1").Build();
			rewarded.LoadAd(request, rewardedId);
		}
	}

	static void OnRewardedLoaded(object sender, EventArgs args)
	{
		DebugLog("OnRewardedLoaded");

		// Loading and showing are one step: the ad is shown as soon as it loads.
		rewarded.Show();

		if (OnRewardedShow != null) OnRewardedShow();
	}

	static void OnRewardedFailedToLoad(object sender, EventArgs args)
	{
		DebugLog("OnRewardedFailedToLoad");

		DestroyRewarded();
		if (OnRewardedFailed != null) OnRewardedFailed();
	}
	
	static void OnRewardedOpened(object sender, EventArgs args)
	{
		DebugLog("OnRewardedOpened");
	}

	static void OnRewardedStarted(object sender, EventArgs args)
	{
		DebugLog("OnRewardedStarted");
	}

	static void OnRewardedRewarded(object sender, EventArgs args)
	{
		DebugLog("OnRewardedRewarded");

		// A granted reward also pushes the next interstitial back by a full interval.
		lastInterstitialTime = Time.unscaledTime;
		if (OnRewardedFinished != null) OnRewardedFinished();
	}

	static void OnRewardedClosed(object sender, EventArgs args)
	{
		DebugLog("OnRewardedClosed");

		DestroyRewarded();
		if (OnRewardedHide != null) OnRewardedHide();
	}

	static void OnRewardedLeavingApplication(object sender, EventArgs args)
	{
		DebugLog("OnRewardedLeavingApplication");
	}

	/// <summary>
	/// Only unhooks handlers and clears the reference; the shared instance itself is kept.
	/// </summary>
	static void DestroyRewarded()
	{
		if (rewarded != null)
		{
			DebugLog("DestroyRewarded");

			rewarded.OnAdLoaded -= OnRewardedLoaded;
			rewarded.OnAdFailedToLoad -= OnRewardedFailedToLoad;
			rewarded.OnAdOpening -= OnRewardedOpened;
			rewarded.OnAdStarted -= OnRewardedStarted;
			rewarded.OnAdRewarded -= OnRewardedRewarded;
			rewarded.OnAdClosed -= OnRewardedClosed;
			rewarded.OnAdLeavingApplication -= OnRewardedLeavingApplication;

			rewarded = null;
		}
	}
} 
