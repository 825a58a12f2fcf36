/*
 * Tests small parts and helpers apart from any room: the leading camera target's easing,
 * TrackPosition's per-axis follow and clamps, UI icon and sprite toggles, and the records kept by
 * EndLevel. The last test checks the text, time and number helpers against worked values. Objects
 * are built inactive where their fields must be set before they wake.
 */
using UnityEngine;
using Xunit;

public class PartsTests : World
{
	[Fact]
	public void LeadingCameraTargetEasesToItsTarget()
	{
		var container = new GameObject("Container").transform;
		var targetTarget = new GameObject("Target Target").transform;
		targetTarget.parent = container;
		targetTarget.localPosition = new Vector3(2, 0);
		var target = new GameObject("Target").transform;
		target.parent = container;
		var leading = new GameObject("Leading");
		leading.SetActive(false);
		Game.Add<LeadingCameraTarget>(leading, "m_MoveTime", 1f, "m_TargetTarget", targetTarget, "m_Target", target, "m_TargetContainer", container);
		leading.SetActive(true);
		Run(.25f);
		// With a move time of 1 s, the target is about halfway to x 2 after .25 s and exactly
		// there by .55 s.
		Assert.InRange(target.localPosition.x, .9f, 1.1f);
		Run(.3f);
		Assert.Equal(new Vector3(2, 0), target.localPosition);
		leading.GetComponent<LeadingCameraTarget>().SetNewTarget(Game.Player.transform);
		// SetNewTarget moves the container to the new target's position at once.
		Assert.Equal(Game.Player.transform.position, container.position);
	}

	[Fact]
	public void TrackPositionFollowsOnItsAxesWithinItsClamps()
	{
		var tracker = new GameObject("Tracker");
		tracker.SetActive(false);
		// Only x is tracked, at speed 6. Both axes are kept within 2 of the reference at the
		// origin.
		Game.Add<TrackPosition>(tracker, "_trackX", true, "_speedX", 6f, "_clamps", new Vector2(2, 2), "_clampReference", new GameObject("Reference").transform);
		tracker.transform.position = new Vector3(0, -5);
		tracker.SetActive(true);
		Run(.1f);
		Assert.InRange(tracker.transform.position.x, .5f, 2);
		// Starting at y -5 outside the clamp, y is pulled to -2 on the first frame even though y
		// is not tracked.
		Assert.Equal(-2, tracker.transform.position.y);
		Run(2);
		// X ends pinned at the clamp of 2 rather than reaching its target.
		Assert.Equal(new Vector3(2, -2), tracker.transform.position);
	}

	[Fact]
	public void IconsSpritesAndLevelRecords()
	{
		var icon = new GameObject("Icon").AddComponent<UIIcon>();
		var anim = icon.gameObject.AddComponent<Animator>();
		var hidden = new GameObject("Hidden").AddComponent<SpriteRenderer>();
		hidden.gameObject.AddComponent<TurnOffSprite>();
		// One frame lets Start run, which switches off the renderer that has TurnOffSprite.
		Run(1 / 60f);
		icon.SetActiveState(true);
		Assert.True(anim.GetBool("Active"));
		icon.SetActiveState(false);
		Assert.False(anim.GetBool("Active"));
		Assert.False(hidden.enabled);

		GameManager gm = GameManager.instance;
		gm.EndLevel(true, false, 12.5f, 1);
		// The gem from the first run stays collected and the best time stays 12.5 even after the
		// slower, gemless second run.
		gm.EndLevel(false, true, 20, 1);
		Assert.True(gm.GemCollected());
		Assert.Equal(12.5f, gm.BestTime());
		Assert.True(gm.FreezeEverything);
	}

	[Fact]
	public void TimeAndTextHelpers()
	{
		// 3723045 ms is 1 h 2 min 3 s 45 ms; the speedrun format drops the milliseconds.
		Assert.Equal("1:02:03", U.HumanReadableSpeedrunFormat(3723045));
		// 59999 ms shows as 59 s, so seconds are cut off, not rounded.
		Assert.Equal("0h00m59s", U.HumanReadableSeconds(59999));
		Assert.Equal("1h02m03s045", U.HumanReadableMilliseconds(3723045));
		// 125.437 s gives 2 minutes, 5 seconds and 43 hundredths.
		Assert.Equal("02:05:43", GameManager.GetFormattedTimeString(125.437f));
		Assert.Equal("100", GameManager.AddZerosToTimeString(100));
		// The position 3.9, -.5 becomes 3,0: both parts are cut toward zero.
		Assert.Equal("Door__3,0", U.CheckableID("Door_", new Vector3(3.9f, -.5f)));
		Assert.Equal(50, U.MapViaLerp(10, 20, 15, 0, 100));
		// An input of 25, past the 10 to 20 range, is held at the top of the output range, 100.
		Assert.Equal(100, U.MapViaLerp(10, 20, 25, 0, 100));
		Assert.Equal(2, 0.AddLooped(-1, 3));
		// Adding within a range of 3 wraps: 0-1 gives 2, 2+1 gives 0.
		Assert.Equal(0, 2.AddLooped(1, 3));
		// A long past int.MaxValue comes back as int.MaxValue.
		Assert.Equal(int.MaxValue, (3L << 40).Int32SafeValue());
		Assert.Equal(0, .05f.Sign(.1f));
		Assert.Equal(-1, (-.3f).SignWithDefault(5));
		// Values inside .1 of zero count as 0, and a sign with a default of 5 returns -1 for a
		// negative and 5 for a small positive.
		Assert.Equal(5, .15f.SignWithDefault(5));
	}
}
