/*
 * Wraps two Steam leaderboards, an any-percent board and a 100-percent board, for uploading and
 * reading speedrun times. Start looks up both boards by name asynchronously. The find callbacks
 * store the board handles and set the flags that UpdateScore needs before it will upload.
 * GetLeaderBoardData downloads entries for one of six views. A per-view callback then sends them
 * through OnLeaderboardDownloadResult, which converts them to LeaderboardData and passes them to
 * LeaderboardUI.FillLeaderboard. Upload completion is reported through
 * LeaderboardUI.OnScoreUploaded.
 */
using Steamworks;
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardManager : MonoBehaviour
{
	/// <summary>
	/// There is one CallResult per board and operation. A new Set on the same CallResult replaces a
	/// request still pending on it.
	/// </summary>
	private CallResult<LeaderboardFindResult_t> m_findResult100 = new CallResult<LeaderboardFindResult_t>();
	private CallResult<LeaderboardFindResult_t> m_findResultAny = new CallResult<LeaderboardFindResult_t>();
	private CallResult<LeaderboardScoreUploaded_t> m_uploadResult100 = new CallResult<LeaderboardScoreUploaded_t>();
	private CallResult<LeaderboardScoreUploaded_t> m_uploadResultAny = new CallResult<LeaderboardScoreUploaded_t>();
	private CallResult<LeaderboardScoresDownloaded_t> m_downloadResult100 = new CallResult<LeaderboardScoresDownloaded_t>();
	private CallResult<LeaderboardScoresDownloaded_t> m_downloadResultAny = new CallResult<LeaderboardScoresDownloaded_t>();

	/// <summary>
	/// The handle and the initialized flag are stored whether or not the lookup failed or found a
	/// board; failure is only logged.
	/// </summary>
	private void OnLeaderboardFindResultAny(LeaderboardFindResult_t pCallback, bool failure)
	{
		Debug.Log(string.Format("Steam Leaderboard Find: Did it fail? {0}, Found: {1}, leaderboardID: {2}", failure, pCallback.m_bLeaderboardFound, pCallback.m_hSteamLeaderboard.m_SteamLeaderboard));
		s_currentLeaderboardAny = pCallback.m_hSteamLeaderboard;
		s_initializedAny = true;
	}

	private void OnLeaderboardFindResult100(LeaderboardFindResult_t pCallback, bool failure)
	{
		Debug.Log(string.Format("Steam Leaderboard Find: Did it fail? {0}, Found: {1}, leaderboardID: {2}", failure, pCallback.m_bLeaderboardFound, pCallback.m_hSteamLeaderboard.m_SteamLeaderboard));
		s_currentLeaderboard100 = pCallback.m_hSteamLeaderboard;
		s_initialized100 = true;
	}

	/// <summary>
	/// Shared by both boards. The UI is notified even when the upload failed.
	/// </summary>
	private void OnLeaderboardUploadResult(LeaderboardScoreUploaded_t pCallback, bool failure)
	{
		Debug.Log(string.Format("Steam Leaderboard Upload: Did it fail? {0}, Score: {1}, HasChanged: {2}", failure, pCallback.m_nScore, pCallback.m_bScoreChanged));
		_leaderboardUi.OnScoreUploaded();
	}

	/// <summary>
	/// Filled by the find callbacks. UpdateScore does nothing for a board until its flag is true.
	/// </summary>
	private SteamLeaderboard_t s_currentLeaderboard100;
	private SteamLeaderboard_t s_currentLeaderboardAny;
	private bool s_initialized100;
	private bool s_initializedAny;
	/// <summary>
	/// Steam-side names of the two boards looked up in Start.
	/// </summary>
	private const string NAME_ANY_PERCENT = "SpeedrunAnyPercent2";
	private const string NAME_100_PERCENT = "SpeedrunHundredPercent";
	private LeaderboardUI _leaderboardUi;

	public struct LeaderboardData
	{
		public string username;
		public int rank;
		public int score;
	}

	/// <summary>
	/// Replaced with a new list on every download.
	/// </summary>
	private List<LeaderboardData> LeaderboardDataset;

	/// <summary>
	/// The order matters: values 0 to 2 are the any-percent board and values 3 to 5 the 100-percent
	/// board, and the checks against FriendsAny depend on it.
	/// </summary>
	public enum LeaderboardType
	{
		GlobalAny,
		LocalAny,
		FriendsAny,
		Global100,
		Local100,
		Friends100,
	}

	/// <summary>
	/// Only the any-percent or 100-percent split of type matters here. Uploads made before the
	/// board lookup finishes are silently dropped, with no callback to the UI.
	/// </summary>
	public void UpdateScore(int time, LeaderboardType type)
	{
		if ((type <= LeaderboardType.FriendsAny && !s_initializedAny) ||
		    (type > LeaderboardType.FriendsAny && !s_initialized100))
			return;
		
		// KeepBest makes Steam keep the player's better score on the board. The null and 0 mean no
		// extra detail data is attached.
		SteamAPICall_t handle = SteamUserStats.UploadLeaderboardScore(
			type <= LeaderboardType.FriendsAny ? s_currentLeaderboardAny : s_currentLeaderboard100, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, time, null, 0);
		
		if (type <= LeaderboardType.FriendsAny)
			m_uploadResultAny.Set (handle, OnLeaderboardUploadResult);
		else
			m_uploadResult100.Set (handle, OnLeaderboardUploadResult);
	}

	private void Start ()
	{
		_leaderboardUi = this.GetComponent<LeaderboardUI> ();

		SteamAPICall_t handle = SteamUserStats.FindLeaderboard (NAME_ANY_PERCENT);
		m_findResultAny.Set (handle, OnLeaderboardFindResultAny);

		handle = SteamUserStats.FindLeaderboard (NAME_100_PERCENT);
		m_findResult100.Set (handle, OnLeaderboardFindResult100);
	}

	private void Update()
	{
	}

	public void GetLeaderBoardData(LeaderboardType type, 
	                               ELeaderboardDataRequest requestType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal,
	                               int entries = 10)
	{
		// This global request for ranks 1 to entries is kept for GlobalAny and Global100; the
		// switch below replaces the handle for the other four views. The requestType parameter
		// does not affect which request is made.
		SteamAPICall_t handle = SteamUserStats.DownloadLeaderboardEntries(type <= LeaderboardType.FriendsAny ? s_currentLeaderboardAny : s_currentLeaderboard100,
			ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, entries);

		switch (type)
		{
		case LeaderboardType.LocalAny:
			// Around-user ranges are relative to the player: with entries 10 the range is -5 to 5,
			// five above, the player, and five below. For odd counts integer division truncates,
			// so 7 gives -3 to 3.
			handle = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboardAny,
			                                                  ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, -entries / 2, entries / 2);
			break;
		case LeaderboardType.FriendsAny:
			handle = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboardAny,
			                                                  ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 1, entries);
			break;
		case LeaderboardType.Local100:
			handle = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboard100,
			                                                  ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, -entries / 2, entries / 2);
			break;
		case LeaderboardType.Friends100:
			handle = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboard100,
			                                                  ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 1, entries);
			break;
		}
		
		// Each view gets its own callback, because a CallResult callback only receives the result
		// and the failure flag and cannot carry the view type.
		switch (type)
		{
		case LeaderboardType.GlobalAny:
			m_downloadResultAny.Set (handle, OnLeaderboardDownloadResultGlobalAny);
			break;
		case LeaderboardType.LocalAny:
			m_downloadResultAny.Set (handle, OnLeaderboardDownloadResultLocalAny);
			break;
		case LeaderboardType.FriendsAny:
			m_downloadResultAny.Set (handle, OnLeaderboardDownloadResultFriendsAny);
			break;
		case LeaderboardType.Global100:
			m_downloadResult100.Set (handle, OnLeaderboardDownloadResultGlobal100);
			break;
		case LeaderboardType.Local100:
			m_downloadResult100.Set (handle, OnLeaderboardDownloadResultLocal100);
			break;
		case LeaderboardType.Friends100:
			m_downloadResult100.Set (handle, OnLeaderboardDownloadResultFriends100);
			break;
		}
	}

	private void OnLeaderboardDownloadResultGlobalAny(LeaderboardScoresDownloaded_t pCallback, bool failure)
	{
		OnLeaderboardDownloadResult (pCallback, failure, LeaderboardType.GlobalAny);
	}
	
	private void OnLeaderboardDownloadResultGlobal100(LeaderboardScoresDownloaded_t pCallback, bool failure)
	{
		OnLeaderboardDownloadResult (pCallback, failure, LeaderboardType.Global100);
	}
	
	private void OnLeaderboardDownloadResultLocalAny(LeaderboardScoresDownloaded_t pCallback, bool failure)
	{
		OnLeaderboardDownloadResult (pCallback, failure, LeaderboardType.LocalAny);
	}
	
	private void OnLeaderboardDownloadResultLocal100(LeaderboardScoresDownloaded_t pCallback, bool failure)
	{
		OnLeaderboardDownloadResult (pCallback, failure, LeaderboardType.Local100);
	}
	
	private void OnLeaderboardDownloadResultFriendsAny(LeaderboardScoresDownloaded_t pCallback, bool failure)
	{
		OnLeaderboardDownloadResult (pCallback, failure, LeaderboardType.FriendsAny);
	}
	
	private void OnLeaderboardDownloadResultFriends100(LeaderboardScoresDownloaded_t pCallback, bool failure)
	{
		OnLeaderboardDownloadResult (pCallback, failure, LeaderboardType.Friends100);
	}
	
	/// <summary>
	/// Failure is only logged. The list is always built from m_cEntryCount and FillLeaderboard is
	/// always called, which also clears the UI's busy state.
	/// </summary>
	private void OnLeaderboardDownloadResult(LeaderboardScoresDownloaded_t pCallback, bool failure, LeaderboardType type)
	{
		Debug.Log(string.Format("Steam Leaderboard Download: Did it fail? {0}, Result - {1}", failure, pCallback.m_hSteamLeaderboardEntries));
		LeaderboardDataset = new List<LeaderboardData>();
		for (int i = 0; i < pCallback.m_cEntryCount; i++)
		{
			LeaderboardEntry_t entry;
			SteamUserStats.GetDownloadedLeaderboardEntry (pCallback.m_hSteamLeaderboardEntries, i, out entry, null, 0);
			
			LeaderboardData data;
			data.username = SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);
			// The global rank is stored even for the friends and around-user views.
			data.rank = entry.m_nGlobalRank;
			data.score = entry.m_nScore;
			LeaderboardDataset.Add(data);
			
			Debug.Log(string.Format("User: {0} - Score: {1} - Rank: {2}", data.username, data.score, data.rank));
		}

		_leaderboardUi.FillLeaderboard (LeaderboardDataset, type);
	}
}
