// Stand-in for the Prime31 Game Center plug-in (sign-in, leaderboards, achievements): a local player
// signs in, reported scores and achievements are kept, and each view it would show is written as
// one log line.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public enum GameCenterLeaderboardTimeScope
	{
		AllTime
	}

	public enum GameCenterViewControllerState
	{
		Leaderboards,
		Achievements
	}

	public static class GameCenterBinding
	{
		internal static bool authenticated;
		internal static Dictionary<string, long> scores = new Dictionary<string, long>();
		internal static Dictionary<string, float> achievements = new Dictionary<string, float>();

		public static bool isPlayerAuthenticated() { return authenticated; }

		/// <summary>
		/// Sign-in succeeds at once here, with no prompt and no wait, whereas Game Center
		/// authenticates the player asynchronously.
		/// </summary>
		public static void authenticateLocalPlayer() { authenticated = true; }

		public static void reportScore(long score, string leaderboardId) { scores[leaderboardId] = score; }

		public static void reportAchievement(string achievementId, float percentComplete) { achievements[achievementId] = percentComplete; }

		/// <summary>
		/// The friendsOnly, timeScope, start and end arguments are ignored here, and the kept
		/// scores are only logged instead of being fetched from Game Center.
		/// </summary>
		public static void retrieveScores(bool friendsOnly, GameCenterLeaderboardTimeScope timeScope, int start, int end, string leaderboardId)
		{
			logScores(leaderboardId);
		}

		public static void showCompletionBannerForAchievements() { logAchievements(); }

		public static void showAchievements() { logAchievements(); }

		public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope) { logScores(null); }

		public static void showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope timeScope, string leaderboardId)
		{
			logScores(leaderboardId);
		}

		public static void showGameCenterViewController(GameCenterViewControllerState state, GameCenterLeaderboardTimeScope timeScope = GameCenterLeaderboardTimeScope.AllTime, string leaderboardId = null)
		{
			if (state == GameCenterViewControllerState.Achievements)
			{
				logAchievements();
			}
			else
			{
				logScores(leaderboardId);
			}
		}

		/// <summary>The kept scores of one leaderboard, or of all when leaderboardId is null.</summary>
		static void logScores(string leaderboardId)
		{
			Debug.Log("Game Center scores: " + string.Join(", ", scores.Where(s => leaderboardId == null || s.Key == leaderboardId).Select(s => s.Key + " " + s.Value)));
		}

		static void logAchievements()
		{
			Debug.Log("Game Center achievements: " + string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%")));
		}

		internal static void reset()
		{
			authenticated = false;
			scores.Clear();
			achievements.Clear();
		}
	}
}
