// Stand-in for the Google Play Games plug-in: sign-in succeeds, reported scores are kept (best per leaderboard) and the leaderboard UI prints them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;
		static PlayGamesPlatform() { Host.Resetting += () => instance = null; }

		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			Debug.Log("[play] activated");
			return Instance;
		}

		readonly LocalUser user = new LocalUser();
		readonly Dictionary<string, long> best = new Dictionary<string, long>();

		public ILocalUser localUser { get { return user; } }

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok && (!best.ContainsKey(board) || score > best[board])) best[board] = score;
			Debug.Log("[play] score " + score + " to " + board + (ok ? ": best " + best[board] : ": not signed in"));
			if (callback != null) callback(ok);
		}

		public void ShowLeaderboardUI()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, long> kv in best) lines.Add(kv.Key + " best " + kv.Value);
			Debug.Log("[play] leaderboards: " + (lines.Count > 0 ? string.Join(", ", lines) : "no scores"));
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			long score;
			Debug.Log("[play] leaderboard " + leaderboardId + ": " + (best.TryGetValue(leaderboardId, out score) ? "best " + score : "no scores"));
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				// Sign-in always succeeds at once and calls back true before the call returns; the
				// real plug-in signs in through Google Play services and can fail or answer later.
				authenticated = true;
				Debug.Log("[play] signed in");
				if (callback != null) callback(true);
			}
		}
	}
}
