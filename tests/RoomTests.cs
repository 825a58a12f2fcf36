/*
 * Tests moving between rooms and what each room keeps: the level change with its load screen, zone
 * entry, the map, trinkets, locked doors, camera bounds and scene spawns. GoToRoom2 holds right
 * until a transition starts, then waits a second for it to finish. PlaceTrinket and PlaceDoor
 * rebuild the same object at the same spot, so after a Restart the saved record is what decides
 * what happens to it. Animator triggers are read back as lists to check what each object played.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RoomTests : World
{
	private static Transform Room => Gm.m_CurrentLevel.transform;
	private static Vector3 Camera => CameraFollow.instance.transform.position;

	/// <summary>
	/// Runs right into Room1's exit, then lets go and waits for the player to land in Room2.
	/// </summary>
	private static void GoToRoom2()
	{
		Game.Hold("right");
		// Steps frame by frame until the transition begins, giving up after 300 frames; the
		// following second lets the new room load and the player land.
		for (int i = 0; i < 300 && !Gm.LevelTransitioning; i++) Engine.Step();
		Run(1);
	}

	private static Trinket PlaceTrinket()
	{
		GameObject go = Game.Make("Trinket", Room, 8, 1);
		Game.Box(go, 1, 1, true);
		go.AddComponent<Animator>();
		// The id and the two upgrades make a collected trinket detectable after a restart, both by
		// the ability and by the health bar.
		return Game.Add<Trinket>(go, "_id", "Trinket_8,1", "_abilityToGrant", new[] { Ability.Hover }, "_increaseHealth", true, "_gravity", Gravity.instance);
	}

	private static LockedDoor PlaceDoor(float x, bool eventBased = false)
	{
		GameObject go = Game.Make("Door", Room, x, 1.5f);
		Game.Make("Bars", go.transform);
		go.AddComponent<Animator>();
		// The bars are removed when the door unlocks. The lever is removed when the door is found
		// already unlocked on load.
		return Game.Add<LockedDoor>(go, "_toDeleteWhenUnlocked", new[] { go.transform.Find("Bars").gameObject },
			"_toDeleteIfUnlocked", new[] { Game.Make("Lever", go.transform) }, "_eventBasedDoor", eventBased);
	}

	private static string[] Triggers(Component c) => c.GetComponent<Animator>().Triggers.ToArray();

	[Fact]
	public void ALevelChangeTriggerTakesThePlayerToTheNextRoomThroughTheLoadScreen()
	{
		GameObject room1 = Gm.m_CurrentLevel;
		Game.LoadScreen.Triggers.Clear();
		GoToRoom2();
		// The transition fades the load screen in and out once. Room1 is destroyed, the material's
		// first colour turns red and the player lands at 17, 1.
		Assert.Equal(new[] { "FadeIn", "FadeOut" }, Game.LoadScreen.Triggers);
		Assert.False(Gm.LevelTransitioning);
		Assert.Equal("Room2", Gm.SafeLevelName());
		Assert.True(room1 == null);
		Assert.Equal(new Color(1, 0, 0), Game.Material.GetColor("_color_1"));
		Assert.Equal(new Vector3(17, 1), PlayerPos);
	}

	[Fact]
	public void EnteringAZoneRecordsItChangesTheMusicMovesTheCameraAndMarksTheMap()
	{
		GoToRoom2();
		Assert.True(Gm.VisitedZones.HasElement("Mechanical"));
		Assert.True(Achieved("Engineering"));
		AudioSource music = Gm.GetComponent<AudioSource>();
		Assert.Equal("Mechanical music", music.clip.name);
		Assert.True(music.isPlaying);
		// Entering Mechanical records the zone, unlocks Engineering and starts its music. It also
		// moves the camera to Room2's view and shows the map cell "1 0".
		Assert.Equal(new Vector3(21.75f, 4.75f), Camera);
		Assert.True(Game.Map.transform.Find("1 0").gameObject.activeSelf);
		Assert.Equal(new Vector3(-2, 0), Game.Map.transform.localPosition);
	}

	[Fact]
	public void HoldingMapShowsTheMapWithTheVisitedRoomsAndTheMarker()
	{
		Run(.2f, "map");
		Assert.True(Game.Map.activeSelf && Game.MapMarker.activeSelf);
		Assert.True(Game.Map.transform.Find("0 0").gameObject.activeSelf);
		// Only the starting room's cell is shown, and the map hides once the button is released.
		Assert.False(Game.Map.transform.Find("1 0").gameObject.activeSelf);
		Run(.1f);
		Assert.False(Game.Map.activeSelf || Game.MapMarker.activeSelf);
	}

	[Fact]
	public void ACollectedTrinketGrantsIsSavedAndOnTheNextStartReappliesSilentlyAndIsGone()
	{
		Trinket trinket = PlaceTrinket();
		Run(1.2f, "right");
		Assert.True(U.Can(Ability.Hover));
		// The bar width of 2 means 4 health points after the pickup; walking back over the spot
		// adds nothing more.
		Assert.Equal(2, Game.HealthBar.size.x);
		Assert.True(Achieved("Upgrade"));
		Assert.Contains("Triggered", Triggers(trinket));
		Assert.Contains(Gm.GetComponent<AudioSource>().OneShots, s => s.clip.name == "TrinketCollect");
		Run(.8f, "left");
		Run(.4f, "right");
		Assert.Equal(2, Game.HealthBar.size.x);

		Restart();
		// A restart drops the ability until the trinket is placed again. Then it removes itself,
		// grants its upgrades again and plays no collect sound.
		Assert.False(U.Can(Ability.Hover));
		trinket = PlaceTrinket();
		Run(.1f);
		Assert.True(trinket == null);
		Assert.True(U.Can(Ability.Hover));
		Assert.Equal(2, Game.HealthBar.size.x);
		Assert.DoesNotContain(Gm.GetComponent<AudioSource>().OneShots, s => s.clip.name == "TrinketCollect");
	}

	[Fact]
	public void AnUnlockedDoorDeletesItsObjectsAndStaysOpenOnTheNextStart()
	{
		LockedDoor door = PlaceDoor(10);
		Run(.1f);
		door.BeginDoorUnlock();
		Run(.1f);
		Assert.Equal(new[] { "Unlock" }, Triggers(door));
		// Unlocking plays Unlock and deletes the bars; after a restart the door plays Open and
		// both bars and lever are gone.
		Assert.True(door.transform.Find("Bars") == null);

		Restart();
		door = PlaceDoor(10);
		Run(.1f);
		Assert.Equal(new[] { "Open" }, Triggers(door));
		Assert.True(door.transform.Find("Bars") == null && door.transform.Find("Lever") == null);
	}

	[Fact]
	public void TheCameraFollowsThePlayerWithinTheScenesBoundsPlusItsOffset()
	{
		Assert.Equal(new Vector3(7.25f, 4.75f), Camera);
		Run(.5f, "right");
		// With a single-screen scene the camera stays at 7.25, 4.75 while the player runs.
		Assert.Equal(new Vector3(7.25f, 4.75f), Camera);

		GameObject wide = Game.Make("Wide Scene", Room, 14.5f, 4.75f);
		Game.Box(wide, 29, 9.5f, true);
		Game.Add<SceneTrigger>(wide, "_mins", new Vector2Int(0, 0), "_maxs", new Vector2Int(1, 0), "_cameraOffset", new Vector3(0, 1));
		Run(.5f, "right");
		// The wide scene spans two screens, so the camera follows the player's x, and its y is
		// 4.75 plus the 1 offset, 5.75.
		Assert.Equal(PlayerPos.x, Camera.x, 3);
		Assert.Equal(5.75f, Camera.y, 3);
		Game.Player.transform.position = new Vector3(28, 5);
		Engine.Step();
		// At x 28 the camera stops at the right bound, 7.25 + 14.5 = 21.75.
		Assert.Equal(21.75f, Camera.x, 3);
	}

	[Fact]
	public void ReenteringTheCurrentSceneKeepsItsContentAndResetToCheckpointReturnsToTheCheckpointRoom()
	{
		Transform scene = Game.Room2.transform.Find("Scene");
		Engine.Set(scene.GetComponent<SceneTrigger>(), "_toSpawnOnTrigger", Game.Make("Crate", scene, 3, -3.75f));
		GoToRoom2();
		GameObject crate = Room.Find("Scene/Crate(Clone)")?.gameObject;
		Assert.True(crate && crate.activeSelf);
		Game.Player.transform.position = new Vector3(20, 12);
		Run(.1f);
		// Leaves the scene upward and comes back; the crate must survive, and there must still be
		// only one.
		Game.Player.transform.position = new Vector3(20, 1);
		Run(.1f);
		Assert.True(crate != null);
		Assert.Single(Room.Find("Scene").Cast<Transform>(), t => t.name == "Crate(Clone)");

		Gm.ResetToCheckpoint();
		// Resetting to the checkpoint and loading takes the player back to Room1 at 3, 1.
		Gm.LoadNewRoom();
		Run(1);
		Assert.Equal("Room1", Gm.SafeLevelName());
		Assert.Equal(new Vector3(3, 1), PlayerPos);
	}

	[Fact]
	public void EventDoorsStartOpenAndAreNotSavedWhileLockAllAndUnlockAllSwitchEveryDoorOnce()
	{
		LockedDoor[] doors = { PlaceDoor(10), PlaceDoor(12, true) };
		Run(.1f);
		doors.LockAll();
		doors.UnlockAll();
		doors.UnlockAll();
		Assert.Equal(new[] { "Unlock" }, Triggers(doors[0]));
		// The event door starts open. LockAll and the two UnlockAll calls give the normal door a
		// single Unlock and the event door Lock then Unlock. Only the normal door is saved.
		Assert.Equal(new[] { "Open", "Lock", "Unlock" }, Triggers(doors[1]));
		Assert.Equal(new[] { "Door__10,1" }, Gm.UnlockedDoors.data);
	}
}
