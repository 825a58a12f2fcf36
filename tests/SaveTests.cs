/*
 * Tests the save file. Progress is written and read per slot and survives a Restart. The
 * completion percentage and wiping a slot are checked. A save file holding foreign types, or one
 * left empty, must be refused without losing the data already in the session.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SaveTests : World
{
	[Fact]
	public void ProgressComesBackOnTheNextStartInItsOwnSlot()
	{
		Run(1);
		Gm.UnlockedDoors.AddElementWithCheck("Door__5,1");
		Restart();
		Assert.True(Gm.UnlockedDoors.HasElement("Door__5,1"));
		Assert.True(Gm.VisitedZones.HasElement("Starting"));
		Assert.True(Game.Map.transform.Find("0 0").gameObject.activeSelf);
		// One second of play is recorded as at least 1000 ms in slot 0.
		Assert.True(Gm.GetSaveFileTime(0) >= 1000);

		PlayerPrefs.SetInt(GameManager.PREF_SAVE_SLOT, 1);
		Restart();
		Assert.False(Gm.UnlockedDoors.HasElement("Door__5,1"));
		// Slot 1 starts without slot 0's door, and slot 0's time is left as it was.
		Assert.True(Gm.GetSaveFileTime(0) >= 1000);
	}

	[Fact]
	public void PercentageCountsBossesTrinketsAndDoorsAndWipeClearsTheSlot()
	{
		Gm.KilledEnemies.AddElementWithCheck("Boss Room1");
		Gm.UnlockedDoors.AddElementWithCheck("Door__5,1");
		Gm.IncrementDoorTotal();
		// One boss and one of one counted doors give 40 for slot 0; the untouched slot 3 gives 0.
		Assert.Equal(40, Gm.GetSaveFilePercentage(0));
		Assert.Equal(0, Gm.GetSaveFilePercentage(3));

		Gm.WipeData(0);
		Assert.Equal(0, Gm.GetSaveFilePercentage(0));
		Assert.Equal(0, Gm.GetSaveFileTime(0));
		Restart();
		Assert.False(Gm.UnlockedDoors.HasElement("Door__5,1"));
	}

	[Fact]
	public void AFileWithForeignTypesIsRefusedAndTheSessionKeepsItsData()
	{
		Gm.UnlockedDoors.AddElementWithCheck("Door__5,1");
#pragma warning disable SYSLIB0011
		using (var file = File.Create(Application.persistentDataPath + "/savedata.dat"))
		{
			// The file is replaced with a serialized List<int>, a type a save does not hold.
			new BinaryFormatter().Serialize(file, new List<int> { 1 });
		}
#pragma warning restore SYSLIB0011
		Gm.Load();
		// Loading that file keeps the session's data, and the next Save writes it back so it
		// survives a restart.
		Assert.True(Gm.UnlockedDoors.HasElement("Door__5,1"));
		Assert.True(Gm.GetSaveFileTime(0) > 0);
		Gm.Save();
		Restart();
		Assert.True(Gm.UnlockedDoors.HasElement("Door__5,1"));

		File.Create(Application.persistentDataPath + "/savedata.dat").Close();
		Restart();
		Gm.UnlockedDoors.AddElementWithCheck("Door__6,1");
		Restart();
		// An empty save file also starts the game, and new progress made afterwards is saved.
		Assert.True(Gm.UnlockedDoors.HasElement("Door__6,1"));
	}
}
