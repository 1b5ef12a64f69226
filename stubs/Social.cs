// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms), which Game Center serves on a
// device: the local user signs in on this machine, and reported achievements and scores are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// The local user signs in at once, achievement progress lands in Achievements, and reported
	/// scores come back from LoadScores for their leaderboard, highest first.
	/// </summary>
	public interface ILocalUser
	{
		string userName { get; }
		string id { get; }
		bool underage { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IScore
	{
		string leaderboardID { get; }
		long value { get; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		void ReportProgress(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public string userName { get { return Environment.UserName; } }
			public string id { get { return "local"; } }
			public bool underage { get { return false; } }

			/// <summary>
			/// Always reports success at once, whereas Game Center authentication on a device can
			/// fail.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				callback(true);
			}
		}

		class Score : IScore
		{
			public string leaderboardID { get; set; }
			public long value { get; set; }
		}

		class Leaderboard : ILeaderboard
		{
			public string id { get; set; }
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }

			public void ReportProgress(Action<bool> callback)
			{
				Achievements[id] = percentCompleted;
				callback(true);
			}
		}

		static readonly LocalUser user = new LocalUser();
		static readonly List<Score> scores = new List<Score>();

		/// <summary>The achievements reported so far, with their progress.</summary>
		public static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();

		public static ILocalUser localUser { get { return user; } }

		public static IAchievement CreateAchievement() { return new Achievement(); }
		public static ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			scores.Add(new Score { leaderboardID = board, value = score });
			callback(true);
		}

		public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			callback(scores.Where(s => s.leaderboardID == leaderboardID).OrderByDescending(s => s.value).ToArray<IScore>());
		}

		public static void ShowLeaderboardUI() { Console.WriteLine("[Game Center] leaderboard"); }
		public static void ShowAchievementsUI() { Console.WriteLine("[Game Center] achievements: " + string.Join(", ", Achievements.Keys)); }
	}
}
