/*
 * Tests Settings: an axis move switches the control type and its sprite suffixes, and the chosen
 * resolution is applied at once and kept across a restart.
 */
using UnityEngine;
using Xunit;

public class SettingsTests : World
{
	[Fact]
	public void AxesSwitchTheControlTypeAndTheResolutionIsAppliedAndKept()
	{
		Settings settings = Settings.instance;
		Assert.Equal((1440, 960, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
		Engine.SetAxis("Horizontal KB", 1);
		Run(.1f);
		// Keyboard input sets the axis suffix to KB, while the button suffix stays XBOX.
		Assert.Equal((ControlType.KEYBOARD, "KB", "XBOX"), (settings.CurrentControlType, settings.AxisSuffix, settings.ButtonSuffix));
		Assert.Same(settings.KeyboardConfirmUI, settings.GetConfirmSprite());
		Engine.SetAxis("Horizontal KB", 0);
		Run(.1f, "down");
		Assert.Equal((ControlType.XBOX, "XBOX"), (settings.CurrentControlType, settings.AxisSuffix));
		Assert.Same(settings.XboxConfirmUI, settings.GetConfirmSprite());

		settings.tempResX = 800;
		settings.tempResY = 600;
		settings.ApplyTempResolution();
		Assert.Equal((800, 600), (Screen.width, Screen.height));
		// The temp values are set to 1 before the restart, but 800 x 600 comes back, so the
		// applied resolution is what is kept.
		settings.tempResX = settings.tempResY = 1;
		Restart();
		Assert.Equal((800, 600, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
		Settings.instance.tempResX = Settings.instance.tempResY = 1;
		Settings.instance.ApplyTempResolution();
		// Applying a 1 x 1 resolution gives 1440 x 960 in full-screen window mode.
		Assert.Equal((1440, 960, FullScreenMode.FullScreenWindow), (Screen.width, Screen.height, Screen.fullScreenMode));
	}
}
