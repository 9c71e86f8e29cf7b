/*
 * Plays the game through the same click handlers the UI calls, with simulated time between steps,
 * and checks what the player sees and what the profile keeps: lobby counts and locks, the levels
 * list, building a chain, hints, pause, skips, the developer window, saved settings, the tutorial,
 * analytics events and the rate prompt. Each test starts with Run.Fresh, so statics and the data
 * folder are new and the game opens on level 1 with three skips and three hints. The private
 * helpers pair each call with a wait long enough for windows and scene loads to finish. Each test
 * ends by checking that Engine.errors is empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 2-6 and 16-19: the lobby, the levels list, playing, hints, pause, the developer window, the profile, the tutorial, analytics.</summary>
public class PlayTests
{
	/// <summary>
	/// Read anew on each use because a new level scene brings a new Level.instance; a saved
	/// reference would still point at the finished level, which is why PlayingBuildsTheChain keeps
	/// the first one in a local to compare.
	/// </summary>
	static Level level { get { return Level.instance; } }

	/// <summary>
	/// Single throws when no item, or more than one, has the id, so a missing or duplicated list
	/// entry fails here; the item's concrete type (CompletedLevelItem, UncompletedLevelItem,
	/// LockedLevelItem) is what the tests read as its shown state.
	/// </summary>
	static LevelItem Item(string id)
	{
		return Run.Find<LevelsList>().GetComponentsInChildren<LevelItem>().Single(i => i.level.id == id);
	}

	/// <summary>
	/// The state saved in the profile, which can differ from what an already built levels list
	/// shows.
	/// </summary>
	static LevelState State(string id) { return Profile.levelsList.GetLevel(id).state; }

	/// <summary>
	/// The handler is invoked directly, then the engine runs for the given time so the windows or
	/// scene loads it starts are done before the next step; callers pass 2 seconds where a scene
	/// changes.
	/// </summary>
	static void Click(System.Action handler, float seconds = 1f) { handler(); Run.Seconds(seconds); }

	/// <summary>
	/// The selected pictures' chain indexes in tap order, empty after a reset; a picture's index is
	/// its place in the chain, while its screen slot is positionIndex.
	/// </summary>
	static int[] Chain() { return level.selectedImages.Select(i => i.index).ToArray(); }

	/// <summary>Taps a middle picture, then another: a wrong chain.</summary>
	static void WrongChain() { Play.TapIndex(1); Play.TapIndex(3); }

	/// <summary>Skips the current level from the pause window, spending a skip.</summary>
	static void Skip()
	{
		// In the normal mode this path goes through the SkipWindow and spends one skip; the last
		// wait covers loading the next level, and the scene check confirms a level was loaded.
		Click(level.OnPauseButtonClick);
		Click(Run.Window<PauseWindow>().OnSkipButtonClick);
		Click(Run.Window<SkipWindow>().OnSkipButtonClick, 2f);
		Assert.Equal("Level", Run.scene);
	}

	/// <summary>
	/// While the title is still hidden, the first hint shows it in a MessageDialog that the caller
	/// must close; later hints add the next picture to the chain, and the 1.5 s wait lets that
	/// land.
	/// </summary>
	static void UseHint()
	{
		Click(level.OnHintButtonClick);
		Click(Run.Window<HintWindow>().OnHintButtonClick, 1.5f);
	}

	/// <summary>
	/// Dereferences lastClip, so this throws if the source has played nothing yet.
	/// </summary>
	static string Sound() { return Run.Find<AudioSource>().lastClip.name; }

	/// <summary>
	/// Level 1 solved and a restart put the player in the Lobby, where each episode shows completed
	/// over total (1 of 8 easy, 0 of 6 hard) and every mode stays locked until three easy levels
	/// are done.
	/// </summary>
	[Fact]
	public void LobbyCountsLevelsOpensModesAfterThreeEasyLevelsAndAsksBeforeQuitting()
	{
		Run.Fresh();
		Play.Solve();
		Run.Restart();
		Lobby lobby = Run.Find<Lobby>();
		Assert.Equal("1/8", lobby.easyCount.text);
		Assert.Equal("0/6", lobby.hardCount.text);
		Assert.True(lobby.lockedHardButton.activeSelf && lobby.lockedBlitzButton.activeSelf && lobby.lockedThemesButton.activeSelf && lobby.lockedDailyButton.activeSelf);
		Assert.False(lobby.hardButton.activeSelf || lobby.blitzButton.activeSelf || lobby.themesButton.activeSelf || lobby.dailyButton.activeSelf);
		// Each locked mode answers with a message naming the condition; the dialog is closed
		// before the next click so Run.Window finds the new one.
		foreach (System.Action locked in new System.Action[] { lobby.OnLockedHardButtonClick, lobby.OnLockedBlitzButtonClick, lobby.OnLockedThemesButtonClick, lobby.OnLockedDailyButtonClick })
		{
			Click(locked);
			Assert.Matches("^Complete 3 easy levels to open ", Run.Window<MessageDialog>().message.text);
			Click(Run.Window<MessageDialog>().OnOkButtonClick);
		}

		// Level 2 is chosen from the list and level 3 is reached through the touch mask shown
		// after a completion, which loads the next level.
		Click(lobby.OnEasyButtonClick, 2f);
		Click(Item("2").OnButtonClick, 2f);
		Play.Solve();
		Click(level.OnTouchMaskClick, 2f);
		Play.Solve();
		Run.Restart();
		lobby = Run.Find<Lobby>();
		// With levels 1 to 3 done the count is 3/8, and after the restart all four modes swap
		// their locked buttons for real ones.
		Assert.Equal("3/8", lobby.easyCount.text);
		Assert.True(lobby.hardButton.activeSelf && lobby.blitzButton.activeSelf && lobby.themesButton.activeSelf && lobby.dailyButton.activeSelf);
		Assert.False(lobby.lockedHardButton.activeSelf || lobby.lockedBlitzButton.activeSelf || lobby.lockedThemesButton.activeSelf || lobby.lockedDailyButton.activeSelf);

		// The store is opened twice, yet one Escape then leaves no window open, so the second call
		// must not leave a second window behind.
		Click(lobby.OnStoreButtonClick);
		Click(lobby.OnStoreButtonClick);
		Input.PressKey(KeyCode.Escape);
		Run.Seconds(1);
		Assert.Equal(0, WindowsManager.openedWindowsCount);
		// With no window open, Escape in the Lobby asks before quitting; Application.isQuitting
		// only turns true once Yes is pressed.
		Input.PressKey(KeyCode.Escape);
		Run.Seconds(1);
		ConfirmDialog quit = Run.Window<ConfirmDialog>();
		Assert.Equal("Quit the game?", quit.message.text);
		Assert.False(Application.isQuitting);
		quit.OnYesButtonClick();
		Assert.True(Application.isQuitting);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void LevelsListShowsStatesKeepsDailyLevelsApartAndSkipsToALockedLevel()
	{
		Run.Fresh();
		Play.Solve();
		Run.Restart();
		Click(Run.Find<Lobby>().OnEasyButtonClick, 2f);
		LevelsList list = Run.Find<LevelsList>();
		// Level 1 is drawn as completed in the color of the theme "time", level 2 is open, 3 to 6
		// are locked, and the daily levels d1 and d2 sit in their own group apart from the preset
		// ones.
		Assert.Equal(Info.GetTheme("time").color, ((CompletedLevelItem)Item("1")).fill.color);
		Assert.IsType<UncompletedLevelItem>(Item("2"));
		foreach (string id in new[] { "3", "4", "5", "6" }) Assert.IsType<LockedLevelItem>(Item(id));
		Assert.Same(list.presetLevelsGroup.transform, Item("6").transform.parent);
		Assert.Same(list.dailyLevelsGroup.transform, Item("d1").transform.parent);
		Assert.Same(list.dailyLevelsGroup.transform, Item("d2").transform.parent);

		// Tapping a locked level offers to skip up to it; going to 5 passes 2, 3 and 4 at one skip
		// each, so the three skips drop to 0 and level 5 itself stays Uncompleted.
		Click(Item("5").OnButtonClick);
		SkipWindow skip = Run.Window<SkipWindow>();
		Assert.Equal("5", skip.skipToLevel.id);
		Click(skip.OnSkipButtonClick, 2f);
		Assert.Equal("Level", Run.scene);
		Assert.Equal("5", Profile.currentLevel.id);
		Assert.Equal(0, Profile.skipsCount);
		Assert.Equal(new[] { LevelState.Skipped, LevelState.Skipped, LevelState.Skipped, LevelState.Uncompleted }, new[] { "2", "3", "4", "5" }.Select(State));

		Click(level.OnPauseButtonClick);
		Click(Run.Window<PauseWindow>().OnExitButtonClick, 2f);
		// Skipped levels are listed as open and can be played again, while 6 stays locked because
		// 5 is not done yet.
		Assert.IsType<UncompletedLevelItem>(Item("3"));
		Assert.IsType<LockedLevelItem>(Item("6"));
		Click(Item("3").OnButtonClick, 2f);
		Assert.Equal("Level", Run.scene);
		Assert.Equal("3", Profile.currentLevel.id);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void PlayingBuildsTheChainCompletesTheLevelAndContinuesToTheNext()
	{
		Run.Fresh();
		Level first = level;
		int n = first.images.Count;
		// Pictures start shuffled and turned: at least one sits off its own slot and not all share
		// one rotation, yet each stands exactly at the slot its positionIndex names.
		Assert.Contains(first.images, i => i.positionIndex != i.index);
		Assert.True(first.images.Select(i => i.transform.localEulerAngles.z).Distinct().Count() > 1);
		Assert.All(first.images, i => Assert.Equal(first.imagePositions[i.positionIndex], i.transform.localPosition));
		// A chain may start from the last picture and run backwards; tapping 0 next does not
		// continue it, so the whole chain resets and the level stays unsolved.
		Play.TapIndex(n - 1);
		Play.TapIndex(n - 2);
		Assert.Equal(new[] { n - 1, n - 2 }, Chain());
		Play.TapIndex(0);
		Assert.Empty(Chain());
		Assert.False(first.completed);

		// After completion every picture is upright, the state is stored in PlayerPrefs under
		// "Level.1" as the enum's int, the title is fully shown and one finish message drawn from
		// the 40 Level_FinishMessage strings appears.
		Play.Solve();
		Run.Seconds(1);
		Assert.True(first.completed);
		Assert.All(first.images, i => Assert.Equal(0f, i.transform.localEulerAngles.z));
		Assert.Equal((int)LevelState.Completed, PlayerPrefs.GetInt("Level.1"));
		Assert.Equal("From dawn to night", first.title.text);
		Assert.Equal(1f, first.titleCanvasGroup.alpha);
		RecordMessage finish = first.recordMessages.GetComponentsInChildren<RecordMessage>().Single();
		Assert.Contains(finish.message.text, Enumerable.Range(0, 40).Select(i => Strings.Get("Level_FinishMessage" + i).ToString()));
		Assert.True(first.touchMask.activeSelf);

		// The touch mask continues to level 2, a new Level object; after solving it, Escape also
		// moves on, to level 3.
		Click(first.OnTouchMaskClick, 2f);
		Assert.Equal("2", Profile.currentLevel.id);
		Assert.NotSame(first, level);
		Play.Solve();
		Input.PressKey(KeyCode.Escape);
		Run.Seconds(2);
		Assert.Equal("3", Profile.currentLevel.id);
		Play.Solve();
		// With three levels completed, continuing from level 3 brings the rate prompt, and No
		// still goes on to level 4.
		Click(level.OnTouchMaskClick);
		ConfirmDialog rate = Run.Window<ConfirmDialog>();
		Assert.Equal(MessageDialog.Kind.Rate, rate.kind);
		Click(rate.OnNoButtonClick, 2f);
		Assert.Equal("Level", Run.scene);
		Assert.Equal("4", Profile.currentLevel.id);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void HintsComeFromTheOfferAndTheWindowAndRevealTheTitleThenTheChain()
	{
		Run.Fresh();
		Run.Seconds(1);
		// Settings.resetsCountToHint wrong chains bring an offer of a hint; accepting spends one
		// of the three hints on showing the title.
		for (int i = 0; i < Settings.resetsCountToHint; i++) WrongChain();
		Run.Seconds(1);
		ConfirmDialog offer = Run.Window<ConfirmDialog>();
		Assert.Equal(MessageDialog.Kind.Hint, offer.kind);
		Click(offer.OnYesButtonClick);
		Assert.Equal(2, Profile.hintsCount);
		MessageDialog title = Run.Window<MessageDialog>();
		Assert.Equal("The level title: From dawn to night", title.message.text);
		Click(title.OnOkButtonClick, 1.5f);
		Assert.Equal(1f, level.titleCanvasGroup.alpha);

		// After the title the window is at step 1, and the next hint places picture 0 and spends
		// another hint.
		Click(level.OnHintButtonClick);
		HintWindow window = Run.Window<HintWindow>();
		Assert.Equal(1, window.hintStep);
		Click(window.OnHintButtonClick);
		Assert.Equal(new[] { 0 }, Chain());
		Assert.Equal(1, Profile.hintsCount);

		Click(level.OnHintButtonClick);
		window = Run.Window<HintWindow>();
		// The ad grants one hint, back to 2; Buy without a paying store grants nothing, and the
		// next hint extends the chain from its end to [0, 1].
		Click(window.OnAdsButtonClick, 2f);
		Assert.Equal(2, Profile.hintsCount);
		Click(Run.Window<MessageDialog>().OnOkButtonClick);
		Click(window.OnBuyButtonClick, 2f);
		Assert.Equal(2, Profile.hintsCount);
		Click(window.OnHintButtonClick);
		Assert.Equal(new[] { 0, 1 }, Chain());
		Assert.Equal(1, Profile.hintsCount);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void PauseContinuesExitsAndSkipsInTheNormalMode()
	{
		Run.Fresh();
		Run.Seconds(1);
		Assert.Equal(1f, Time.timeScale);
		// Escape opens the pause window and stops time through Time.timeScale = 0; continuing
		// closes it and sets the scale back to 1.
		Input.PressKey(KeyCode.Escape);
		Run.Seconds(1);
		PauseWindow pause = Run.Window<PauseWindow>();
		Assert.Equal("Level 1", pause.levelLabel.text);
		Assert.Equal(0f, Time.timeScale);
		Click(pause.OnContinueButtonClick);
		Assert.Null(Run.Window<PauseWindow>());
		Assert.Equal(1f, Time.timeScale);

		// The skip from level 1 spends one skip (3 to 2) and marks level 1 Skipped.
		Skip();
		Assert.Equal("2", Profile.currentLevel.id);
		Assert.Equal(LevelState.Skipped, State("1"));
		Assert.Equal(2, Profile.skipsCount);

		Play.Solve();
		// On a level already solved the pause window's skip goes straight to the next level, with
		// no SkipWindow and no skip spent.
		Click(level.OnPauseButtonClick);
		Click(Run.Window<PauseWindow>().OnSkipButtonClick, 2f);
		Assert.Equal("3", Profile.currentLevel.id);
		Assert.Equal(2, Profile.skipsCount);

		Click(level.OnPauseButtonClick);
		Click(Run.Window<PauseWindow>().OnExitButtonClick, 2f);
		Assert.Equal("LevelsList", Run.scene);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void DeveloperWindowCompletesAllResetsAsksConsentAndReloadsTheScene()
	{
		Run.Fresh();
		// One skip is spent first so that the reset below is seen to give it back, the count
		// returning to 3.
		Skip();
		WindowsManager.ShowWindow("DevelopWindow");
		Run.Seconds(1);
		// Complete all, once confirmed, sends the player to the Lobby with all 8 easy levels done
		// and the hard mode open.
		Click(Run.Window<DevelopWindow>().OnCompleteAllButtonClick);
		Click(Run.Window<ConfirmDialog>().OnYesButtonClick, 2f);
		Assert.Equal("Lobby", Run.scene);
		Assert.Equal("8/8", Run.Find<Lobby>().easyCount.text);
		Assert.True(Run.Find<Lobby>().hardButton.activeSelf);

		WindowsManager.ShowWindow("DevelopWindow");
		Run.Seconds(1);
		// Reset puts every level back to Uncompleted and the easy count to 0/8.
		Click(Run.Window<DevelopWindow>().OnResetButtonClick);
		Click(Run.Window<ConfirmDialog>().OnYesButtonClick, 2f);
		Assert.Equal("0/8", Run.Find<Lobby>().easyCount.text);
		Assert.All(Profile.levelsList.levels, l => Assert.Equal(LevelState.Uncompleted, l.state));
		Assert.Equal(3, Profile.skipsCount);

		WindowsManager.ShowWindow("DevelopWindow");
		Run.Seconds(1);
		Click(Run.Window<DevelopWindow>().OnGDPRButtonClick);
		Click(Run.Window<GDPRWindow>().OnNoButtonClick);
		// Answering No to consent shows the localised answer string for No.
		Assert.Equal(Strings.Get("Appodeal_AnswerNo").ToString(), Run.Window<MessageDialog>().message.text);
		Click(Run.Window<MessageDialog>().OnOkButtonClick);
		Lobby lobby = Run.Find<Lobby>();
		// The developer window is still open here; its skin button reloads the Lobby scene, so the
		// Lobby found afterwards is a different object, and the first skin is current.
		Click(Run.Window<DevelopWindow>().OnSkinButtonClick, 2f);
		Assert.Same(Info.skins[0], Profile.currentSkin);
		Assert.Equal("Lobby", Run.scene);
		Assert.NotSame(lobby, Run.Find<Lobby>());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ProfileCountersRecordsFlagsAndLevelStatesSurviveARestart()
	{
		Run.Fresh();
		// Spent counters and states to compare after the restart: one skip (3 to 2), one hint on
		// the title (3 to 2), level 1 Skipped and level 2 Completed.
		Skip();
		Click(level.OnHintButtonClick);
		Click(Run.Window<HintWindow>().OnHintButtonClick, 2f);
		Click(Run.Window<MessageDialog>().OnOkButtonClick);
		Play.Solve();
		// These are set straight on Profile to check that each is saved; blitzDescriptionShown is
		// left alone and must still read false.
		Profile.blitzEasyRecord = 42;
		Profile.blitzHardRecord = 17;
		Profile.timesCount = 5;
		Profile.themesDescriptionShown = true;
		Profile.rateUsShowedForLevel = 3;

		Run.Restart();
		Assert.Equal("Lobby", Run.scene);
		Assert.Equal(2, Profile.skipsCount);
		Assert.Equal(2, Profile.hintsCount);
		Assert.Equal(5, Profile.timesCount);
		Assert.Equal(42, Profile.blitzEasyRecord);
		Assert.Equal(17, Profile.blitzHardRecord);
		Assert.True(Profile.themesDescriptionShown);
		Assert.False(Profile.blitzDescriptionShown);
		Assert.Equal(3, Profile.rateUsShowedForLevel);
		Assert.Equal(new[] { LevelState.Skipped, LevelState.Completed, LevelState.Uncompleted }, new[] { "1", "2", "3" }.Select(State));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TutorialGuidesTheFirstTwoLevelsOnly()
	{
		Run.Fresh();
		Tutorial tutorial = Run.Find<Tutorial>();
		Run.Seconds(1);
		// On the first level the tutorial names the title and the hand points at picture 0's slot;
		// after that tap, the message changes and the hand moves to picture 1's slot.
		Assert.True(tutorial.tutorialMessage.shown);
		Assert.Equal("Tap the pictures in order: From dawn to night", tutorial.tutorialMessage.message.text);
		Assert.True(tutorial.handPointer.animation.activeSelf);
		Assert.Equal(level.imagePositions[level.images[0].positionIndex], tutorial.handPointer.transform.localPosition);

		Play.TapIndex(0);
		Run.Seconds(1);
		Assert.Equal("Good! Now tap the next one.", tutorial.tutorialMessage.message.text);
		Assert.Equal(level.imagePositions[level.images[1].positionIndex], tutorial.handPointer.transform.localPosition);

		// A hinted pair kept through a reset, then the chain solved: no pointer timer outlives it.
		UseHint();
		Click(Run.Window<MessageDialog>().OnOkButtonClick);
		// The first UseHint showed the title; this second one adds picture 1 after the tapped 0,
		// and tapping 3 is then a wrong tap.
		UseHint();
		Assert.Equal(new[] { 0, 1 }, Chain());
		Play.TapIndex(3);
		Run.Seconds(1);
		Play.Solve();
		Run.Seconds(5);
		Click(level.OnTouchMaskClick, 3f);
		// Level 2 has its own Tutorial object with a new message; on level 3 none is found.
		tutorial = Run.Find<Tutorial>();
		Assert.True(tutorial.tutorialMessage.shown);
		Assert.Equal("A chain can start from either end.", tutorial.tutorialMessage.message.text);
		Play.Solve();
		Click(level.OnTouchMaskClick, 3f);
		Assert.Equal("3", Profile.currentLevel.id);
		Assert.Null(Run.Find<Tutorial>());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void AnalyticsLogLevelsSkipsHintsAdsAndPurchases()
	{
		Run.Fresh();
		var answers = Fabric.Answers.Answers.loggedEvents;
		var fb = Facebook.Unity.FB.loggedEvents;
		// Starting level 1 logs a LevelStart event, and the init line shows the tracker was
		// started at boot.
		Assert.Contains("LevelStart {levelName=Level 1}", answers);
		Assert.Contains("init {devKey=YOUR_APPSFLYER_DEV_KEY, callbackObject=AppsFlyerTrackerCallbacks}", AppsFlyer.loggedEvents);
		Play.Solve();
		// The end event carries a time that varies, so only its start is compared; solving level 1
		// also logs the tutorial as completed.
		Assert.Contains(answers, e => e.StartsWith("LevelEnd {levelName=Level 1, score=1, success=True, Time="));
		Assert.Contains("fb_mobile_level_completed {fb_level=1}", fb);
		Assert.Contains("fb_mobile_tutorial_completed {fb_level=1}", fb);

		Click(level.OnTouchMaskClick, 2f);
		// The skip is made on level 2, so both logs name level 2.
		Skip();
		Assert.Contains("Use Skip {Level=2}", answers);
		Assert.Contains("fb_mobile_level_skipped {fb_level=2}", fb);

		Click(level.OnHintButtonClick);
		HintWindow window = Run.Window<HintWindow>();
		Click(window.OnAdsButtonClick, 2f);
		Assert.Contains("Show Hint Rewarded", answers);
		Assert.Contains("fb_mobile_ad_viewed", fb);
		Click(Run.Window<MessageDialog>().OnOkButtonClick);
		// With the store paying, the purchase logs its price and product and adds 10 hints: 3,
		// plus 1 from the ad, plus 10 gives 14.
		UnityEngine.Purchasing.UnityPurchasing.SetStorePays(true);
		Click(window.OnBuyButtonClick, 2f);
		Assert.Contains("Purchase {price=1, currency=USD, success=True, itemName=10 Hints, itemId=lforlogic_10hints}", answers);
		Assert.Equal(14, Profile.hintsCount);
		Click(Run.Window<MessageDialog>().OnOkButtonClick);
		// The skip moved the player to level 3, so the hint is logged for it.
		Click(window.OnHintButtonClick);
		Assert.Contains("Use Hint {Level=3}", answers);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ChainIsCheckedFromEitherEndAndAnyWrongTapResetsIt()
	{
		Run.Fresh();
		Run.Seconds(1);
		int n = level.images.Count;
		// Tapping the chain's last picture again changes nothing; tapping 3 is not next, so it
		// resets the chain and plays the "wrong" sound.
		Play.TapIndex(0);
		Play.TapIndex(1);
		Play.TapIndex(1);
		Assert.Equal(new[] { 0, 1 }, Chain());
		Play.TapIndex(3);
		Assert.Empty(Chain());
		Assert.Equal("wrong", Sound());
		// A chain must begin at an end picture: starting from 2 or 1 leaves it empty, and n-1
		// followed by 0 is not the next step backwards either.
		Play.TapIndex(2);
		Play.TapIndex(1);
		Assert.Empty(Chain());
		Play.TapIndex(n - 1);
		Play.TapIndex(0);
		Assert.Empty(Chain());
		// The wrong taps so far bring the hint offer, which is declined so the taps below reach
		// the level.
		Run.Seconds(1);
		Click(Run.Window<ConfirmDialog>().OnNoButtonClick);

		// Taps n-1 down to 1 leave the level unsolved; tapping 0 last completes it, plays
		// "correct" and stores Completed.
		for (int i = n - 1; i > 0; i--) Play.TapIndex(i);
		Assert.False(level.completed);
		Play.TapIndex(0);
		Assert.True(level.completed);
		Assert.Equal("correct", Sound());
		Assert.Equal(LevelState.Completed, State("1"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void SkippedLevelsOpenTheNextAndThePlayerGoesOnFromTheFirstUncompleted()
	{
		Run.Fresh();
		// States are set on the profile directly, without play: 1 Completed, 2 and 5 Skipped, the
		// rest Uncompleted.
		Profile.levelsList.GetLevel("1").state = LevelState.Completed;
		Profile.levelsList.GetLevel("2").state = LevelState.Skipped;
		Profile.levelsList.GetLevel("5").state = LevelState.Skipped;
		bool[] locked = new[] { "1", "2", "3", "4", "5", "6", "7", "8" }.Select(id => Profile.IsLevelLocked(Profile.levelsList.GetLevel(id))).ToArray();
		// 3 follows skipped 2 and is open, 4 follows uncompleted 3 and stays locked, 5 is open as
		// skipped itself, and 6 follows it.
		Assert.Equal(new[] { false, false, false, true, false, false, false, true }, locked);
		// The level to go on with is the episode's first Uncompleted one, passing over skipped 2;
		// with every level skipped it falls back to level 1.
		Assert.Equal("3", Profile.GetLastLevelInEpisode(0).id);
		Assert.Equal("7", Profile.GetLastLevelInEpisode(1).id);
		foreach (LevelProfile l in Profile.levelsList.levels) l.state = LevelState.Skipped;
		Assert.Equal("1", Profile.GetLastLevelInEpisode(0).id);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void HintStepsGoOnFromTheChainsEndAndStayAfterAReset()
	{
		Run.Fresh();
		Run.Seconds(1);
		int n = level.images.Count;
		for (int i = 0; i < Settings.resetsCountToHint; i++) WrongChain();
		Run.Seconds(1);
		// The declined offer is not made again for the same number of wrong chains on this level.
		Click(Run.Window<ConfirmDialog>().OnNoButtonClick);
		for (int i = 0; i < Settings.resetsCountToHint; i++) WrongChain();
		Run.Seconds(1);
		Assert.Null(Run.Window<ConfirmDialog>());

		// The first hint shows the title and adds no picture.
		UseHint();
		Click(Run.Window<MessageDialog>().OnOkButtonClick);
		Assert.Empty(Chain());
		// With n-1 tapped, the hint adds n-2, going on from the end the chain started at; tapping
		// 0 afterwards does not clear it.
		Play.TapIndex(n - 1);
		UseHint();
		Assert.Equal(new[] { n - 1, n - 2 }, Chain());
		Play.TapIndex(0);
		Assert.Equal(new[] { n - 1, n - 2 }, Chain());
		UseHint();
		Assert.Equal(new[] { n - 1, n - 2, n - 3 }, Chain());
		// Title plus two pictures used all three hints; the window then shows step 4 with the hint
		// button disabled, and pressing it does nothing until the ad grants one.
		Assert.Equal(0, Profile.hintsCount);

		Click(level.OnHintButtonClick);
		HintWindow window = Run.Window<HintWindow>();
		Assert.Equal(4, window.hintStep);
		Assert.True(window.disabledHintButton.activeSelf);
		Click(window.OnHintButtonClick);
		Assert.Same(window, Run.Window<HintWindow>());
		Click(window.OnAdsButtonClick, 2f);
		Click(Run.Window<MessageDialog>().OnOkButtonClick);
		Click(window.OnHintButtonClick, 1.5f);
		Assert.Equal(new[] { n - 1, n - 2, n - 3, n - 4 }, Chain());
		// Tapping n-5 down to 0 finishes the chain from the hinted end.
		for (int i = n - 5; i >= 0; i--) Play.TapIndex(i);
		Assert.True(level.completed);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void RateUsIsAskedOnceAtEachThresholdAndNeverAfterTheThird()
	{
		Run.Fresh();
		// Levels 3 to 6 are marked Completed up front, so solving level 1 already makes five
		// completed levels.
		foreach (string id in new[] { "3", "4", "5", "6" }) Profile.levelsList.GetLevel(id).state = LevelState.Completed;
		Play.Solve();
		Click(level.OnTouchMaskClick);
		Click(Run.Window<ConfirmDialog>().OnNoButtonClick, 2f);
		// Declining records Settings.secondLevelsCountToRateUs as the threshold shown, and solving
		// level 2 next brings no prompt.
		Assert.Equal(Settings.secondLevelsCountToRateUs, Profile.rateUsShowedForLevel);
		Assert.Equal("2", Profile.currentLevel.id);
		Play.Solve();
		Click(level.OnTouchMaskClick, 2f);
		Assert.Equal("3", Profile.currentLevel.id);

		// With 7 and 8 also marked, solving 3 gives eight completed levels and the prompt again;
		// Yes opens Settings.rateUsURL and turns it off for good, so solving 4 shows none.
		Profile.levelsList.GetLevel("7").state = LevelState.Completed;
		Profile.levelsList.GetLevel("8").state = LevelState.Completed;
		Play.Solve();
		Click(level.OnTouchMaskClick);
		ConfirmDialog rate = Run.Window<ConfirmDialog>();
		Assert.Equal(MessageDialog.Kind.Rate, rate.kind);
		Click(rate.OnYesButtonClick, 2f);
		Assert.Equal(Settings.rateUsURL, Application.lastOpenedURL);
		Assert.True(Profile.rateUsNeverShowAgain);
		Assert.Equal("4", Profile.currentLevel.id);

		Play.Solve();
		Click(level.OnTouchMaskClick, 2f);
		Assert.Equal("5", Profile.currentLevel.id);
		Assert.Null(Run.Window<ConfirmDialog>());
		// Four more solves play 5, 6, d1 and d2; after d2, the last level of the first episode,
		// continuing leads to the levels list.
		for (int i = 0; i < 4; i++)
		{
			Play.Solve();
			Click(level.OnTouchMaskClick, 2f);
		}
		Assert.Equal("d2", Info.episodes[0].levels.Last().id);
		Assert.Equal("LevelsList", Run.scene);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void SkippingToALockedLevelSpendsOneSkipForEachLevelPassed()
	{
		Run.Fresh();
		Play.Solve();
		Click(level.OnTouchMaskClick, 2f);
		// Level 2 is skipped from the level, leaving two skips.
		Skip();
		Click(level.OnPauseButtonClick);
		Click(Run.Window<PauseWindow>().OnExitButtonClick, 2f);
		// Going to level 6 passes 3, 4 and 5 and needs three skips; with two the skip button is
		// disabled and pressing it leaves the player in the list.
		Click(Item("6").OnButtonClick);
		SkipWindow window = Run.Window<SkipWindow>();
		Assert.Contains("level 6", window.message.text);
		Assert.True(window.disabledSkipButton.activeSelf);
		Click(window.OnSkipButtonClick);
		Assert.Equal("LevelsList", Run.scene);
		Assert.Equal(2, Profile.skipsCount);

		// The ad adds a skip and enables the button; skipping spends all three and logs one "Use
		// Skips" event per level passed, while level 2's single skip, logged as "Use Skip", falls
		// outside this filter.
		Click(window.OnAdsButtonClick, 2f);
		Click(Run.Window<MessageDialog>().OnOkButtonClick);
		Assert.True(window.skipButton.activeSelf);
		Click(window.OnSkipButtonClick, 2f);
		Assert.Equal("6", Profile.currentLevel.id);
		Assert.Equal(0, Profile.skipsCount);
		Assert.Equal(new[] { "Use Skips {Level=3}", "Use Skips {Level=4}", "Use Skips {Level=5}" }, Fabric.Answers.Answers.loggedEvents.Where(e => e.StartsWith("Use Skips")));
		Assert.Equal(new[] { LevelState.Completed, LevelState.Skipped, LevelState.Skipped, LevelState.Skipped, LevelState.Skipped, LevelState.Uncompleted }, new[] { "1", "2", "3", "4", "5", "6" }.Select(State));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void PauseExitsAndSkipsByGameMode()
	{
		Run.Fresh();
		WindowsManager.ShowWindow("DevelopWindow");
		Run.Seconds(1);
		Click(Run.Window<DevelopWindow>().OnCompleteAllButtonClick);
		Click(Run.Window<ConfirmDialog>().OnYesButtonClick, 2f);

		// the lobby offers the new daily levels (with their description) once hard is open
		Click(Run.Window<MessageDialog>().OnOkButtonClick);
		// Exiting a daily level goes back to the Lobby, where the DailyWindow is open again.
		Click(Run.Window<DailyWindow>().OnEasyButtonClick, 2f);
		Assert.Equal(GameMode.Daily, Profile.gameMode);
		Click(level.OnPauseButtonClick);
		Click(Run.Window<PauseWindow>().OnExitButtonClick, 2f);
		Assert.Equal("Lobby", Run.scene);
		Click(Run.Window<DailyWindow>().OnCloseButtonClick);

		Click(Run.Find<Lobby>().OnBlitzButtonClick);
		Click(Run.Window<MessageDialog>().OnOkButtonClick);
		// Blitz opens after its description message is closed.
		Click(Run.Window<BlitzWindow>().OnEasyButtonClick, 2f);
		LevelProfile first = Profile.currentLevel;
		// a blitz skip costs a skip but leaves the level's state alone
		Click(level.OnPauseButtonClick);
		Click(Run.Window<PauseWindow>().OnSkipButtonClick);
		Click(Run.Window<SkipWindow>().OnSkipButtonClick, 2f);
		Assert.NotSame(first, Profile.currentLevel);
		Assert.Equal(LevelState.Completed, first.state);
		Assert.Equal(2, Profile.skipsCount);
		Click(level.OnPauseButtonClick);
		Click(Run.Window<PauseWindow>().OnExitButtonClick);
		// Leaving a blitz run shows its finish window before the Lobby.
		Click(Run.Window<BlitzFinishWindow>().OnOkButtonClick, 2f);
		Assert.Equal("Lobby", Run.scene);

		Click(Run.Find<Lobby>().OnThemesButtonClick, 2f);
		Click(Run.Window<MessageDialog>().OnOkButtonClick);
		// Theme mode: its description, then the first theme's levels list, whose first item is the
		// theme's first level.
		Click(Run.Find<ThemesList>().GetComponentsInChildren<ThemeItem>()[0].OnButtonClick, 2f);
		ThemeProfile theme = Profile.currentTheme;
		Click(Run.Find<LevelsList>().GetComponentsInChildren<LevelItem>()[0].OnButtonClick, 2f);
		Assert.Same(theme.levels[0], Profile.currentLevel);
		// a theme's next level is free
		Click(level.OnPauseButtonClick);
		Click(Run.Window<PauseWindow>().OnSkipButtonClick, 2f);
		Assert.Same(theme.levels[1], Profile.currentLevel);
		Assert.Equal(2, Profile.skipsCount);
		Click(level.OnPauseButtonClick);
		// Exiting a theme level returns to its levels list and the mode stays Theme.
		Click(Run.Window<PauseWindow>().OnExitButtonClick, 2f);
		Assert.Equal("LevelsList", Run.scene);
		Assert.Equal(GameMode.Theme, Profile.gameMode);
		Assert.Empty(Engine.errors);
	}
}
