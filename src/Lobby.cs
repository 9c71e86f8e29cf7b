/*
 * Runs the main menu: it tints the logo and labels from the current skin, shows completed counts
 * for the easy and hard episodes, and swaps each mode button for its locked twin until enough easy
 * levels are done. Daily levels are followed through two handler pairs on Profile.levelsList, one
 * for a load already under way when the menu opens and one for a load started by the daily button.
 * Each pair removes itself when it fires, and OnDestroy removes all four. Other buttons set the
 * game mode or page and then load a scene or open a window.
 */
using DG.Tweening;

using System;
using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class Lobby: MonoBehaviour {

	public Image logo;
	public Text titleLabel;
	public Text nameLabel;
	[Space]
	public Text easyCount;
	public Text hardCount;
	[Space]
	public GameObject hardButton;
	public GameObject lockedHardButton;
	public GameObject blitzButton;
	public GameObject lockedBlitzButton;
	public GameObject themesButton;
	public GameObject lockedThemesButton;
	public GameObject dailyButton;
	public GameObject lockedDailyButton;
	// Private
	bool hardUnlocked;
	WaitingWindow waitingWindow;

	// MonoBehaviour's methods

	void Start() {
		// The logo uses the skin colour blended halfway to white, while the labels use it
		// unchanged.
		Color imagesColor = Color.Lerp(Profile.currentSkin.imagesColor, Color.white, 0.5f);
		logo.color = imagesColor;
		titleLabel.color = Profile.currentSkin.imagesColor;
		nameLabel.color = Profile.currentSkin.imagesColor;
		// Update components immediately
		UpdateComponents();
		// Check daily levels loaded else show daily levels or wait event
		if (Profile.levelsList.isDailyLevelsLoaded) {
			// Show DailyWindow if needed
			if (hardUnlocked && Profile.levelsList.hasNewDailyLevels) {
				// hardUnlocked was set by UpdateComponents above; the flag is cleared before
				// showing so the same new daily levels open the window only once.
				Profile.levelsList.hasNewDailyLevels = false;
				WindowsManager.ShowWindow("DailyWindow");
			}
		} else {
			// Subscribe to loaded/failed events
			Profile.levelsList.OnDailyLevelsLoaded += OnDailyLevelsLoaded;
			Profile.levelsList.OnDailyLevelsLoadingError += OnDailyLevelsLoadingError;
		}

		// Returning to the lobby in Daily mode reopens the daily window whether or not hard is
		// unlocked or daily levels are loaded.
		if (Profile.gameMode == GameMode.Daily) {
			WindowsManager.ShowWindow("DailyWindow");
		}
	}

	void OnDestroy() {
		// Removing a handler that was never added is a no-op for C# events, so all four removals
		// are harmless whichever loads ran.
		Profile.levelsList.OnDailyLevelsLoaded -= OnDailyLevelsLoaded;
		Profile.levelsList.OnDailyLevelsLoadingError -= OnDailyLevelsLoadingError;
		// Important! For daily button onclick event
		Profile.levelsList.OnDailyLevelsLoaded -= OnDailyButtonLoaded;
		Profile.levelsList.OnDailyLevelsLoadingError -= OnDailyButtonLoadingError;
	}

	void OnDailyLevelsLoaded() {
		// Unsubscribe and update components
		Profile.levelsList.OnDailyLevelsLoaded -= OnDailyLevelsLoaded;
		Profile.levelsList.OnDailyLevelsLoadingError -= OnDailyLevelsLoadingError;
		// Loading can change the episode level counts, so counts and buttons are refreshed before
		// deciding on the daily window.
		UpdateComponents();
		// Show DailyWindow if needed
		if (hardUnlocked && Profile.levelsList.hasNewDailyLevels) {
			Profile.levelsList.hasNewDailyLevels = false;
			WindowsManager.ShowWindow("DailyWindow");
		}
	}

	void OnDailyLevelsLoadingError() {
		// Unsubscribe
		Profile.levelsList.OnDailyLevelsLoaded -= OnDailyLevelsLoaded;
		Profile.levelsList.OnDailyLevelsLoadingError -= OnDailyLevelsLoadingError;
	}

	void UpdateComponents() {
		// Update texts
		hardUnlocked = false;
		// Only episode 0 (easy) and episode 1 (hard) are shown; hard, blitz, themes and daily
		// unlock together once easy completions reach Settings.levelsCountToOpenHard, e.g. with a
		// threshold of 20, 20 completions unlock them and 19 do not.
		for (int i = 0; i < Info.episodes.Length; i++) {
			int n = Profile.GetNumberOfCompletedLevelsInEpisode(i);
			if (i == 0) {
				easyCount.text = n + "/" + Info.episodes[i].levels.Count;
				hardUnlocked = n >= Settings.levelsCountToOpenHard;
			} else if (i == 1) {
				hardCount.text = n + "/" + Info.episodes[i].levels.Count;
			}
		}

        // Each pair shows exactly one of the real button and its locked twin.
        hardButton.SetActive(hardUnlocked);
        lockedHardButton.SetActive(!hardUnlocked);
        blitzButton.SetActive(hardUnlocked);
        lockedBlitzButton.SetActive(!hardUnlocked);
        themesButton.SetActive(hardUnlocked);
        lockedThemesButton.SetActive(!hardUnlocked);
        dailyButton.SetActive(hardUnlocked);
        lockedDailyButton.SetActive(!hardUnlocked);
	}

	// Buttons

	public void OnEasyButtonClick() {
		SoundManager.PlaySoundFX("tap");
		Profile.levelsList.pageIndex = 0;
		Profile.gameMode = GameMode.Normal;
		ScenesManager.LoadScene("LevelsList");
	}

	public void OnHardButtonClick() {
		SoundManager.PlaySoundFX("tap");
		Profile.levelsList.pageIndex = 1;
		Profile.gameMode = GameMode.Normal;
		ScenesManager.LoadScene("LevelsList");
	}

	public void OnLockedHardButtonClick() {
		SoundManager.PlaySoundFX("tap");
		MessageDialog dialog = (MessageDialog) WindowsManager.ShowWindow("MessageDialog");
		dialog.kind = MessageDialog.Kind.Lock;
		// The unlock threshold is formatted into the localized message; the blitz, themes and
		// daily locked messages use the same threshold.
		dialog.message.text = string.Format(Strings.Get("LockedHard_Message"), Settings.levelsCountToOpenHard);
	}

    public void OnBlitzButtonClick()
    {
        SoundManager.PlaySoundFX("tap");
        WindowsManager.ShowWindow("BlitzWindow");
    }

    public void OnLockedBlitzButtonClick()
    {
        SoundManager.PlaySoundFX("tap");
        MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog");
        dialog.kind = MessageDialog.Kind.Lock;
        dialog.message.text = string.Format(Strings.Get("LockedBlitz_Message"), Settings.levelsCountToOpenHard);
    }

    public void OnThemesButtonClick() {
		SoundManager.PlaySoundFX("tap");
		Profile.UpdateThemes();
		Profile.gameMode = GameMode.Theme;
		ScenesManager.LoadScene("ThemesList");
	}

	public void OnLockedThemesButtonClick() {
		SoundManager.PlaySoundFX("tap");
		MessageDialog dialog = (MessageDialog) WindowsManager.ShowWindow("MessageDialog");
		dialog.kind = MessageDialog.Kind.Lock;
		dialog.message.text = string.Format(Strings.Get("LockedThemes_Message"), Settings.levelsCountToOpenHard);
	}

	public void OnDailyButtonClick() {
		SoundManager.PlaySoundFX("tap");
		// Daily levels count as present when both episodes hold more levels than their presets.
		// Otherwise a waiting window opens, and the handlers are added before LoadDailyLevels so
		// that a result raised during that call is still caught.
		if (Info.episodes[0].levels.Count > Info.presetEasyLevelsCount && Info.episodes[1].levels.Count > Info.presetHardLevelsCount) {
			// Show daily window
			WindowsManager.ShowWindow("DailyWindow");
		} else {
			// Show loading window
			waitingWindow = (WaitingWindow) WindowsManager.ShowWindow("WaitingWindow");
            waitingWindow.message.text = Strings.Get("LoadingLevel_Message");
			// Subscribe for loaded/failed event and load
			Profile.levelsList.OnDailyLevelsLoaded += OnDailyButtonLoaded;
			Profile.levelsList.OnDailyLevelsLoadingError += OnDailyButtonLoadingError;
			Profile.levelsList.LoadDailyLevels();
		}
	}

	void OnDailyButtonLoaded() {
		Profile.levelsList.OnDailyLevelsLoaded -= OnDailyButtonLoaded;
		Profile.levelsList.OnDailyLevelsLoadingError -= OnDailyButtonLoadingError;
		// A finished load may still add no daily levels, so the counts are checked again and a
		// daily error dialog is shown instead when they are missing.
		waitingWindow.Close();
		UpdateComponents();
		// Check number of easy and hard levels
		if (Info.episodes[0].levels.Count > Info.presetEasyLevelsCount && Info.episodes[1].levels.Count > Info.presetHardLevelsCount) {
			// Show daily window
			Profile.levelsList.hasNewDailyLevels = false;
			WindowsManager.ShowWindow("DailyWindow");
		} else {
			// Show error dialog
			MessageDialog dialog = (MessageDialog) WindowsManager.ShowWindow("MessageDialog");
			dialog.kind = MessageDialog.Kind.Daily;
			dialog.message.text = Strings.Get("DailyLevels_Error");
		}
	}

	void OnDailyButtonLoadingError() {
		Profile.levelsList.OnDailyLevelsLoaded -= OnDailyButtonLoaded;
		Profile.levelsList.OnDailyLevelsLoadingError -= OnDailyButtonLoadingError;
		// Both handlers were removed above, so they fire once per click; this path reports a
		// connection failure.
		waitingWindow.Close();
		// Show error dialog
		MessageDialog dialog = (MessageDialog) WindowsManager.ShowWindow("MessageDialog");
		dialog.kind = MessageDialog.Kind.NoInternet;
		dialog.message.text = Strings.Get("DailyLevels_LoadingError");
	}

	public void OnLockedDailyButtonClick() {
		SoundManager.PlaySoundFX("tap");
		MessageDialog dialog = (MessageDialog) WindowsManager.ShowWindow("MessageDialog");
		dialog.kind = MessageDialog.Kind.Lock;
		dialog.message.text = string.Format(Strings.Get("LockedDaily_Message"), Settings.levelsCountToOpenHard);
	}

	public void OnStoreButtonClick() {
		SoundManager.PlaySoundFX("tap");
		WindowsManager.ShowWindow("StoreWindow");
	}

	public void OnLeaderboardsButtonClick() {
		SoundManager.PlaySoundFX("tap");
		// The leaderboard UI opens only when signed in; otherwise a no-internet dialog explains
		// the failure.
		if (SocialManager.isAuthenticated) {
			Social.ShowLeaderboardUI();
		} else {
			MessageDialog dialog = (MessageDialog) WindowsManager.ShowWindow("MessageDialog");
			dialog.kind = MessageDialog.Kind.NoInternet;
			dialog.message.text = Strings.Get("Leaderboards_ErrorMessage");
		}
	}

	public void OnAboutButtonClick() {
		SoundManager.PlaySoundFX("tap");
		Profile.gameMode = GameMode.Normal;
		ScenesManager.LoadScene("About");
	}

	public void OnOurGamesButtonClick() {
		SoundManager.PlaySoundFX("tap");
		Profile.gameMode = GameMode.Normal;
		ScenesManager.LoadScene("BrilaTor");
	}

	// Update

	void Update() {
		// Escape opens the quit confirmation only when no other window is open; closeOnYes is
		// false, so the dialog stays up while Application.Quit runs.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (WindowsManager.isAllWindowsClosed) {
				ConfirmDialog dialog = (ConfirmDialog) WindowsManager.ShowWindow("ConfirmDialog");
				dialog.kind = MessageDialog.Kind.Question;
                dialog.message.text = Strings.Get("QuitGame_Message");
				dialog.closeOnYes = false;
				dialog.OnYes += () => Application.Quit();
			}
		}
	}
}
