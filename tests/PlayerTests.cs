/*
 * Tests player movement and damage: running, landing, platforms, jumps, fuel, hover, hazards,
 * respawn, coyote time and i-frames. Teleport releases every input before moving the player. Peak
 * then steps frame by frame until the player lands again, so jump heights can be compared. The
 * bars are read as half a unit per point, so HealthShown and FuelShown give whole points.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : World
{
	/// <summary>
	/// The one-shots on Gm's AudioSource, which Played searches by clip name and which a test may
	/// clear.
	/// </summary>
	private static List<(AudioClip clip, float volume)> Sounds => Gm.GetComponent<AudioSource>().OneShots;
	private static float HealthShown => Game.HealthBar.size.x * 2;
	private static float FuelShown => Game.FuelBar.size.x * 2;

	private static bool Played(string sound) => Sounds.Any(s => s.clip.name == sound);

	/// <summary>
	/// A box in the current room at (x, y).
	/// </summary>
	private static GameObject Place(float x, float y, float w, float h, int layer, bool trigger = false)
	{
		GameObject go = Game.Make("Piece", Gm.m_CurrentLevel.transform, x, y, layer);
		Game.Box(go, w, h, trigger);
		return go;
	}

	/// <summary>
	/// Puts the player at (x, y) with nothing held.
	/// </summary>
	private static void Teleport(float x, float y)
	{
		Game.Hold();
		Game.Player.transform.position = new Vector3(x, y);
	}

	/// <summary>
	/// Runs with nothing held until the player stands again; returns the highest point above the ground (y 1).
	/// </summary>
	private static float Peak()
	{
		Game.Hold();
		float top = PlayerPos.y;
		// The i == 0 case lets the loop start while the player is still standing on the frame of a
		// jump. The 240-frame cap stops it if the player never lands.
		for (int i = 0; i < 240 && (i == 0 || !Gravity.instance.Grounded); i++)
		{
			Engine.Step();
			top = Mathf.Max(top, PlayerPos.y);
		}
		// The ground surface puts the standing player at y 1, so the result is the height gained.
		return top - 1;
	}

	[Fact]
	public void RunningFallingAndLandingStopAtWallsDropThroughPlatformsAndBreakBrakingOnes()
	{
		Assert.True(Played("Land"));
		Run(1, "left");
		// Running left for a second stops at x .4 against the wall, and the sprite's scale turns
		// negative to face left.
		Assert.Equal(.4f, PlayerPos.x, 3);
		Assert.Equal(1f, PlayerPos.y, 3);
		Assert.True(Game.Player.transform.Find("Sprite").localScale.x < 0);

		Place(3, 4, 4, .2f, Game.PlatformLayer);
		Teleport(3, 9);
		do Engine.Step(); while (!Gravity.instance.Grounded);
		// The platform is .2 thick centred at 4, so its top is 4.1; the player stands at 4.6, half
		// a unit above it. A fall from 9 plays HardLand.
		Assert.Equal(4.6f, PlayerPos.y, 3);
		Assert.True(Played("HardLand"));
		Assert.NotEqual(7.25f, CameraFollow.instance.transform.position.x);
		Run(.5f);
		// The camera lags on landing and reaches the platform's view only after .5 s.
		Assert.Equal(new Vector3(7.25f, 4.75f), CameraFollow.instance.transform.position);
		Run(.5f, "down");
		// Holding down drops through the platform to the ground at y 1.
		Assert.Equal(1f, PlayerPos.y, 3);

		GameObject braking = Place(9, 4, 4, .2f, Game.BreakingLayer);
		var sprite = braking.AddComponent<SpriteRenderer>();
		braking.AddComponent<BrakingPlatform>();
		Teleport(9, 5);
		Run(.4f);
		Assert.Equal(4.6f, PlayerPos.y, 3);
		Run(.8f);
		// The player stands on the braking platform for .4 s, and within the next .8 s it breaks
		// and the player falls to the ground. After 1.6 s more its sprite and collider return.
		Assert.Equal(1f, PlayerPos.y, 3);
		Assert.False(sprite.enabled);
		Run(1.6f);
		Assert.True(sprite.enabled && braking.GetComponent<BoxCollider2D>().enabled);

		Teleport(3, 4);
		Place(3.7f, 4, 1, 3, Game.GroundLayer);
		Gravity.instance.PushOutOfColliders();
		// The wall spans x 3.2 to 4.2, so the player at 3 is pushed out to 2.8, .4 left of its
		// edge.
		Assert.Equal(2.8f, PlayerPos.x, 2);
	}

	[Fact]
	public void HeldJumpsGoHigherMidairJumpsSpendFuelAndCloudsBounce()
	{
		Run(1 / 60f, "jump");
		float tap = Peak();
		Run(.3f, "jump");
		float held = Peak();
		// A tap peaks 1 to 1.6 above the ground, while holding jump for .3 s reaches 3 to 4.
		Assert.InRange(tap, 1, 1.6f);
		Assert.InRange(held, 3, 4);

		Teleport(5, 6);
		Run(.2f);
		Run(1 / 60f, "jump");
		Assert.True(Played("MidAirJump"));
		// A jump in midair plays MidAirJump, spends the fuel and launches at over 8.
		Assert.Equal(0, FuelShown);
		Assert.True(Gravity.instance.Velocity > 8);
		Peak();

		GameObject cloud = Place(PlayerPos.x, 1, 1, 1, 0, true);
		var anim = cloud.AddComponent<Animator>();
		cloud.AddComponent<BounceCloud>();
		Run(1 / 60f);
		// Landing on the trigger cloud bounces the player 2.5 to 3 high and sets the cloud's
		// Bounce trigger.
		Assert.InRange(Peak(), 2.5f, 3);
		Assert.Contains("Bounce", anim.Triggers);
	}

	[Fact]
	public void HoverHangsInTheAirUntilItTimesOut()
	{
		Gm.UnlockAbility(Ability.Hover);
		Teleport(5, 6);
		Run(.8f, "hover", "right");
		Assert.True(Gravity.instance.IsHovering);
		// Plain hover ignores the held right, keeps the player at 5, 6 and uses the fuel. After
		// 1.8 s in all the hover has ended and the player is on the ground.
		Assert.Equal(5f, PlayerPos.x, 3);
		Assert.Equal(6f, PlayerPos.y, 1);
		Assert.Equal(0, FuelShown);
		Run(1, "hover");
		Assert.False(Gravity.instance.IsHovering);
		Assert.Equal(1f, PlayerPos.y, 3);
	}

	[Fact]
	public void HazardsHurtAndPutThePlayerBackAndAKillingHitRespawnsAtTheCheckpoint()
	{
		Place(7, 1, 1, 1, Game.HazardLayer);
		Run(.7f, "right");
		// Walking into the hazard at x 7 costs one of the three health points, and after .6 s the
		// player is put back at 3, 1.
		Assert.Equal(2, HealthShown);
		Assert.True(Played("TakeDamageObstacle"));
		Run(.6f);
		Assert.Equal(new Vector3(3, 1), PlayerPos);

		Gravity.instance.Health.SetHealth(1);
		// The second after the health change lets the first hit's invulnerability run out, so the
		// next touch is fatal.
		Run(1);
		Run(.7f, "right");
		Assert.True(Gm.m_Dead);
		Assert.Equal(0, HealthShown);
		// The death is recorded in slot 0's save data.
		Assert.True(Field<Dictionary<int, SaveData>>(Gm, "_saveDatas")[0].HasDied);
		Vector3 diedAt = PlayerPos;
		Run(1.5f);
		// The player stays where it died for 1.5 s, and a second later respawns at 3, 1 with full
		// health.
		Assert.Equal(diedAt, PlayerPos);
		Run(1);
		Assert.False(Gm.m_Dead);
		Assert.Equal(new Vector3(3, 1), PlayerPos);
		Assert.Equal(3, HealthShown);
	}

	[Fact]
	public void ATriggerCanPreventJumpingWhileCoyoteTimeAndBufferedPressesStillJump()
	{
		// The trigger spans x 2 to 4 around the player at 3, so jumping inside it does nothing.
		// Once the player has moved right out of it, a jump lifts the player again.
		Game.Add<PlayerTrigger>(Place(3, 1, 2, 2, 0, true), "_preventJump", true);
		Run(.2f, "jump");
		Assert.Equal(1f, PlayerPos.y, 3);
		Run(.5f, "right");
		Run(1 / 60f, "jump");
		Assert.True(Peak() > 1);

		Sounds.Clear();
		Teleport(5, 6);
		Run(2 / 60f);
		Run(1 / 60f, "jump");
		// Two frames after walking off into the air is still within coyote time, so the press
		// gives a ground Jump, not a MidAirJump, at over 11.
		Assert.True(Played("Jump") && !Played("MidAirJump"));
		Assert.True(Gravity.instance.Velocity > 11);

		Game.Hold();
		while (PlayerPos.y > 2.5f) Engine.Step();
		Run(1 / 60f, "jump");
		Run(.3f);
		Assert.True(PlayerPos.y > 2);
	}

	[Fact]
	public void DirectionalHoverKeepsHorizontalControlAndReleasingEndsTheHover()
	{
		Gm.UnlockAbility(Ability.Hover);
		Gm.UnlockAbility(Ability.DirectionalHover);
		Teleport(5, 6);
		Run(.5f, "hover", "right");
		Assert.True(Gravity.instance.IsHovering);
		// With DirectionalHover, holding right moves the player past 7 while the height stays at
		// 6.
		Assert.True(PlayerPos.x > 7);
		Assert.Equal(6f, PlayerPos.y, 1);
		Run(.2f, "right");
		// Letting go of hover ends it at once and the player starts to fall.
		Assert.False(Gravity.instance.IsHovering);
		Assert.True(PlayerPos.y < 5.8f);
	}

	[Fact]
	public void IFramesBlockASecondHitButTheHazardStillPutsThePlayerBack()
	{
		// A thin hazard at 4.3 between the checkpoint and the player's path.
		Place(4.3f, 1, .4f, 1, Game.HazardLayer);
		Run(.3f, "right");
		Run(.6f);
		Assert.Equal(new Vector3(3, 1), PlayerPos);
		Run(.3f, "right");
		Run(.6f);
		Assert.Equal(new Vector3(3, 1), PlayerPos);
		// The second touch comes inside the invulnerability, so it still puts the player back but
		// costs no health and plays no second damage sound.
		Assert.Equal(2, HealthShown);
		Assert.Single(Sounds, s => s.clip.name == "TakeDamageObstacle");
		Run(.5f);
		Run(.3f, "right");
		// After .5 s more, the invulnerability is over and the third touch costs a point.
		Assert.Equal(1, HealthShown);
	}
}
