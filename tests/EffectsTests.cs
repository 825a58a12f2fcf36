/*
 * Exercises the sound, hitstop and shader managers on the running game through World: each test
 * drives frames with Run and then checks only what the recording stubs hold, such as one-shots on
 * the AudioSource, Time.timeScale and the values set on the shared material.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsTests : World
{
	private static AudioSource Audio => GameManager.instance.GetComponent<AudioSource>();

	[Fact]
	public void EffectsPlayOncePerFrameAtTheirVolumeAndScenesSetTheMusic()
	{
		Assert.Equal("Starting music", Audio.clip.name);
		Assert.True(Audio.isPlaying);
		// Clears the one-shots so that only this test's effects are counted.
		Audio.OneShots.Clear();
		SFXManager sfx = GameManager.instance.SFXManager;
		sfx.PlayEffect(SFXType.Jump);
		sfx.PlayEffect(SFXType.Jump, .9f);
		sfx.PlayEffect(SFXType.Land, .8f, true);
		sfx.PlayEffect(SFXType.None);
		// The second Jump in the same frame is dropped, and None adds nothing. The first Jump
		// plays at 0.5 even though no volume was passed.
		Assert.Equal(new[] { ("Jump", .5f), ("Land", .8f) }, Audio.OneShots.Select(s => (s.clip.name, s.volume)));
		Assert.InRange(Audio.pitch, .9f, 1.1f);
		Run(1 / 60f);
		sfx.PlayEffect(SFXType.Jump);
		// After one frame a Jump plays again, giving three one-shots, and its pitch is back to
		// exactly 1.
		Assert.Equal(3, Audio.OneShots.Count);
		Assert.Equal(1, Audio.pitch);
	}

	[Fact]
	public void HitstopSlowsTimeAndThePlayersTakesPrecedence()
	{
		HitstopManager hitstop = GameManager.instance.HitstopManager;
		hitstop.PlayerHitstop();
		Assert.Equal(.1f, Time.timeScale);
		Run(1 / 60f);
		// An enemy hitstop during the player's leaves the scale at 0.1.
		hitstop.EnemyHitstop();
		Assert.Equal(.1f, Time.timeScale);
		Run(4 / 60f);
		Assert.Equal(.1f, Time.timeScale);
		Run(.1f);
		Assert.Equal(1, Time.timeScale);
		hitstop.EnemyHitstop();
		// An enemy hitstop on its own is expected to have ended within 0.1 s.
		Run(.1f);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void TheNearestLightsPlayerPositionPaletteAndThresholdsReachTheMaterials()
	{
		ShaderManager shader = GameManager.instance.ShaderManager;
		// Six lights sit at x = 4 to 9, y = 1. They are registered in reverse order, and the first
		// is registered twice.
		var lights = Enumerable.Range(1, 6).Select(i => new GameObject("Light") { transform = { position = new Vector3(3 + i, 1) } }.transform).ToArray();
		foreach (var light in lights.Reverse()) shader.RegisterLight(light);
		shader.RegisterLight(lights[0]);
		Run(.1f);
		Material m = Game.Material;
		Assert.Equal(new Vector3(3, 1, -19), (Vector3)m.GetVector("_playerPosition"));
		// The slots hold the nearest lights to the player at x = 3 in order of distance, so the
		// one at x = 9 is left out.
		Assert.Equal(new Vector3(4, 1, -100), (Vector3)m.GetVector("_light_1"));
		Assert.Equal(new Vector3(8, 1, -100), (Vector3)m.GetVector("_light_5"));
		Assert.InRange(m.GetFloat("_scale_1"), 2.7f, 2.95f);

		shader.DeregisterLight(lights[0]);
		shader.DeregisterLight(lights[0]);
		Run(1 / 60f);
		// Removing the nearest light twice shifts every slot up by one light, bringing x = 9 into
		// the last slot.
		Assert.Equal(new Vector3(5, 1, -100), (Vector3)m.GetVector("_light_1"));
		Assert.Equal(new Vector3(9, 1, -100), (Vector3)m.GetVector("_light_5"));

		shader.UpdateThresholds(.5f);
		// The thresholds are 1, 2 and 3 times the value given.
		Assert.Equal((.5f, 1f, 1.5f), (m.GetFloat("_threshold_1"), m.GetFloat("_threshold_2"), m.GetFloat("_threshold_3")));
		Assert.Equal(new Color(0, 0, 0), m.GetColor("_color_1"));
	}
}
