using UnityEngine;

/// <summary>
/// Signs in to the leaderboards service and reports the blitz records to it.
/// </summary>
public static class SocialManager {

	public static bool isAuthenticated { get; private set; }

	public static void Init() {
		Social.localUser.Authenticate((bool success) => {
			if (success) isAuthenticated = true;
		});
	}

	public static void ReportEasyRecord() {
		ReportScore(Profile.blitzEasyRecord, GPGSIds.leaderboard_easy);
	}

	public static void ReportHardRecord() {
		ReportScore(Profile.blitzHardRecord, GPGSIds.leaderboard_hard);
	}

	static void ReportScore(int score, string board) {
		if (!isAuthenticated) return;
		Social.ReportScore(score, board, (bool success) => { });
	}
}
