/*
 * Builds the level grid for one episode or theme and scrolls it to the level the player should see
 * next. Start picks the levels by Profile.gameMode, clones a hidden prefab item for each level
 * through AddLevelItem and collects the items in levelItems, whose order Arrange then uses to find
 * the scroll row. OnLanguageChange keeps the title in step with the language until OnDestroy
 * unsubscribes it. Selecting an item opens the Level scene, offers a skip for a locked local
 * level, or first downloads the level's bundle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelsList: MonoBehaviour {

	public BackButton backButton;
	public Text title;
	[Space]
	public ScrollRect scrollRect;
	public RectTransform scrollContent;
	[Space]
	public GridLayoutGroup presetLevelsGroup;
	public Text dailyTitle;
	public GridLayoutGroup dailyLevelsGroup;
	[Space]
	public GameObject sourceCompletedLevelItem;
	public GameObject sourceUncompletedLevelItem;
	public GameObject sourceLockedLevelItem;

	private EpisodeInfo episodeInfo;
	private List<LevelItem> levelItems;
	private WaitingWindow waitingWindow;

	// MonoBehaviour's methods

	void Start() {
		// Hide sources
		sourceCompletedLevelItem.SetActive(false);
		sourceUncompletedLevelItem.SetActive(false);
		sourceLockedLevelItem.SetActive(false);
		// Check gameMode
		if (Profile.gameMode == GameMode.Normal) {
			episodeInfo = Info.episodes[Profile.levelsList.pageIndex];
			levelItems = new List<LevelItem>();
			int presetLevelsCount = 0;
			// Page 0 uses the easy preset count and any other page uses the hard one; the preset
			// levels fill the first grid.
			if (Profile.levelsList.pageIndex == 0) {
				presetLevelsCount = Info.presetEasyLevelsCount;
			} else {
				presetLevelsCount = Info.presetHardLevelsCount;
			}
			for (int i = 0; i < presetLevelsCount; i++) {
				LevelProfile level = Profile.levelsList.GetLevel(episodeInfo.levels[i].id);
				AddLevelItem(i, level, presetLevelsGroup.transform);
			}
			// Levels past the presets are daily ones: with 40 presets and 43 levels, items 40 to
			// 42 go to the daily grid and keep their episode-wide index.
			if (episodeInfo.levels.Count > presetLevelsCount) {
				for (int i = presetLevelsCount; i < episodeInfo.levels.Count; i++) {
					LevelProfile level = Profile.levelsList.GetLevel(episodeInfo.levels[i].id);
					AddLevelItem(i, level, dailyLevelsGroup.transform);
				}
			} else {
				// Hide daily layout group
				HideDailyLayoutGroup();
			}
		} else if (Profile.gameMode == GameMode.Theme) {
			backButton.scene = "ThemesList";
			title.fontSize = 56;
			levelItems = new List<LevelItem>();
			for (int i = 0; i < Profile.currentTheme.levels.Count; i++) {
				LevelProfile level = Profile.currentTheme.levels[i];
				AddLevelItem(i, level, presetLevelsGroup.transform);
			}
			// Hide daily layout group
			HideDailyLayoutGroup();
		}
		// Subscribe to language change event
		Localizing.OnLanguageChange += OnLanguageChange;
		// Update components immediately
		OnLanguageChange();

		StartCoroutine(Arrange());
	}

	void OnDestroy() {
		Localizing.OnLanguageChange -= OnLanguageChange;
	}

	// Other methods

	void OnLanguageChange() {
		if (Profile.gameMode == GameMode.Normal) {
			title.text = episodeInfo.title.ToUpper();
		} else if (Profile.gameMode == GameMode.Theme) {
			title.text = Profile.currentTheme.info.title;
		}
	}

	void HideDailyLayoutGroup() {
		dailyTitle.gameObject.SetActive(false);
		dailyLevelsGroup.gameObject.SetActive(false);
		presetLevelsGroup.padding.bottom = 100;
	}

	IEnumerator Arrange() {
		// Wait until scroll panel is full loaded and complete
		yield return new WaitForEndOfFrame();
		// Two end-of-frame waits let the layout groups size the content before its heights are
		// read.
		yield return new WaitForEndOfFrame();
		// Find index of current/skipped/current level item
		int itemIndex = -1;
		if (Profile.currentLevel != null) {
			for (int i = 0; i < levelItems.Count; i++) {
				if (levelItems[i].level == Profile.currentLevel) {
					itemIndex = i;
					break;
				}
			}
		}
		// Without a current level, the scan stops at the first Uncompleted item, and the last
		// Skipped item before it is the fallback. E.g. Completed, Skipped, Completed, Uncompleted
		// gives 3; with no Uncompleted item it gives 1.
		if (itemIndex == -1) {
			int lastSkippedLevelItemIndex = -1;
			int firstUncompletedLevelItemIndex = -1;
			for (int i = 0; i < levelItems.Count; i++) {
				if (levelItems[i].level.state == LevelState.Skipped) {
					lastSkippedLevelItemIndex = i;
				}
				if (levelItems[i].level.state == LevelState.Uncompleted) {
					firstUncompletedLevelItemIndex = i;
					break;
				}
			}
			if (lastSkippedLevelItemIndex > -1) {
				itemIndex = lastSkippedLevelItemIndex;
			}
			if (firstUncompletedLevelItemIndex > -1) {
				itemIndex = firstUncompletedLevelItemIndex;
			}
		}
		// Check index
		if (itemIndex == -1) {
			itemIndex = levelItems.Count - 1;
		}
		// Scroll to current level row
		float rowHeight = presetLevelsGroup.cellSize.y + presetLevelsGroup.spacing.y;
		// Rows use the preset grid's cell height, spacing and column count. E.g. cell 200 plus
		// spacing 20 gives 220; item 9 in 4 columns is row 2, so rowY is 2.75 × 220 = 605, minus
		// half of a 1000 viewport gives 105.
		int row = itemIndex / presetLevelsGroup.constraintCount;
		float rowY = (row + 0.75f) * rowHeight;
		rowY -= ((RectTransform) scrollRect.transform).GetHeight() / 2;
		if (rowY < 0) {
			rowY = 0;
		}
		// A normalized position of 1 is the top: with content 3000 high, 105 / (3000 − 1000) gives
		// 1 − 0.0525 = 0.9475, then clamped into 0..1.
		float scrollPos = 1 - (rowY / (scrollContent.GetHeight() - ((RectTransform) scrollRect.transform).GetHeight())); 
		scrollPos = Mathf.Clamp01(scrollPos);
		scrollRect.verticalNormalizedPosition = scrollPos; 
	}

	void AddLevelItem(int index, LevelProfile level, Transform parent) {
		GameObject source = sourceCompletedLevelItem;
		// Skipped is tested before the lock check, so a skipped level gets the uncompleted prefab
		// even when locked; any state other than Skipped or Uncompleted falls through to the
		// completed prefab.
		if (level.state == LevelState.Skipped) {
			source = sourceUncompletedLevelItem;
		} else if (Profile.IsLevelLocked(level)) {
			source = sourceLockedLevelItem;
		} else if (level.state == LevelState.Uncompleted) {
			source = sourceUncompletedLevelItem;
		}
		GameObject gameObject = Instantiate(source);
		gameObject.name = "LevelItem" + index;
		// Passing false keeps the prefab's local layout values so the grid places it; the clone is
		// activated because its source was hidden in Start.
		gameObject.transform.SetParent(parent, false);
		gameObject.SetActive(true);
		LevelItem levelItem = gameObject.GetComponent<LevelItem>();
		levelItem.index = index;
		levelItem.level = level;
		levelItem.OnSelect += OnLevelSelect;
		levelItems.Add(levelItem);
	}

	void OnLevelSelect(LevelItem levelItem) {
		SoundManager.PlaySoundFX("tap");
		// Local levels open directly unless locked, in which case the skip window is told which
		// level to skip to. Other levels need their asset bundle, and a waiting window stays up
		// while LoadLevelBundle fetches it.
		if (levelItem.level.source == LevelSource.Local) {
			if (!Profile.IsLevelLocked(levelItem.level)) {
				Profile.currentLevel = levelItem.level;
				ScenesManager.LoadScene("Level");
			} else {
				// Show skip window
				SkipWindow skipWindow = (SkipWindow) WindowsManager.ShowWindow("SkipWindow");
				skipWindow.skipToLevel = levelItem.level;
			}
		} else {
			if (levelItem.level.assetBundle != null) {
				Profile.currentLevel = levelItem.level;
				ScenesManager.LoadScene("Level");
			} else {
				// Show loading window
				waitingWindow = (WaitingWindow) WindowsManager.ShowWindow("WaitingWindow");
				waitingWindow.message.text = Strings.Get("LoadingLevel_Message");
				// Load level bundle
				Profile.levelsList.LoadLevelBundle(
					levelItem.level.id,
					successResult => {
						// Set current level
						Profile.currentLevel = levelItem.level;
						ScenesManager.LoadScene("Level");
					},
					errorResult => {
						// Close waiting
						waitingWindow.Close();
						waitingWindow = null;
						// Show no internet dialog
						MessageDialog dialog = (MessageDialog) WindowsManager.ShowWindow("MessageDialog");
						dialog.kind = MessageDialog.Kind.NoInternet;
						dialog.message.text = Strings.Get("LoadingLevel_Error");
					}
				);
			}
		}
	}
}
