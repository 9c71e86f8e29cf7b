/// <summary>
/// Game tuning values. The thresholds are reachable with the shipped levels: 6 easy, 4 hard.
/// </summary>
public static class Settings {

	// Level
	public const int resetsCountToHint = 3;

	// Rate us
	public const int firstLevelsCountToRateUs = 3;
	public const int secondLevelsCountToRateUs = 5;
	public const int thirdLevelsCountToRateUs = 8;
	public const string rateUsURL = "https://games.example/rate";

	// Blitz, in seconds
	public const int blitzEasyTimeToLevel = 30;
	public const int blitzEasyTimeReserve = 60;
	public const int blitzHardTimeToLevel = 20;
	public const int blitzHardTimeReserve = 60;
	public const int blitzReserveTime = 30;
	public const int firstEasyLevelsCountInBlitz = 3;

	// Lobby
	public const int levelsCountToOpenHard = 3;

	// Daily levels
	public const string dailyLevelsUrl = "https://games.example/daily/";
}
