/*
 * xUnit scenarios that drive the game's modes through the stubbed engine, pressing window buttons
 * by calling their handlers and moving simulated time forward with Run.Seconds so that callbacks
 * queued for later frames get to run. Each test begins with Run.Fresh, either directly or through
 * the ToUnlockedLobby and ToLobbyWith helpers. Three tests cover blitz: scoring and records, the
 * order of the level pool, and the level-time and reserve countdown. The others cover bundle reuse
 * in DailyLevels, the themes flow, and daily levels with and without a local web root. Each test
 * ends by checking that Engine.errors stayed empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ModesTests
{
	/// <summary>A first start unlocked by the developer window's complete-all; closes the daily window and its description that follow in the Lobby.</summary>
	static void ToUnlockedLobby()
	{
		Run.Fresh();
		WindowsManager.ShowWindow("DevelopWindow");
		Run.Seconds(1);
		Run.Window<DevelopWindow>().OnCompleteAllButtonClick();
		Run.Seconds(1);
		Run.Window<ConfirmDialog>().OnYesButtonClick();
		Run.Seconds(2);
		// No wait comes between these two presses, because the daily window is expected to be open
		// already under the message dialog.
		Run.Window<MessageDialog>().OnOkButtonClick();
		Run.Window<DailyWindow>().OnCloseButtonClick();
		Run.Seconds(1);
	}

	/// <summary>A first start with the given levels completed, then a start again into the Lobby.</summary>
	static void ToLobbyWith(params string[] completed)
	{
		Run.Fresh();
		// The levels are marked before Run.Restart, so the restarted game is the one that sees
		// them as completed.
		foreach (string id in completed) Profile.levelsList.GetLevel(id).state = LevelState.Completed;
		Run.Restart();
	}

	/// <summary>Opens the blitz window from the Lobby and starts a run (the first open's description dialog is closed first).</summary>
	static BlitzControl StartBlitz(bool hard)
	{
		Run.Find<Lobby>().OnBlitzButtonClick();
		Run.Seconds(1);
		// Run.Window gives null when no such window is open, so the one-time description dialog is
		// closed only on the first open of a session.
		if (Run.Window<MessageDialog>() != null) Run.Window<MessageDialog>().OnOkButtonClick();
		if (hard) Run.Window<BlitzWindow>().OnHardButtonClick();
		else Run.Window<BlitzWindow>().OnEasyButtonClick();
		Run.Seconds(1);
		return Run.Find<BlitzControl>();
	}

	/// <summary>Taps the whole chain but its last picture; returns the level time shown, then taps the last one in the same frame.</summary>
	static int SolveReadingTheTimer(BlitzControl blitz)
	{
		// This taps every index but the last; with 5 pictures it taps 0 to 3.
		for (int i = 0; i < Level.instance.images.Count - 1; i++) Play.TapIndex(i);
		int shown = int.Parse(blitz.timeLabel.text);
		// The last picture is tapped through Engine.Call with no wait after the label was read, so
		// the seconds shown can be compared with the score that tap earns.
		Engine.Call(Level.instance.images.First(i => i.index == Level.instance.images.Count - 1), "OnMouseDown");
		Run.Seconds(1);
		return shown;
	}

	static void NextLevel()
	{
		Level.instance.OnTouchMaskClick();
		Run.Seconds(2);
	}

	/// <summary>
	/// Episode 0 holds the easy levels and episode 1 the hard ones; preset levels come first and
	/// the daily ones follow, as the last test checks.
	/// </summary>
	static string[] Ids(int episode) { return Info.episodes[episode].levels.Select(l => l.id).ToArray(); }

	[Fact]
	public void BlitzRunScoresARecordThenEndsThroughTheExtraTimeOfferAndTheFinishWindow()
	{
		ToUnlockedLobby();
		Run.Find<Lobby>().OnBlitzButtonClick();
		Run.Seconds(1);
		// On the first open the record reads 0 and the easy-mode description is shown over the
		// window.
		Assert.Equal("Record: 0", Run.Window<BlitzWindow>().easyRecord.text);
		Assert.Equal(MessageDialog.Kind.BlitzEasy, Run.Window<MessageDialog>().kind);
		Run.Window<MessageDialog>().OnOkButtonClick();
		Run.Window<BlitzWindow>().OnEasyButtonClick();
		Run.Seconds(4);
		Assert.Equal(GameMode.Blitz, Profile.gameMode);
		Assert.Contains(Profile.currentLevel.id, Ids(0).Take(Info.presetEasyLevelsCount));
		Assert.Equal("Level 1/" + Ids(0).Length, Run.Find<BlitzControl>().levelLabel.text);
		Play.Solve();
		int score = Profile.blitzScore;
		// The score depends on how many seconds the solve took, so only a range is checked. The
		// same value must also reach the leaderboard, which the stub's ReportScore only stores
		// while the player is signed in.
		Assert.InRange(score, 20, 29);
		Assert.Equal(score, Profile.blitzEasyRecord);
		Assert.Equal(score, Social.BestScore(GPGSIds.leaderboard_easy));
		Run.Seconds(2);
		Assert.True(Profile.blitzRecordMessageShown);

		// The next level's time, then the whole reserve runs out: a stored time goes on with the reserve.
		NextLevel();
		// The next level is left unsolved until its level time and then the whole reserve have run
		// out, which brings up the extra-time offer with the game paused.
		Run.Seconds(Settings.blitzEasyTimeToLevel + Settings.blitzEasyTimeReserve);
		Assert.Equal(MessageDialog.Kind.Time, Run.Window<ConfirmDialog>().kind);
		Assert.Equal(0f, Time.timeScale);
		Run.Window<ConfirmDialog>().OnYesButtonClick();
		Run.Seconds(1);
		Assert.Equal(2, Profile.timesCount);
		// The stored time refills the reserve to Settings.blitzReserveTime, and the one second
		// waited after Yes has already used a second of it: a reserve of 30 would read 29.
		Assert.Equal(Settings.blitzReserveTime - 1, Profile.blitzTimeReserve);
		Assert.Null(Run.Window<ConfirmDialog>());

		// Without stored times the offer opens the time window; closing it ends the run.
		Profile.timesCount = 0;
		Run.Seconds(Settings.blitzReserveTime);
		Run.Window<ConfirmDialog>().OnYesButtonClick();
		Run.Seconds(1);
		TimeWindow time = Run.Window<TimeWindow>();
		Assert.False(time.timeButton.activeSelf);
		time.OnCloseButtonClick();
		Run.Seconds(1);
		// Only the first level scored, so the finish window reports that first score as the new
		// record.
		Assert.Equal("New record: " + score + " points!", Run.Window<BlitzFinishWindow>().message.text);
		Run.Window<BlitzFinishWindow>().OnOkButtonClick();
		Run.Seconds(2);
		Run.Find<Lobby>().OnBlitzButtonClick();
		Run.Seconds(1);
		Assert.Equal("Record: " + score, Run.Window<BlitzWindow>().easyRecord.text);
		// No description dialog appears on a second open.
		Assert.Null(Run.Window<MessageDialog>());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void BlitzPicksPresetEasyLevelsFirstAndEndsWhenThePoolIsEmpty()
	{
		ToUnlockedLobby();
		// Four runs alternate modes: runs 0 and 2 are easy, runs 1 and 3 hard.
		for (int run = 0; run < 4; run++)
		{
			bool hard = run % 2 == 1;
			StartBlitz(hard);
			List<string> played = new List<string>();
			// Each level is solved and left until the pool runs dry, which shows the finish
			// window.
			while (Run.Window<BlitzFinishWindow>() == null)
			{
				played.Add(Profile.currentLevel.id);
				Play.Solve();
				NextLevel();
			}
			// The first firstEasyLevelsCountInBlitz levels played must all be preset easy levels.
			Assert.Subset(new HashSet<string>(Ids(0).Take(Info.presetEasyLevelsCount)), new HashSet<string>(played.Take(Settings.firstEasyLevelsCountInBlitz)));
			// Comparing the sorted lists shows that each level of the pool was played exactly
			// once; the hard pool takes both episodes.
			Assert.Equal((hard ? Ids(0).Concat(Ids(1)) : Ids(0)).OrderBy(id => id), played.OrderBy(id => id));
			Run.Window<BlitzFinishWindow>().OnOkButtonClick();
			Run.Seconds(2);
		}
		Assert.Equal(Profile.blitzHardRecord, Social.BestScore(GPGSIds.leaderboard_hard));
		Assert.True(Profile.blitzHardRecord > 0);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void BlitzLevelTimeCountsDownThenTheReserveCarriesOverAndOnlyLevelSecondsScore()
	{
		ToUnlockedLobby();
		BlitzControl blitz = StartBlitz(true);
		Assert.Equal(Settings.blitzHardTimeToLevel.ToString(), blitz.timeLabel.text);
		Run.Seconds(2);
		int left = int.Parse(blitz.timeLabel.text);
		Run.Seconds(5);
		// The label counts whole seconds, so if it showed 58, it must show 53 five seconds later.
		Assert.Equal(left - 5, int.Parse(blitz.timeLabel.text));
		int score = SolveReadingTheTimer(blitz);
		// The score is the number of level seconds left when the last picture is tapped.
		Assert.Equal(score, Profile.blitzScore);

		// Level time runs out: the reserve counts down from its total, and solving on it adds nothing.
		NextLevel();
		blitz = Run.Find<BlitzControl>();
		// About 10 seconds of the reserve get spent here. The range of plus or minus 2 allows for
		// the frames taken while the level starts: a reserve of 60 must end between 48 and 52.
		Run.Seconds(Settings.blitzHardTimeToLevel + 10);
		Assert.Equal("Reserve", blitz.timeTitle.text);
		Assert.InRange(Profile.blitzTimeReserve, Settings.blitzHardTimeReserve - 12, Settings.blitzHardTimeReserve - 8);
		Assert.Equal(Profile.blitzTimeReserve.ToString(), blitz.timeLabel.text);
		Play.Solve();
		// A solve made on reserve time leaves the score unchanged.
		Assert.Equal(score, Profile.blitzScore);
		float reserve = Profile.blitzTimeReserve;

		// The next level starts on its full level time and the reserve goes on from what was left.
		NextLevel();
		blitz = Run.Find<BlitzControl>();
		// The wait goes in steps of one frame at 60 per second until the title switches to
		// Reserve, so the five seconds after it can be checked exactly against the reserve carried
		// over from the last level.
		Assert.Equal("Level time", blitz.timeTitle.text);
		while (blitz.timeTitle.text != "Reserve") Run.Seconds(1 / 60f);
		Run.Seconds(5);
		Assert.Equal(reserve - 5, Profile.blitzTimeReserve);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ALoadedBundleIsServedAgainFromMemoryAlsoWhileItsFirstDownloadRuns()
	{
		Run.Fresh();
		List<AssetBundle> got = new List<AssetBundle>();
		Action<DailyLevelsResult> ok = r => got.Add(r.assetBundle);
		DailyLevels.LoadBundle("d1", ok, null);
		DailyLevels.LoadBundle("d1", ok, null);
		// Neither request is answered on the frame it was made.
		Assert.Empty(got);
		Run.Seconds(0.5f);
		Assert.Equal(2, got.Count);
		Assert.NotNull(got[0]);
		// Both callbacks get the same bundle, so the second request joined the first download
		// instead of starting its own.
		Assert.Same(got[0], got[1]);
		DailyLevels.LoadBundle("d1", ok, null);
		// The third request is answered at once, with no time passing, from the bundle held in
		// memory.
		Assert.Equal(3, got.Count);
		Assert.Same(got[0], got[2]);

		// A new DailyLevels still loads after the old one was destroyed mid-download.
		DailyLevels.LoadBundle("d2", ok, null);
		UnityEngine.Object.DestroyImmediate(Run.Find<DailyLevels>());
		App.instance.gameObject.AddComponent<DailyLevels>();
		DailyLevels.LoadBundle("d3", ok, null);
		Run.Seconds(0.5f);
		// The count goes up by one, not two, across the requests for d2 and d3.
		Assert.Equal(4, got.Count);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ThemesListShowsThemesOfCompletedLevelsAndPlaysOneThroughBackToTheList()
	{
		// Levels 1 and 4 are expected to belong to the theme with id "time" and level 2 to
		// "nature", which orders the theme list and sets the count shown.
		ToLobbyWith("1", "4", "2");
		Run.Find<Lobby>().OnThemesButtonClick();
		Run.Seconds(2);
		Assert.Equal("ThemesList", Run.scene);
		Assert.Equal(MessageDialog.Kind.Themes, Run.Window<MessageDialog>().kind);
		Run.Window<MessageDialog>().OnOkButtonClick();
		// The stub's GetComponentsInChildren skips inactive objects, so an inactive template item
		// is not among the themes collected here.
		ThemeItem[] themes = Run.Find<ThemesList>().sourceThemeItem.transform.parent.GetComponentsInChildren<ThemeItem>();
		Assert.Equal(new[] { "time", "nature" }, themes.Select(t => t.theme.info.id));
		Assert.Equal("2", themes[0].count.text);
		themes[0].OnButtonClick();
		Run.Seconds(2);
		Assert.Equal("LevelsList", Run.scene);
		LevelItem[] items = Run.Find<LevelsList>().presetLevelsGroup.GetComponentsInChildren<LevelItem>();
		Assert.Equal(new[] { "1", "4" }, items.Select(i => i.level.id));
		items[0].OnButtonClick();
		Run.Seconds(2);
		// Solving level 1 leads on to level 4 of the same theme, and solving 4 goes back to that
		// theme's levels list.
		foreach (string id in new[] { "1", "4" })
		{
			Assert.Equal("Level", Run.scene);
			Assert.Equal(id, Profile.currentLevel.id);
			Play.Solve();
			NextLevel();
		}
		Assert.Equal("LevelsList", Run.scene);
		Assert.Equal("Time", Run.Find<LevelsList>().title.text);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void DailyLevelsLoadAtStartStayOfflineAndPlayOnceTheirBundleDownloads()
	{
		Run.Fresh();
		// Each episode's daily levels follow its preset ones: d1 and d2 are easy, d3 and d4 hard.
		Assert.Equal(new[] { "d1", "d2" }, Ids(0).Skip(Info.presetEasyLevelsCount));
		Assert.Equal(new[] { "d3", "d4" }, Ids(1).Skip(Info.presetHardLevelsCount));
		Assert.True(Profile.levelsList.hasNewDailyLevels);
		foreach (string id in new[] { "1", "2", "3" }) Profile.levelsList.GetLevel(id).state = LevelState.Completed;
		Run.Restart();
		Assert.False(Profile.levelsList.hasNewDailyLevels);
		Assert.Equal(Info.presetEasyLevelsCount + 2, Ids(0).Length);

		// A start without the daily server still has them, apart in the levels list.
		string empty = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "www");
		Directory.CreateDirectory(empty);
		Run.Restart(empty);
		Run.Find<Lobby>().OnEasyButtonClick();
		Run.Seconds(2);
		LevelsList list = Run.Find<LevelsList>();
		// The daily levels are still listed without the server, in their own group apart from the
		// preset ones.
		Assert.Equal(new[] { "d1", "d2" }, list.dailyLevelsGroup.GetComponentsInChildren<LevelItem>().Select(i => i.level.id));
		Assert.Equal(Info.presetEasyLevelsCount, list.presetLevelsGroup.GetComponentsInChildren<LevelItem>().Length);
		list.backButton.OnButtonClick();
		Run.Seconds(2);

		// The bundle is missing: the no-internet message; once it is there, the level plays.
		Run.Find<Lobby>().OnDailyButtonClick();
		((RectTransform)Run.Window<DailyWindow>().background.transform).SetHeight(1920);
		Run.Seconds(1);
		// The content back is expected to take the height given to the background once a second
		// has passed.
		Assert.Equal(1920, Run.Window<DailyWindow>().contentBack.GetHeight());
		Assert.Equal(MessageDialog.Kind.Daily, Run.Window<MessageDialog>().kind);
		Run.Window<MessageDialog>().OnOkButtonClick();
		Run.Window<DailyWindow>().OnHardButtonClick();
		Run.Seconds(1);
		Assert.Equal(MessageDialog.Kind.NoInternet, Run.Window<MessageDialog>().kind);
		// A failed download leaves the player in the Lobby.
		Assert.Equal("Lobby", Run.scene);
		Run.Window<MessageDialog>().OnOkButtonClick();
		// WWW reads webRoot each time a request is built, so pointing it back at the test web root
		// lets the next request find the bundle.
		WWW.webRoot = Run.WebRoot();
		Run.Window<DailyWindow>().OnHardButtonClick();
		Run.Seconds(2);
		Assert.Equal("Level", Run.scene);
		Assert.Equal(GameMode.Daily, Profile.gameMode);
		// The hard button opens the hard daily level d4.
		Assert.Equal("d4", Profile.currentLevel.id);
		Play.Solve();
		NextLevel();
		Assert.Equal("Lobby", Run.scene);
		Assert.NotNull(Run.Window<DailyWindow>());
		// The completion made online is still there after a restart without the server.
		Run.Restart(empty);
		Assert.Equal(LevelState.Completed, Profile.levelsList.GetLevel("d4").state);
		Assert.Empty(Engine.errors);
	}
}
