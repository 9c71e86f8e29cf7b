public class UncompletedLevelItem: LevelItem {

	public ButtonBlinker blinker;

	// LevelItem's methods

	protected override void Start() {
		base.Start();

		if (index < 0) return; // Prevent perfectMode

		// Load level info immediately, we'll need it to show skips count
		Profile.levelsList.LoadLevelInfo(level.id);
		// Show number of level in title
		title.text = (Info.GetLevelIndexInEpisode(level.id) + 1).ToString();
	}
}
