// Stand-in for the engine's Social API (platform sign-in and leaderboards): a local player and in-memory boards.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Social
	{
		static bool signInAvailable = true;
		static LocalUser user = new LocalUser();
		static Dictionary<string, long> boards = new Dictionary<string, long>();

		public static LocalUser localUser { get { return user; } }

		/// <summary>Test hook: whether sign-in succeeds (default true).</summary>
		public static void SetSignInAvailable(bool available) { signInAvailable = available; }

		/// <summary>Test hook: the best score reported to a board, 0 if none.</summary>
		public static long BestScore(string board)
		{
			long score;
			return boards.TryGetValue(board, out score) ? score : 0;
		}

		/// <summary>Keeps the best score per board while signed in; answers on a later frame.</summary>
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok && (!boards.ContainsKey(board) || score > boards[board])) boards[board] = score;
			if (callback != null) Engine.Later(() => callback(ok));
		}

		public static void ShowLeaderboardUI()
		{
			if (!user.authenticated) { Console.WriteLine("Leaderboards: not signed in"); return; }
			Console.WriteLine("Leaderboards:" + (boards.Count == 0 ? " none yet" : ""));
			foreach (KeyValuePair<string, long> board in boards) Console.WriteLine("  " + board.Key + ": " + board.Value);
		}

		public class LocalUser
		{
			public bool authenticated { get; private set; }

			/// <summary>Answers on a later frame: signed in unless a test made sign-in unavailable.</summary>
			public void Authenticate(Action<bool> callback)
			{
				Engine.Later(() =>
				{
					authenticated = signInAvailable;
					if (callback != null) callback(authenticated);
				});
			}
		}
	}
}
