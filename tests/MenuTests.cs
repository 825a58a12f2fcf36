/*
 * Tests the pause menu and the Steam achievements. The menu is reached through fields on the
 * player's IntervalFire and driven only by pushed inputs. The selected item is shown white and the
 * others black. Entering Load Save swaps the root items for the Slot item, and confirming loads
 * the slot in Settings.instance.tempSaveSlot. The achievement tests add records one at a time and
 * check that each achievement unlocks only on its final count.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : World
{
	[Fact]
	public void TheMenuOpensMovesIntoLoadSaveAndBackReloadsTheChosenSlotAndExitQuits()
	{
		Gm.UnlockedDoors.AddElementWithCheck("Door__5,1");
		var menu = Field<MenuManager>(Gm.PlayerIntervalFire, "_menuManager");
		var panel = Field<GameObject>(menu, "_menu").transform;
		var title = Field<Text>(menu, "_title");
		// Reads an item's text colour: white marks the selected item, black the others.
		Color Colour(string item) => panel.Find(item).GetComponent<Text>().color;

		Push("menu");
		Assert.True(menu.Active && panel.gameObject.activeSelf);
		Assert.Equal("MENU", title.text);
		Assert.Equal(Color.white, Colour("Resume"));
		Push("down");
		Assert.Equal(Color.black, Colour("Resume"));
		Assert.Equal(Color.white, Colour("Load Save"));
		Push("enter");
		Assert.Equal("LOAD SAVE", title.text);
		Assert.True(panel.Find("Slot").gameObject.activeSelf && !panel.Find("Resume").gameObject.activeSelf);
		Push("down");
		Push("jump");
		// Jump leaves the submenu, and the root comes back with Load Save still selected; back
		// does the same.
		Assert.Equal("MENU", title.text);
		Assert.Equal(Color.white, Colour("Load Save"));
		Push("enter");
		Push("back");
		Assert.Equal("MENU", title.text);
		Assert.Equal(Color.white, Colour("Load Save"));
		Push("back");
		// Back at the root closes the menu.
		Assert.False(menu.Active || panel.gameObject.activeSelf);
		Push("menu");
		Push("down");

		// Chooses slot 1 before confirming. The door was unlocked only in this session's slot 0,
		// so after loading slot 1 it is gone. Slot 0 has been written with a time above 0, and the
		// saved slot preference is 1.
		Settings.instance.tempSaveSlot = 1;
		Push("enter");
		Push("enter");
		Assert.Equal(1, PlayerPrefs.GetInt(GameManager.PREF_SAVE_SLOT));
		Assert.False(Gm.UnlockedDoors.HasElement("Door__5,1"));
		Assert.True(Gm.GetSaveFileTime(0) > 0);

		Push("menu");
		Push("up");
		Assert.False(Engine.QuitRequested);
		Push("enter");
		// Up from where the reopened menu starts reaches Exit, and confirming it is the only thing
		// that sets QuitRequested.
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ClosingFromASubmenuReopensAtTheRootWhereResumeCloses()
	{
		var menu = Field<MenuManager>(Gm.PlayerIntervalFire, "_menuManager");
		var panel = Field<GameObject>(menu, "_menu").transform;
		Push("menu");
		Push("down");
		Push("enter");
		Push("menu");
		// The menu button closes everything, the Load Save slot included.
		Assert.False(menu.Active || panel.gameObject.activeSelf || panel.Find("Slot").gameObject.activeSelf);
		Push("menu");
		Assert.Equal("MENU", Field<Text>(menu, "_title").text);
		// Reopening starts at the root with Load Save black, so Resume is selected and enter
		// closes the menu.
		Assert.Equal(Color.black, panel.Find("Load Save").GetComponent<Text>().color);
		Push("enter");
		Assert.False(menu.Active || panel.gameObject.activeSelf);
	}

	[Fact]
	public void EndGameAndAnUpgradeTrinketUnlockTheirAchievementsOnSteam()
	{
		GameObject trinket = Game.Make("Trinket", Gm.m_CurrentLevel.transform, 3, 1);
		trinket.SetActive(false);
		// The trinket stays inactive until its fields are set; it is collected only once it is
		// activated under the player's path.
		Game.Box(trinket, 1, 1, true);
		Game.Add<Animator>(trinket);
		Game.Add<Trinket>(trinket, "_id", "Fire Rate 1", "_increaseFireRate", true, "_gravity", Gravity.instance);
		string[] endGame = { "Pacifist", "NoDeaths", "NoDamage", "Speedrun" };
		Assert.False(Achieved("Upgrade"));
		trinket.SetActive(true);
		Run(.1f);
		Assert.True(Achieved("Upgrade"));
		// Collecting the trinket grants only Upgrade; the four end-of-game achievements wait for
		// EndGame.
		Assert.DoesNotContain(endGame, Achieved);
		Gm.EndGame();
		Assert.True(endGame.All(Achieved));
	}

	[Fact]
	public void StatZoneAndCompletionAchievementsWaitForTheirCounts()
	{
		// HundredPercent is checked before each of the four boss kills and must unlock only after
		// the fourth.
		for (int i = 1; i <= 4; i++)
		{
			Assert.False(Achieved("HundredPercent"));
			Gm.KilledEnemies.AddElementWithCheck("Boss " + i);
		}
		Assert.True(Achieved("HundredPercent"));

		for (int i = 1; i <= 3; i++)
		{
			Assert.False(Achieved("MaxHealth"));
			Gm.CollectedTrinkets.AddElementWithCheck("Health " + i, true);
		}
		Assert.True(Achieved("MaxHealth"));
		// Three health trinkets unlock MaxHealth only; MaxDamage and MaxSpeed stay locked.
		Assert.False(Achieved("MaxDamage") || Achieved("MaxSpeed"));

		foreach (string zone in new[] { "Mechanical", "Bridge", "Storage", "Waste" })
		{
			Assert.False(Achieved("Explorer"));
			Gm.VisitedZones.AddElementWithCheck(zone, false, true);
		}
		// Each of the four zones grants its own zone achievement, and Explorer unlocks only after
		// the fourth.
		Assert.True(new[] { "Engineering", "Navigation", "Crew", "Waste", "Explorer" }.All(Achieved));
	}
}
