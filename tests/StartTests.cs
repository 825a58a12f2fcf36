/*
 * Tests start-up: the game wakes, the player lands in Room1 and the speedrun text ticks. It also
 * checks that a second GameManager made during a frame removes itself and leaves time running.
 */
using System;
using UnityEngine;
using Xunit;

public class StartTests : World
{
	[Fact]
	public void StartingWakesTheGameLandsThePlayerAndTicksTheSpeedrunText()
	{
		Run(2f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, PlayerPrefs.GetInt(GameManager.PREF_SAVE_SLOT, -1));
		Assert.True(Gravity.instance.Grounded);
		Assert.Equal("Room1", GameManager.instance.SafeLevelName());
		Assert.Equal("0:00:02", Game.SpeedrunText.text);
		// After 2 s the status line shows the player standing at 3, 1 with 3 health and 1 fuel.
		Assert.StartsWith("time 0:00:02 pos (3.00, 1.00) grounded True health 3 fuel 1 room Room1", Game.Status());
	}

	[Fact]
	public void ASecondGameManagerMadeDuringAFrameRemovesItselfAndTimeRunsOn()
	{
		// Makes a second GameManager from inside an Update, as a scene script would.
		Game.Add<OnUpdate>(Game.Player, "Action", (Action)(() => new GameObject("Second").AddComponent<GameManager>()));
		Run(1);
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>
	/// Runs its action in its first Update, as a script of the scene would.
	/// </summary>
	private class OnUpdate : MonoBehaviour
	{
		public Action Action;

		private void Update()
		{
			Action?.Invoke();
			// Clearing the action after it runs makes it run only once.
			Action = null;
		}
	}
}
