/// <summary>
/// String constants holding the easy and hard leaderboard identifiers.
/// </summary>
public static class GPGSIds {
  public const string leaderboard_easy = "YOUR_LEADERBOARD_EASY_ID";
  public const string leaderboard_hard = "YOUR_LEADERBOARD_HARD_ID";
}
