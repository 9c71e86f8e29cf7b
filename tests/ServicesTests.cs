/*
 * Checks the paid and ad-driven features and the outside services from the player's side: store
 * windows and purchases, banner and interstitial ads, rewarded ads and their failures, EU consent,
 * sound and language settings, leaderboards and the promoted games list. Purchases grant nothing
 * unless UnityPurchasing.SetStorePays(true) is called, ad loading can be made to fail, and
 * requests are answered from files under the run's web root, so each test picks its outcome before
 * acting. The helpers wrap the scene moves that the ad tests time.
 */
using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Store, ads, consent, settings and languages, leaderboards, promoted games.</summary>
public class ServicesTests
{
	/// <summary>A returning player in the Lobby: the first level solved, then the app started again.</summary>
	static Lobby ReturnToLobby(string webRoot = null, Action beforeBoot = null)
	{
		// The restart gets the same web root, and beforeBoot acts only on it; level 1 solved is
		// what makes the restarted game open in the Lobby.
		Run.Fresh(webRoot);
		Play.Solve();
		Run.Restart(webRoot, beforeBoot);
		Assert.Equal("Lobby", Run.scene);
		return Run.Find<Lobby>();
	}

	/// <summary>Leaves the level through the pause window's exit: a scene load.</summary>
	static void ExitToList()
	{
		// Interstitials are shown on scene loads, so ad tests count them around these moves; this
		// one advances the clock by 3 seconds in all.
		Level.instance.OnPauseButtonClick();
		Run.Seconds(1);
		Run.Window<PauseWindow>().OnExitButtonClick();
		Run.Seconds(2);
		Assert.Equal("LevelsList", Run.scene);
	}

	/// <summary>Picks the first level in the levels list: a scene load.</summary>
	static void EnterFirstLevel()
	{
		// Waits 2 seconds for the level to load.
		Run.Find<LevelsList>().GetComponentsInChildren<LevelItem>()[0].OnButtonClick();
		Run.Seconds(2);
	}

	static MessageDialog Dialog()
	{
		return Run.Window<MessageDialog>();
	}

