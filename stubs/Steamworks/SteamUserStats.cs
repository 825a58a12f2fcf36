// Stands in for Steam (Steamworks): leaderboards and achievements, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
	/// <summary>
	/// Leaderboards (lower scores rank higher) and the signed-in user's achievements. Leaderboard
	/// calls answer through a CallResult once SteamAPI.RunCallbacks runs.
	/// </summary>
	public static class SteamUserStats
	{
		private static readonly List<string> s_boardNames = new List<string>(); // a board's handle is its index + 1
		private static readonly List<Dictionary<ulong, int>> s_boards = new List<Dictionary<ulong, int>>(); // user -> best score
		private static readonly List<LeaderboardEntry_t[]> s_downloads = new List<LeaderboardEntry_t[]>(); // an entries handle is its index + 1
		private static readonly HashSet<(ulong, string)> s_set = new HashSet<(ulong, string)>();
		private static readonly HashSet<(ulong, string)> s_stored = new HashSet<(ulong, string)>();

		internal static void Clear()
		{
			s_boardNames.Clear();
			s_boards.Clear();
			s_downloads.Clear();
			s_set.Clear();
			s_stored.Clear();
		}

		/// <summary>Finds the board of that name, made on first use.</summary>
		public static SteamAPICall_t FindLeaderboard(string name)
		{
			if (!s_boardNames.Contains(name))
			{
				s_boardNames.Add(name);
				s_boards.Add(new Dictionary<ulong, int>());
			}
			var board = new SteamLeaderboard_t { m_SteamLeaderboard = (ulong) s_boardNames.IndexOf(name) + 1 };
			return SteamAPI.Queue(new LeaderboardFindResult_t { m_hSteamLeaderboard = board, m_bLeaderboardFound = true }, false);
		}

		/// <summary>Keeps the signed-in user's score when it is the user's first or lower than the user's best.</summary>
		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t board, ELeaderboardUploadScoreMethod method, int score, int[] details, int detailsCount)
		{
			Dictionary<ulong, int> scores = Board(board);
			if (scores == null)
				return SteamAPI.Queue(new LeaderboardScoreUploaded_t(), true);
			bool changed = !scores.TryGetValue(SteamAPI.s_user, out int best) || score < best;
			if (changed)
				scores[SteamAPI.s_user] = score;
			return SteamAPI.Queue(new LeaderboardScoreUploaded_t { m_nScore = score, m_bScoreChanged = changed }, false);
		}

		/// <summary>
		/// Global: ranks start to end (from 1). Around the user: ranks start to end counted from the
		/// user's own rank, none when the user has no score. Friends: the user and their friends.
		/// </summary>
		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t board, ELeaderboardDataRequest request, int start, int end)
		{
			Dictionary<ulong, int> scores = Board(board);
			if (scores == null)
				return SteamAPI.Queue(new LeaderboardScoresDownloaded_t(), true);
			ulong me = SteamAPI.s_user;
			LeaderboardEntry_t[] ranked = scores.OrderBy(s => s.Value).Select((s, i) => new LeaderboardEntry_t
				{ m_steamIDUser = new CSteamID { m_SteamID = s.Key }, m_nGlobalRank = i + 1, m_nScore = s.Value }).ToArray();
			if (request == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
			{
				int own = Array.FindIndex(ranked, e => e.m_steamIDUser.m_SteamID == me) + 1;
				start = own == 0 ? int.MaxValue : start + own;
				end += own;
			}
			LeaderboardEntry_t[] chosen = request == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends
				? ranked.Where(e => e.m_steamIDUser.m_SteamID == me || SteamAPI.s_friends.Contains((me, e.m_steamIDUser.m_SteamID))).ToArray()
				: ranked.Where(e => e.m_nGlobalRank >= start && e.m_nGlobalRank <= end).ToArray();
			s_downloads.Add(chosen);
			var entries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = (ulong) s_downloads.Count };
			return SteamAPI.Queue(new LeaderboardScoresDownloaded_t { m_hSteamLeaderboardEntries = entries, m_cEntryCount = chosen.Length }, false);
		}

		/// <summary>Reads entry index (from 0) of a download; false when there is no such entry.</summary>
		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t entries, int index, out LeaderboardEntry_t entry, int[] details, int detailsMax)
		{
			ulong handle = entries.m_SteamLeaderboardEntries;
			bool found = handle >= 1 && handle <= (ulong) s_downloads.Count && index >= 0 && index < s_downloads[(int) handle - 1].Length;
			entry = found ? s_downloads[(int) handle - 1][index] : default;
			return found;
		}

		public static bool SetAchievement(string name)
		{
			s_set.Add((SteamAPI.s_user, name));
			return true;
		}

		/// <summary>Reads whether the signed-in user's achievement has been stored by StoreStats.</summary>
		public static bool GetAchievement(string name, out bool achieved)
		{
			achieved = s_stored.Contains((SteamAPI.s_user, name));
			return true;
		}

		/// <summary>Stores the achievements the signed-in user has set.</summary>
		public static bool StoreStats()
		{
			s_stored.UnionWith(s_set.Where(a => a.Item1 == SteamAPI.s_user));
			return true;
		}

		private static Dictionary<ulong, int> Board(SteamLeaderboard_t board)
		{
			ulong handle = board.m_SteamLeaderboard;
			return handle >= 1 && handle <= (ulong) s_boards.Count ? s_boards[(int) handle - 1] : null;
		}
	}

	/// <summary>The handle of a leaderboard.</summary>
	public struct SteamLeaderboard_t
	{
		public ulong m_SteamLeaderboard;
	}

	/// <summary>The handle of a downloaded set of leaderboard entries.</summary>
	public struct SteamLeaderboardEntries_t
	{
		public ulong m_SteamLeaderboardEntries;

		public override string ToString()
		{
			return m_SteamLeaderboardEntries.ToString();
		}
	}

	/// <summary>The result of FindLeaderboard.</summary>
	public struct LeaderboardFindResult_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public bool m_bLeaderboardFound;
	}

	/// <summary>The result of UploadLeaderboardScore: the score sent and whether the board changed.</summary>
	public struct LeaderboardScoreUploaded_t
	{
		public int m_nScore;
		public bool m_bScoreChanged;
	}

	/// <summary>The result of DownloadLeaderboardEntries.</summary>
	public struct LeaderboardScoresDownloaded_t
	{
		public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
		public int m_cEntryCount;
	}

	/// <summary>One downloaded leaderboard row.</summary>
	public struct LeaderboardEntry_t
	{
		public CSteamID m_steamIDUser;
		public int m_nGlobalRank;
		public int m_nScore;
	}

	/// <summary>How an upload treats the user's earlier score.</summary>
	public enum ELeaderboardUploadScoreMethod
	{
		k_ELeaderboardUploadScoreMethodKeepBest,
	}

	/// <summary>Which rows a download asks for.</summary>
	public enum ELeaderboardDataRequest
	{
		k_ELeaderboardDataRequestGlobal,
		k_ELeaderboardDataRequestGlobalAroundUser,
		k_ELeaderboardDataRequestFriends,
	}
}
