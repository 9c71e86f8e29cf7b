using UnityEngine;

public class LockedLevelItem: LevelItem {

	public CanvasGroup canvasGroup;

	private Color iconColor;

	// LevelItem's methods

	protected override void Start() {
		base.Start();

		if (index < 0) return; // Prevent perfectMode

		// Load level info immediately, we'll need it to show skips count
		Profile.levelsList.LoadLevelInfo(level.id);
		// Show number of level in title
		title.text = (Info.GetLevelIndexInEpisode(level.id) + 1).ToString();
		// Subscribe to skips count change event
		Profile.OnSkipsCountChange += OnSkipsCountChange;
		OnSkipsCountChange();
	}

	void OnDestroy() {
		Profile.OnSkipsCountChange -= OnSkipsCountChange;
	}

	// Other methods

	void OnSkipsCountChange() {
		int lastUnlockedLevelInEpisodeIndex = Info.GetLevelIndexInEpisode(Profile.GetLastLevelInEpisode(Profile.levelsList.pageIndex).id);
		int thisLevelInEpisodeIndex = Info.GetLevelIndexInEpisode(level.id);
		if (lastUnlockedLevelInEpisodeIndex + Profile.skipsCount >= thisLevelInEpisodeIndex) {
			canvasGroup.alpha = 1;
		} else {
			canvasGroup.alpha = 0.5f;
		}
	}
}
