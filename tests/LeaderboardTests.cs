/*
 * Tests the leaderboard: what EndGame uploads and how the board view changes. Each EndGame is
 * followed by a short Run so the board can update before titles, ranks, names and scores are read.
 * Pushing right or left on the axis steps through the Credits, Global, Local and Friends views in
 * a loop. Signing in as several Steam users and making friends checks ranking and the friends
 * filter.
 */
using System;
using Steamworks;
using UnityEngine;
using Xunit;

public class LeaderboardTests : World
{
	[Fact]
	public void EndGameUploadsTheBestTimeAndTheAxisCyclesTheViews()
	{
		Run(1);
		GameManager.instance.EndGame();
		Run(.1f);
		// The board opens on the credits view.
		Assert.Equal("< CREDITS >", Game.LeaderboardTitle.text);
		Run(2);
		GameManager.instance.EndGame();
		Run(.1f);

		Push("right");
		Assert.Equal("< GLOBAL >", Game.LeaderboardTitle.text);
		Assert.Equal("1.", Game.Ranks[0].text);
		Assert.Equal(Environment.UserName, Game.Names[0].text);
		// The first run ended after 1 s and the second after 3 s, yet the one global row shows
		// 0h00m01s and rank 2 is empty, so only the user's best time is kept.
		Assert.StartsWith("0h00m01s", Game.Scores[0].text);
		Assert.Equal("", Game.Ranks[1].text);
		Push("right");
		Assert.Equal("< LOCAL >", Game.LeaderboardTitle.text);
		Push("right");
		Assert.Equal("< FRIENDS >", Game.LeaderboardTitle.text);
		Push("right");
		Assert.Equal("< CREDITS >", Game.LeaderboardTitle.text);
		// Left from Credits wraps back to Friends.
		Push("left");
		Assert.Equal("< FRIENDS >", Game.LeaderboardTitle.text);
	}

	[Fact]
	public void BoardsRankSeveralUsersAndFriendsShowOnlyFriends()
	{
		SteamAPI.SignIn("Ann");
		GameManager.instance.EndGame();
		Run(.1f);
		SteamAPI.SignIn("Bob");
		Run(1);
		GameManager.instance.EndGame();
		Run(.1f);
		SteamAPI.SignIn("Cid");
		SteamAPI.MakeFriends("Cid", "Bob");
		Run(1);
		GameManager.instance.EndGame();
		Run(.1f);

		Push("right");
		// Ann ends at once, while Bob and Cid each play 1 s more than the user before them, so the
		// global order is Ann, Bob, Cid.
		Assert.Equal(new[] { "Ann", "Bob", "Cid" }, Array.ConvertAll(Game.Names, n => n.text));
		Assert.Equal(new[] { "1.", "2.", "3." }, Array.ConvertAll(Game.Ranks, n => n.text));
		Push("left");
		// Two lefts from Global pass Credits and land on Friends.
		Push("left");
		Assert.Equal("< FRIENDS >", Game.LeaderboardTitle.text);
		// Cid and Bob are friends, so only they show and the third row is blank.
		Assert.Equal(new[] { "Bob", "Cid", "" }, Array.ConvertAll(Game.Names, n => n.text));
	}

	[Fact]
	public void ACompleteSaveUploadsToTheHundredPercentBoard()
	{
		// Killing all four bosses makes the save complete, so the run is expected on the Global
		// 100% board and absent from GlobalAny.
		foreach (string boss in new[] { "Boss 1", "Boss 2", "Boss 3", "Boss 4" }) GameManager.instance.KilledEnemies.AddElementWithCheck(boss);
		GameManager.instance.EndGame();
		Run(.1f);
		GameManager.instance.LeaderboardUi.LoadScores(LeaderboardManager.LeaderboardType.Global100);
		Run(.1f);
		Assert.Equal("< GLOBAL 100% >", Game.LeaderboardTitle.text);
		Assert.Equal("1.", Game.Ranks[0].text);
		GameManager.instance.LeaderboardUi.LoadScores(LeaderboardManager.LeaderboardType.GlobalAny);
		Run(.1f);
		Assert.Equal("", Game.Ranks[0].text);
	}
}