	[Fact]
	public void StoreShowsCountsAndPricesAdGrantsOneUnpaidBuyNothingAndAPaidPackEndsAds()
	{
		Run.Fresh();
		Level.instance.OnHintButtonClick();
		Run.Seconds(1);
		HintWindow hint = Run.Window<HintWindow>();
		// A fresh profile shows three hints and the price as label plus currency; Buy without a
		// paying store adds nothing.
		Assert.Contains("You have 3 ", hint.message.text);
		Assert.Equal("0.99 USD", hint.priceLabel.text + " " + hint.currencyLabel.text);
		hint.OnBuyButtonClick();
		Run.Seconds(1);
		Assert.Equal(3, Profile.hintsCount);
		hint.OnCloseButtonClick();
		Run.Seconds(1);

		Level.instance.OnPauseButtonClick();
		Run.Seconds(1);
		Run.Window<PauseWindow>().OnSkipButtonClick();
		Run.Seconds(1);
		SkipWindow skip = Run.Window<SkipWindow>();
		Assert.Contains("You have 3 ", skip.message.text);
		Assert.Equal("0.99 USD", skip.priceLabel.text + " " + skip.currencyLabel.text);
		// HideAllWindows closes the skip window before the time window is opened directly.
		WindowsManager.HideAllWindows();
		TimeWindow time = (TimeWindow)WindowsManager.ShowWindow("TimeWindow");
		Run.Seconds(1);
		Assert.Contains("You have 3 ", time.message.text);
		Assert.Equal("0.99 USD", time.priceLabel.text + " " + time.currencyLabel.text);
		time.OnCloseButtonClick();
		Run.Seconds(1);

		Play.Solve();
		Run.Restart();
		Run.Find<Lobby>().OnStoreButtonClick();
		Run.Seconds(1);
		StoreWindow store = Run.Window<StoreWindow>();
		Assert.EndsWith("You have 3 hints.", store.hintsDdescription.text);
		StoreProductPanel[] panels = store.GetComponentsInChildren<StoreProductPanel>();
		// The indexes below rely on this order: 0 skips, 1 hints, 2 times.
		Assert.Equal(new[] { "Skips", "Hints", "Times" }, panels.Select(p => p.product.ToString()));
		Assert.All(panels, p => Assert.Equal("0.99 USD", p.priceLabel.text + " " + p.currencyLabel.text));

		// The hints ad adds one (3 to 4) and the description updates while the store is open; the
		// unpaid skips Buy opens no dialog.
		panels[1].OnAdsButtonClick();
		Run.Seconds(1);
		Assert.Equal(4, Profile.hintsCount);
		Assert.EndsWith("You have 4 hints.", store.hintsDdescription.text);
		Dialog().OnOkButtonClick();
		panels[0].OnBuyButtonClick();
		Run.Seconds(1);
		Assert.Equal(3, Profile.skipsCount);
		Assert.Null(Dialog());

		UnityEngine.Object.Destroy(new GameObject().AddComponent<AdsManager>().gameObject);
		Run.Seconds(0.1f);
		// A paid purchase adds 10 skips (3 to 13), stores HasPurchases and hides the banner; 200
		// seconds and a scene load then bring no interstitial, and after a restart the banner is
		// not even loaded.
		UnityPurchasing.SetStorePays(true);
		panels[0].OnBuyButtonClick();
		Run.Seconds(1);
		Assert.Equal(13, Profile.skipsCount);
		Assert.Contains("10", Dialog().message.text);
		Assert.Equal(1, PlayerPrefs.GetInt("HasPurchases"));
		Assert.False(AdsManager.isBannerShown);
		int interstitials = 0;
		AdsManager.OnInterstitialShow += () => interstitials++;
		Run.Seconds(200);
		Run.Find<Lobby>().OnEasyButtonClick();
		Run.Seconds(2);
		Assert.Equal(0, interstitials);

		Run.Restart();
		Assert.Equal(13, Profile.skipsCount);
		Assert.False(AdsManager.isBannerLoaded);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void BannerMakesRoomInTheLevelInterstitialShowsOnASceneLoadAfterItsIntervalAndAFailedAdGrantsNothing()
	{
		Run.Fresh();
		Assert.True(AdsManager.isBannerShown);
		// On the default screen the banner is 150 high and the level rises to 0.6 + 150 / 100 / 2
		// + 0.2 = 1.55, written here as 0.6 + 0.95.
		Assert.Equal(150, AdsManager.bannerHeight);
		Assert.Equal(0.6f + 0.95f, Level.instance.transform.localPosition.y, 3);

		int shown = 0, closed = 0;
		AdsManager.OnInterstitialShow += () => shown++;
		AdsManager.OnInterstitialHide += () => closed++;
		// Counting the 3-second boot, the exit load starts at second 174 and the entry at 176,
		// both showing nothing, while the exit at 182 shows the first interstitial and its hide
		// event fires.
		Run.Seconds(170);
		ExitToList();
		Assert.Equal(0, shown);
		EnterFirstLevel();
		Run.Seconds(3);
		Assert.Equal(0, shown);
		ExitToList();
		Assert.Equal(1, shown);
		Assert.Equal(1, closed);
		// The loads right after that show none; 180 more seconds let the next entry show the
		// second.
		EnterFirstLevel();
		ExitToList();
		Assert.Equal(1, shown);
		Run.Seconds(180);
		EnterFirstLevel();
		Assert.Equal(2, shown);

		Run.Fresh();
		// A second Fresh gives new statics; with ad loading failing, the rewarded ad reports an
		// error and grants no hint.
		MobileAds.SetFailLoading(true);
		Level.instance.OnHintButtonClick();
		Run.Seconds(1);
		Run.Window<HintWindow>().OnAdsButtonClick();
		Run.Seconds(1);
		Assert.Equal("Could not load the ad. Try again later.", Dialog().message.text);
		Assert.Equal(3, Profile.hintsCount);
		Dialog().OnOkButtonClick();
		Run.Seconds(1);

		MobileAds.SetFailLoading(false);
		// An ad closed before its end also grants nothing, with a message of its own.
		RewardBasedVideoAd.SetClosesEarly(true);
		Run.Window<HintWindow>().OnAdsButtonClick();
		Run.Seconds(1);
		Assert.Equal("Watch the ad to the end to get the reward.", Dialog().message.text);
		Assert.Equal(3, Profile.hintsCount);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void EUPlayerIsAskedOnceBeforeAdsStartAndSettingsAndDeveloperWindowChangeTheAnswer()
	{
		// The web root answers the country lookup with DE, so the game asks for consent at boot,
		// with no close button.
		string root = Run.WebRoot("ip-api.com/json", "{\"countryCode\":\"DE\"}");
		Run.Fresh(root);
		GDPRWindow gdpr = Run.Window<GDPRWindow>();
		Assert.NotNull(gdpr);
		Assert.False(gdpr.closeButton.activeSelf);
		int interstitials = 0;
		AdsManager.OnInterstitialShow += () => interstitials++;
		// While unanswered, 185 seconds pass with no banner loaded; after Yes the exit still shows
		// no interstitial.
		Run.Seconds(185);
		Assert.False(AdsManager.isBannerLoaded);
		gdpr.OnYesButtonClick();
		Run.Seconds(2);
		Assert.True(AdsManager.isBannerShown);
		Assert.Equal(1, PlayerPrefs.GetInt("GDPR"));
		Assert.Equal("Thank you! Ads will be personalised.", Dialog().message.text);
		Dialog().OnOkButtonClick();
		ExitToList();
		Assert.Equal(0, interstitials);

		// The saved answer is not asked again after a restart; for this player the settings show a
		// consent button, and from there the window can be closed.
		Run.Restart(root);
		Assert.Null(Run.Window<GDPRWindow>());
		Assert.True(AdsManager.isBannerShown);
		SettingsWindow settings = (SettingsWindow)WindowsManager.ShowWindow("SettingsWindow");
		Run.Seconds(1);
		Assert.True(settings.gdprButton.activeSelf);
		settings.OnGDPRButtonClick();
		Run.Seconds(1);
		Assert.True(Run.Window<GDPRWindow>().closeButton.activeSelf);
		// No is stored as 0 while the banner keeps showing; the developer window's button can turn
		// it back to 1.
		Run.Window<GDPRWindow>().OnNoButtonClick();
		Run.Seconds(2);
		Assert.Equal(0, PlayerPrefs.GetInt("GDPR"));
		Assert.Equal("Ads will not be personalised. You can change this in settings.", Dialog().message.text);
		Assert.True(AdsManager.isBannerShown);

		WindowsManager.HideAllWindows();
		((DevelopWindow)WindowsManager.ShowWindow("DevelopWindow")).OnGDPRButtonClick();
		Run.Seconds(1);
		Run.Window<GDPRWindow>().OnYesButtonClick();
		Run.Seconds(2);
		Assert.Equal(1, PlayerPrefs.GetInt("GDPR"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void SoundSwitchIsSavedAndObeyedAndALanguageSwitchChangesOpenTextsAndIsSaved()
	{
		Run.Fresh();
		SettingsWindow settings = (SettingsWindow)WindowsManager.ShowWindow("SettingsWindow");
		Run.Seconds(1);
		// Outside the EU the settings hide the consent button; Policy opens its link.
		Assert.False(settings.gdprButton.activeSelf);
		settings.OnPolicyButtonClick();
		Assert.Equal("https://games.example/privacy/", Application.lastOpenedURL);
		// Sound off is saved: after a restart a tap plays no clip, and switching it on makes the
		// next tap play one.
		settings.OnSoundButtonClick();
		Assert.True(settings.soundOffIcon.activeSelf);

		Run.Restart();
		AudioSource source = Run.Find<AudioSource>();
		Play.TapIndex(0);
		Assert.Null(source.lastClip);
		settings = (SettingsWindow)WindowsManager.ShowWindow("SettingsWindow");
		Run.Seconds(1);
		Assert.False(settings.soundOnIcon.activeSelf);
		settings.OnSoundButtonClick();
		Play.TapIndex(1);
		Assert.Equal("select_3", source.lastClip.name);

		Assert.Equal("From dawn to night", Level.instance.title.text);
		Assert.Equal("En", settings.languageLabel.text);
		// Only active buttons are counted, two languages here; the second closes the window,
		// retitles the open level at once and survives a restart as "ru".
		settings.OnLanguageButtonClick();
		Run.Seconds(1);
		LanguagesWindowButton[] buttons = Run.Window<LanguagesWindow>().GetComponentsInChildren<LanguagesWindowButton>().Where(b => b.gameObject.activeSelf).ToArray();
		Assert.Equal(new[] { "English", "Русский" }, buttons.Select(b => b.label.text));
		buttons[1].OnButtonClick();
		Run.Seconds(1);
		Assert.Null(Run.Window<LanguagesWindow>());
		Assert.Equal("От рассвета до ночи", Level.instance.title.text);
		Assert.Equal("Ru", settings.languageLabel.text);

		Run.Restart();
		Assert.Equal("ru", Localizing.currentLanguage);
		Assert.Equal("От рассвета до ночи", Level.instance.title.text);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void LeaderboardsShowWhenSignedInElseAMessage()
	{
		// Console output is captured to read what the leaderboard call prints; finally restores
		// the writer even if the call throws.
		Lobby lobby = ReturnToLobby();
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { lobby.OnLeaderboardsButtonClick(); }
		finally { Console.SetOut(console); }
		Assert.StartsWith("Leaderboards:", output.ToString());
		Assert.DoesNotContain("not signed in", output.ToString());
		Run.Seconds(1);
		Assert.Null(Dialog());

		// beforeBoot turns sign-in off before the game starts, so the Lobby shows a message
		// instead.
		Run.Restart(null, () => Social.SetSignInAvailable(false));
		Run.Find<Lobby>().OnLeaderboardsButtonClick();
		Run.Seconds(1);
		Assert.Equal("Sign in to see the leaderboards.", Dialog().message.text);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void PromotedGamesListShowsAnErrorThenRetriesIntoGamesWithImagesAndLinks()
	{
		string root = Run.WebRoot();
		// Deleting the promoted-games folder from this web root makes the list fail to load and
		// show its error.
		Directory.Delete(Path.Combine(root, "promo.example"), true);
		ReturnToLobby(root).OnOurGamesButtonClick();
		Run.Seconds(2);
		Assert.Equal("BrilaTor", Run.scene);
		BrilaTorList list = Run.Find<BrilaTorList>();
		Assert.True(list.loadingError.activeSelf);

		// The shipped list again, its image sizes misstated: a sprite takes the size of the PNG it decodes.
		string shipped = Path.Combine(AppContext.BaseDirectory, "www", "promo.example", "games", "gamesandroid.json");
		WWW.webRoot = Run.WebRoot("promo.example/games/gamesandroid.json", File.ReadAllText(shipped).Replace("\"width\":8", "\"width\":80"));
		list.OnTryAgainButtonClick();
		Run.Seconds(1);
		Assert.False(list.loadingError.activeSelf);
		Assert.Equal(new[] { "Color Sort", "Word Link" }, list.items.Select(i => i.title.text));
		foreach (AWGameItem item in list.items)
		{
			string png = Path.Combine(WWW.webRoot, "promo.example", "games", Path.GetFileName(item.gameDescription.image.url));
			byte[] bytes = File.ReadAllBytes(png);
			// A PNG header holds width and height big-endian at bytes 16 to 19 and 20 to 23, so
			// bytes 19 and 23 are their low bytes, equal to the sizes while these stay under 256.
			Assert.Equal(bytes[19], (int)item.image.sprite.rect.width);
			Assert.Equal(bytes[23], (int)item.image.sprite.rect.height);
			Assert.NotNull(item.icon.sprite);
		}
		list.items[1].OnButtonClick();
		Assert.Equal("https://promo.example/games/wordlink", Application.lastOpenedURL);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void EachStorePanelsAdRewardGoesToItsOwnCounterOnly()
	{
		ReturnToLobby().OnStoreButtonClick();
		Run.Seconds(1);
		StoreProductPanel[] panels = Run.Window<StoreWindow>().GetComponentsInChildren<StoreProductPanel>();
		// Counters start at three each; ads run on skips, times, then hints, so a reward landing
		// on another panel's counter breaks the running expected array.
		int[] expected = { 3, 3, 3 };
		foreach (int i in new[] { 0, 2, 1 })
		{
			panels[i].OnAdsButtonClick();
			Run.Seconds(1);
			expected[i]++;
			Assert.Equal(expected, new[] { Profile.skipsCount, Profile.hintsCount, Profile.timesCount });
			Dialog().OnOkButtonClick();
			Run.Seconds(1);
		}
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void InterstitialWaitsItsIntervalAgainAfterARewardedAd()
	{
		Run.Fresh();
		int shown = 0;
		AdsManager.OnInterstitialShow += () => shown++;
		// The ad comes at second 104; the exit load at 276, later than the 182 that showed one in
		// the banner test, shows none, and the entry at 288 shows one, so the rewarded ad
		// restarted the interval.
		Run.Seconds(100);
		Level.instance.OnHintButtonClick();
		Run.Seconds(1);
		Run.Window<HintWindow>().OnAdsButtonClick();
		Run.Seconds(1);
		Assert.Equal(4, Profile.hintsCount);
		Run.Seconds(170);
		ExitToList();
		Assert.Equal(0, shown);
		Run.Seconds(10);
		EnterFirstLevel();
		Assert.Equal(1, shown);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void LevelRisesByHalfTheBannerHeightInReferenceUnitsPlusAMarginAndDropsWhenAdsEnd()
	{
		Run.Fresh();
		// The size is set after boot; the height read after the consent answer is 141, so the
		// level rises to 0.6 + 141 / 100 / 2 + 0.2 = 1.505.
		Screen.width = 1536;
		Screen.height = 2048;
		((DevelopWindow)WindowsManager.ShowWindow("DevelopWindow")).OnGDPRButtonClick();
		Run.Seconds(1);
		Run.Window<GDPRWindow>().OnYesButtonClick();
		Run.Seconds(2);
		Assert.Equal(141, AdsManager.bannerHeight);
		Assert.Equal(0.6f + 141 / 100f / 2 + 0.2f, Level.instance.transform.localPosition.y, 3);

		WindowsManager.HideAllWindows();
		Level.instance.OnHintButtonClick();
		Run.Seconds(1);
		// A paid hint pack ends ads, and the level drops back to 0.6.
		UnityPurchasing.SetStorePays(true);
		Run.Window<HintWindow>().OnBuyButtonClick();
		Run.Seconds(1);
		Assert.Equal(13, Profile.hintsCount);
		Assert.Equal(0.6f, Level.instance.transform.localPosition.y, 3);
		Assert.Empty(Engine.errors);
	}
}
