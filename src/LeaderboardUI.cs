/*
 * Shows Steam leaderboard pages and a credits page, navigated with the horizontal axis. There are
 * two closed rings of four pages, one any-percent and one 100-percent, each running Credits,
 * Global, Local, Friends and back to Credits. Moving left or right never crosses between the
 * rings; entering the 100-percent ring takes a LoadScores call with a 100-percent type. Navigation
 * stays off until OnScoreUploaded sets _scoreLoaded. After that it is blocked while a download is
 * pending and until the stick returns near center. LoadScores asks LeaderboardManager for data,
 * and FillLeaderboard, called back by the manager, sets the title, page and rows.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardUI : MonoBehaviour {

	[SerializeField]
	private Text[] _rankingTexts;
	[SerializeField]
	private Text[] _scoreTexts;
	[SerializeField]
	private Text[] _nameTexts;
	[SerializeField]
	private Text _title;

	[SerializeField]
	private GameObject _creditsObject;
	
	private LeaderboardManager _leaderboardManager;

	public enum LeaderboardState
	{
		CreditsAny,
		GlobalAny,
		LocalAny,
		FriendsAny,
		Credits100,
		Global100,
		Local100,
		Friends100,
	}

	/// <summary>
	/// Current page, which CycleLeaderboards uses to pick the neighbour. It defaults to CreditsAny.
	/// </summary>
	private LeaderboardState _type;
	private bool _credits;
	/// <summary>
	/// Set while a page load is pending. Cleared by FillLeaderboard or ShowCredits.
	/// </summary>
	private bool _busy;
	/// <summary>
	/// Allows one page change per push of the stick.
	/// </summary>
	private bool _inputLocked;
	/// <summary>
	/// If the upload never reports back, for example because the board lookup had not finished,
	/// this stays false and navigation stays off.
	/// </summary>
	private bool _scoreLoaded;

	// Use this for initialization
	private void Start ()
	{
		_leaderboardManager = this.GetComponent<LeaderboardManager> ();
		// Starting locked means a stick already held at start does not change the page.
		_inputLocked = true;
		Init ();
	}
	
	// Update is called once per frame
	private void Update () 
	{
		if (!_scoreLoaded)
			return;
		// The lock lifts only once the axis magnitude drops below 0.5; a stick held at 0.9 after a
		// change keeps it locked.
		if (Mathf.Abs (U.GetAxis (AxisType.HORIZONTAL)) < 0.5f)
			_inputLocked = false;

		if (_busy || _inputLocked)
			return;

		if (U.GetAxis (AxisType.HORIZONTAL) < -0.5f)
		{
			CycleLeaderboards(-1);
		}
		else if (U.GetAxis (AxisType.HORIZONTAL) > 0.5f)
		{
			CycleLeaderboards(1);
		}
	}

	private void Init ()
	{
		_title.text = "";
		_creditsObject.SetActive(false);
		ResetLeaderboardUI ();
	}

	private void CycleLeaderboards(int i)
	{
		_inputLocked = true;
		_busy = true;
		_creditsObject.SetActive(false);
		// Only 1 moves right; any other value, in practice -1, takes the left branch.
		switch (_type)
		{
		case LeaderboardState.CreditsAny:
			if (i == 1)
				LoadScores (LeaderboardManager.LeaderboardType.GlobalAny);
			else
				LoadScores (LeaderboardManager.LeaderboardType.FriendsAny);
			break;
		case LeaderboardState.GlobalAny:
			if (i == 1)
				LoadScores (LeaderboardManager.LeaderboardType.LocalAny);
			else
				ShowCredits (false);
			break;
		case LeaderboardState.LocalAny:
			if (i == 1)
				LoadScores (LeaderboardManager.LeaderboardType.FriendsAny);
			else
				LoadScores (LeaderboardManager.LeaderboardType.GlobalAny);
			break;
		case LeaderboardState.FriendsAny:
			if (i == 1)
				ShowCredits (false);
			else
				LoadScores (LeaderboardManager.LeaderboardType.LocalAny);
			break;
		case LeaderboardState.Credits100:
			if (i == 1)
				LoadScores (LeaderboardManager.LeaderboardType.Global100);
			else
				LoadScores (LeaderboardManager.LeaderboardType.Friends100);
			break;
		case LeaderboardState.Global100:
			if (i == 1)
				LoadScores (LeaderboardManager.LeaderboardType.Local100);
			else
				ShowCredits (true);
			break;
		case LeaderboardState.Local100:
			if (i == 1)
				LoadScores (LeaderboardManager.LeaderboardType.Friends100);
			else
				LoadScores (LeaderboardManager.LeaderboardType.Global100);
			break;
		case LeaderboardState.Friends100:
			if (i == 1)
				ShowCredits (true);
			else
				LoadScores (LeaderboardManager.LeaderboardType.Local100);
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	private void ShowCredits(bool hundredPercent = false)
	{
		ResetLeaderboardUI ();
		// The arrows only appear once navigation is enabled.
		_title.text = _scoreLoaded ? "< CREDITS >" : "CREDITS";
		_credits = true;
		_busy = false;
		_creditsObject.SetActive (true);
		// Recording which credits page is shown keeps the next move inside the same ring.
		_type = hundredPercent ? LeaderboardState.Credits100 : LeaderboardState.CreditsAny;
	}

	/// <summary>
	/// Ignored while busy. The long score goes through Extensions.Int32SafeValue because Steam
	/// takes a 32-bit score. The Local types are passed only to select the board. ShowCredits
	/// clears _busy again within this same call.
	/// </summary>
	public void UploadScore(long score, bool hundredPercent)
	{
		if (_busy)
			return;
		_busy = true;
		_leaderboardManager.UpdateScore (Extensions.Int32SafeValue(score), hundredPercent ? LeaderboardManager.LeaderboardType.Local100 : LeaderboardManager.LeaderboardType.LocalAny);
		ShowCredits (false);
	}

	public void LoadScores(LeaderboardManager.LeaderboardType type)
	{
		ResetLeaderboardUI ();
		_title.text = "LOADING";
		_leaderboardManager.GetLeaderBoardData (type, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 10);
	}

	public void OnScoreUploaded()
	{
		_scoreLoaded = true;
		ShowCredits (false);
	}

	public void FillLeaderboard (List<LeaderboardManager.LeaderboardData> dataList, LeaderboardManager.LeaderboardType type)
	{
		switch (type)
		{
		case LeaderboardManager.LeaderboardType.GlobalAny:
			_title.text = "< GLOBAL >";
			_type = LeaderboardState.GlobalAny;
			break;
		case LeaderboardManager.LeaderboardType.LocalAny:
			_title.text = "< LOCAL >";
			_type = LeaderboardState.LocalAny;
			break;
		case LeaderboardManager.LeaderboardType.FriendsAny:
			_title.text = "< FRIENDS >";
			_type = LeaderboardState.FriendsAny;
			break;
		case LeaderboardManager.LeaderboardType.Global100:
			_title.text = "< GLOBAL 100% >";
			_type = LeaderboardState.Global100;
			break;
		case LeaderboardManager.LeaderboardType.Local100:
			_title.text = "< LOCAL 100% >";
			_type = LeaderboardState.Local100;
			break;
		case LeaderboardManager.LeaderboardType.Friends100:
			_title.text = "< FRIENDS 100% >";
			_type = LeaderboardState.Friends100;
			break;
		}

		// Filled rows are limited to the smaller of the data count and _rankingTexts.Length; rows
		// beyond the data stay blank from the reset in LoadScores. _scoreTexts and _nameTexts must
		// be at least as long.
		for (int i = 0; i < dataList.Count && i < _rankingTexts.Length; ++i)
		{
			Text rank = _rankingTexts[i];
			LeaderboardManager.LeaderboardData data = dataList[i];
			
			// Rank 3 is shown as "3.".
			rank.text = data.rank.ToString () + ".";
			_scoreTexts[i].text = U.HumanReadableMilliseconds(dataList[i].score);
			_nameTexts[i].text = dataList[i].username;
		}
		_busy = false;
	}

	private void ResetLeaderboardUI ()
	{
		// Indexes all three arrays by the length of _rankingTexts.
		for (int i = 0; i < _rankingTexts.Length; ++i)
		{
			_rankingTexts [i].text = "";
			_scoreTexts [i].text = "";
			_nameTexts [i].text = "";
		}
	}
}
