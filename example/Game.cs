// The start's scene: builds the game's objects with the game's own classes, as the engine would load the scene.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene: managers, settings, Steam, the player, the camera, the menu, the load screen,
/// the map, the texts and the starting room, then wakes them in that order.
/// </summary>
public static class Game
{
	/// <summary>
	/// Each constant is a layer index, used as a bit position when the masks below are built; for
	/// example, Gravity's ground mask (1 &lt;&lt; 8) | (1 &lt;&lt; 9) | (1 &lt;&lt; 11) comes to
	/// 256 + 512 + 2048 = 2816.
	/// </summary>
	public const int GroundLayer = 8, PlatformLayer = 9, HazardLayer = 10, BreakingLayer = 11, EnemyLayer = 12, PlayerLayer = 13;

	public static GameObject Player, Room1, Room2, Projectile, Map, MapMarker;
	public static Animator LoadScreen;
	public static Text SpeedrunText, LeaderboardTitle, MenuTitle;
	public static MenuManager Menu;
	public static Text[] Ranks, Scores, Names;
	public static SpriteRenderer HealthBar, FuelBar;
	public static Material Material;

	/// <summary>
	/// Holds the parentless objects Make creates, so that Build can activate them all at once after
	/// every component's fields are set.
	/// </summary>
	private static readonly List<GameObject> _roots = new List<GameObject>();

	/// <summary>
	/// A new object, under a parent or as an inactive root that Build wakes later.
	/// </summary>
	public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, int layer = 0)
	{
		// The layer is set here because children take the layer given to them, not their parent's,
		// and Gravity, DeathCheck and Projectile query by layer.
		var go = new GameObject(name) { layer = layer };
		if (parent == null)
		{
			// Root objects start inactive, so their components do not wake before Build has filled
			// their fields.
			go.SetActive(false);
			_roots.Add(go);
		}
		else go.transform.SetParent(parent, false);
		// Children keep their local values through SetParent(parent, false), so x and y are always
		// relative to the parent; for a root they are world coordinates.
		go.transform.localPosition = new Vector3(x, y);
		return go;
	}

	public static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		T component = go.AddComponent<T>();
		// The arguments after the object must alternate between a field name string and its value;
		// an odd count would read past the end of the array.
		for (int i = 0; i < fields.Length; i += 2) Engine.Set(component, (string)fields[i], fields[i + 1]);
		return component;
	}

	public static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false)
	{
		return Add<BoxCollider2D>(go, "m_Size", new Vector2(width, height), "m_IsTrigger", trigger);
	}

	private static Text Label(string name, Transform parent, string text = "")
	{
		return Add<Text>(Make(name, parent), "m_Text", text);
	}

	public static void Build()
	{
		// Build runs again when scene 0 is reloaded, so roots from an earlier build must not be
		// activated a second time.
		_roots.Clear();
		var settings = Add<Settings>(Make("Settings"), "BrakingPlatformDelay", .5f, "BrakingPlatformRespawnDelay", 2f,
			"XboxConfirmUI", new Sprite { name = "Xbox confirm" }, "KeyboardConfirmUI", new Sprite { name = "Keyboard confirm" });
		Add<SteamManager>(Make("SteamManager"));

		GameObject managers = Make("GameManager");
		var music = Add<AudioSource>(managers);
		var sfxDatas = new List<SFXData>();
		// Each SFXType value gets one entry, with a single clip named after it.
		foreach (SFXType type in Enum.GetValues(typeof(SFXType)))
		{
			sfxDatas.Add(new SFXData { Type = type, DefaultVolume = .5f, Clips = new[] { new AudioClip { name = type.ToString() } } });
		}
		var sfx = Add<SFXManager>(managers, "_sfxDatas", sfxDatas.ToArray());
		var hitstop = Add<HitstopManager>(managers, "_playerHitstopScale", .1f, "_playerHitstopDuration", .1f,
			"_enemyHitstopScale", .2f, "_enemyHitstopDuration", .05f);
		var zoneDatas = new List<ZoneData>();
		foreach (Zone zone in Enum.GetValues(typeof(Zone))) zoneDatas.Add(new ZoneData { Zone = zone, Music = new AudioClip { name = zone + " music" } });
		var zones = Add<ZoneDataManager>(managers, "_zoneDatas", zoneDatas.ToArray());
		// Three leaderboard rows, each a rank, score and name label; LeaderboardUI gets these same
		// arrays.
		Ranks = new Text[3];
		Scores = new Text[3];
		Names = new Text[3];
		for (int i = 0; i < 3; i++)
		{
			Ranks[i] = Label("Rank", managers.transform);
			Scores[i] = Label("Score", managers.transform);
			Names[i] = Label("Name", managers.transform);
		}
		LeaderboardTitle = Label("Leaderboard Title", managers.transform);
		var leaderboardUi = Add<LeaderboardUI>(managers, "_rankingTexts", Ranks, "_scoreTexts", Scores, "_nameTexts", Names,
			"_title", LeaderboardTitle, "_creditsObject", Make("Credits", managers.transform));
		Add<LeaderboardManager>(managers);
		var achievements = Add<AchievementManager>(managers);

		// The spawn (3, 2) is the same point as the starting and checkpoint positions given to
		// GameManager.
		Player = Make("Player", null, 3, 2, PlayerLayer);
		Box(Player, .8f, 1);
		GameObject sprite = Make("Sprite", Player.transform);
		Add<SpriteRenderer>(sprite);
		Add<Animator>(sprite);
		var ceiling = Make("Ceiling Check", Player.transform, 0, .55f);
		var origin = Make("Origin", Player.transform, .5f, 0);
		// The fire origin sits half a unit to the player's right and is turned -90 degrees about
		// z.
		origin.transform.rotation = Quaternion.Euler(0, 0, -90);
		HealthBar = Add<SpriteRenderer>(Make("Health Bar", Player.transform));
		FuelBar = Add<SpriteRenderer>(Make("Fuel Bar", Player.transform));
		Material = new Material { name = "Palette" };
		var shader = Add<ShaderManager>(Make("Shader", Player.transform), "_materials", new[] { Material }, "_scaleMin", 1f, "_scaleMax", 3f, "_scaleTime", 1f,
			"_t1max", 1f, "_t2max", 2f, "_t3max", 3f);
		// The half bounds (.4, .5) match the .8 by 1 box above, and DeathCheck sweeps twice these
		// half bounds. The platform layer is in the ground mask only, not in the fall-through,
		// wall, ceiling or solid masks. The breaking layer is also the temporary ground layer.
		Add<Gravity>(Player, "m_Gravity", 60f, "m_GravityScale", 1f, "m_TerminalVelocity", -20f, "m_HalfBounds", new Vector2(.4f, .5f), "m_Inset", .05f,
			"m_GroundLayers", (LayerMask)((1 << GroundLayer) | (1 << PlatformLayer) | (1 << BreakingLayer)),
			"m_FallThroughLayers", (LayerMask)((1 << GroundLayer) | (1 << BreakingLayer)),
			"m_WallLayers", (LayerMask)(1 << GroundLayer), "m_CeilingLayers", (LayerMask)(1 << GroundLayer), "m_SolidLayers", (LayerMask)(1 << GroundLayer),
			"_tempGroundedLayers", (LayerMask)(1 << BreakingLayer), "_softLandThreshold", 15f, "_landShakeDurationMin", .05f, "_landShakeDurationMax", .2f,
			"_landShakeIntensity", .2f, "_hitstunTime", .3f, "_hitstunKnockBack", 8f, "_hoverDuration", 1f);
		Add<Movement>(Player, "_spriteTransform", sprite.transform, "_maxSpeed", 6f);
		var health = Add<Health>(Player, "_baseHealth", 3, "_iFrameTime", 1f, "_maxFuel", 1, "_healthBar", HealthBar, "_fuelBar", FuelBar,
			"_healthBG", Add<SpriteRenderer>(Make("Health BG", Player.transform)), "_fuelBG", Add<SpriteRenderer>(Make("Fuel BG", Player.transform)));
		var deathCheck = Add<DeathCheck>(Player, "_hazardLayers", (LayerMask)(1 << HazardLayer));
		var jump = Add<RegularJump>(Player, "m_JumpForce", 12f, "_doubleJumpForce", 10f, "_bounceForce", 18f, "_absorbBounceForce", 12f,
			"m_JumpSustainDuration", .2f, "_doubleJumpSustainDuration", .1f, "m_DoubleJumpResetDistance", .2f, "m_PreJumpGracePeriod", .15f,
			"m_PostFallGracePeriod", .1f, "m_PostLandSpeedChainPeriod", .1f, "m_CeilingCheck", ceiling.transform, "m_GroundLayers", (LayerMask)(1 << GroundLayer));
		Add<TrailRenderer>(Player);

		// One prefab serves as both the regular and the charged shot. It only targets the enemy
		// layer, and Projectile only damages colliders that carry an EnemyHitbox.
		Projectile = Engine.MakePrefab(new GameObject("Shot"));
		Add<Projectile>(Projectile, "_speed", 20f, "_damage", 1, "_radius", .2f, "_wallLayers", (LayerMask)(1 << GroundLayer), "_targetLayers", (LayerMask)(1 << EnemyLayer));

		GameObject menu = Make("Menu");
		// The MenuManager must exist before IntervalFire, which keeps a reference to it.
		var menuManager = Menu = menu.AddComponent<MenuManager>();
		var fire = Add<IntervalFire>(Player, "_player", true, "_projectile", Projectile, "_chargedProjectile", Projectile, "_origin", origin.transform,
			"_fireInterval", .25f, "_chargeTime", 1f, "_regularColor", new Gradient(), "_chargeColor", new Gradient(), "_menuManager", menuManager);
		BuildMenu(menu, menuManager);

		Add<CameraFollow>(Make("Camera"));
		LoadScreen = Add<Animator>(Make("Load Screen"));
		Map = Make("Map", managers.transform);
		// Map cells are named by their grid position and placed 2 units apart per cell. They start
		// hidden, like the map itself.
		Add<SpriteRenderer>(Make("0 0", Map.transform, 0, 0)).gameObject.SetActive(false);
		Add<SpriteRenderer>(Make("1 0", Map.transform, 2, 0)).gameObject.SetActive(false);
		Map.SetActive(false);
		MapMarker = Make("Map Marker", managers.transform);
		MapMarker.SetActive(false);
		SpeedrunText = Label("Speedrun Text", managers.transform);

		// Each room is a prefab, not a root, so only an instance of it ever wakes.
		Room1 = Room("Room1", 0, Zone.Starting);
		Room2 = Room("Room2", 1, Zone.Mechanical);
		// Each trigger is half a unit wide and one screen tall. Going to Room2 enters by grid cell
		// (1, 0), Room2's own cell; going back to Room1 gives the absolute point (13, 2) instead.
		Box(Add<LevelChangeTrigger>(Make("To Room2", Room1.transform, 14.25f, 4.75f), "m_AdjacentLevelPiece", Room2, "_entryPosition", new Vector2Int(1, 0)).gameObject, .5f, LevelManager.SCREEN_HEIGHT, true);
		Box(Add<LevelChangeTrigger>(Make("To Room1", Room2.transform, 14.75f, 4.75f), "m_AdjacentLevelPiece", Room1, "_absoluteEntryPosition", new Vector2(13, 2)).gameObject, .5f, LevelManager.SCREEN_HEIGHT, true);

		// The checkpoint level name must match the room prefab name "Room1".
		var gm = Add<GameManager>(managers, "_registeredLevelPieces", new[] { Room1, Room2 }, "_startingPos", new Vector3(3, 2), "_player", Player.transform,
			"_map", Map, "_mapMarker", MapMarker, "_mapDeathMarker", Make("Death Marker", managers.transform), "m_LoadScreenAnim", LoadScreen,
			"m_CurrentLevelData", new LevelData(false, false, false, float.MaxValue), "_health", health, "_deathCheck", deathCheck, "_jump", jump,
			"_speedrunText", SpeedrunText, "_checkPointLevel", "Room1", "_checkPointPosition", new Vector3(3, 2), "ShakeScale", 1f,
			"SFXManager", sfx, "HitstopManager", hitstop, "ShaderManager", shader, "ZoneDataManager", zones, "LeaderboardUi", leaderboardUi,
			"AchievementManager", achievements, "PlayerIntervalFire", fire);
		// The load screen's fade-in triggers call LoadNewRoom and its fade-out triggers call
		// EndOfRoomTransition. They can only be wired once the GameManager exists.
		Engine.OnAnimatorTrigger(LoadScreen, "FadeIn", gm.LoadNewRoom);
		Engine.OnAnimatorTrigger(LoadScreen, "FadeInLong", gm.LoadNewRoom);
		Engine.OnAnimatorTrigger(LoadScreen, "FadeOut", gm.EndOfRoomTransition);
		Engine.OnAnimatorTrigger(LoadScreen, "FadeOutLong", gm.EndOfRoomTransition);

		// Roots wake in the order they were made: Settings, SteamManager, GameManager, Player,
		// Menu, Camera, Load Screen.
		foreach (GameObject root in _roots) root.SetActive(true);
		// Only Room1 is placed in the scene; Room2 stays a prefab that the triggers refer to.
		UnityEngine.Object.Instantiate(Room1);
	}

	/// <summary>
	/// A room prefab filling one screen cell: ground, a wall at its outer side and a scene trigger.
	/// </summary>
	private static GameObject Room(string name, int cell, Zone zone)
	{
		GameObject room = Engine.MakePrefab(new GameObject(name));
		// Rooms sit side by side: cell 1 begins one screen width to the right of cell 0.
		float left = cell * LevelManager.SCREEN_WIDTH;
		// The palette's red part is the cell number, giving black for Room1 and red for Room2.
		Add<LevelManager>(room, "_palette1", new Color(cell, 0, 0));
		Box(Make("Ground", room.transform, left + 7.25f, 0, GroundLayer), LevelManager.SCREEN_WIDTH, 1);
		// The first room's wall is at its left edge and any later room's wall at 15 units into it,
		// so the pair is closed on both outer sides.
		Box(Make("Wall", room.transform, left + (cell == 0 ? -.5f : 15f), 4.75f, GroundLayer), 1, LevelManager.SCREEN_HEIGHT);
		GameObject scene = Make("Scene", room.transform, left + 7.25f, 4.75f);
		// Because mins and maxs are the same single cell, CameraFollow clamps x to exactly (cell +
		// .5) times the width, which holds the camera still on that screen.
		Add<SceneTrigger>(scene, "_mapPoxX", cell, "_zone", zone, "_mins", new Vector2Int(cell, 0), "_maxs", new Vector2Int(cell, 0));
		Box(scene, LevelManager.SCREEN_WIDTH, LevelManager.SCREEN_HEIGHT, true);
		return room;
	}

	/// <summary>
	/// Resume, Load Save (a slot and Back) and Exit; the submenu items come first so that the press
	/// that opens them is not seen by them in the same frame.
	/// </summary>
	private static void BuildMenu(GameObject menu, MenuManager menuManager)
	{
		GameObject panel = Make("Panel", menu.transform);
		// Every item gets a Text on its own object, white when active and black when idle. Extra
		// name and value pairs are applied after the shared ones, and items start hidden until
		// MenuManager shows them.
		MenuItem Item<T>(string name, params object[] fields) where T : MenuItem
		{
			GameObject go = Make(name, panel.transform);
			T item = Add<T>(go, "_text", Add<Text>(go), "_name", name, "_menuManager", menuManager, "_activeColor", Color.white, "_idleColor", Color.black);
			for (int i = 0; i < fields.Length; i += 2) Engine.Set(item, (string)fields[i], fields[i + 1]);
			go.SetActive(false);
			return item;
		}
		var slot = Item<LoadSaveMenuItem>("Slot");
		var back = Item<MenuItem>("Back", "_backButton", true);
		// Resume and Back are both back buttons, so either one returns from where it stands.
		var items = new[] { Item<MenuItem>("Resume", "_backButton", true), Item<MenuItem>("Load Save", "_subMenuItems", new[] { slot, back }), Item<ExitMenuItem>("Exit") };
		Engine.Set(menuManager, "_rootItems", items);
		// The title is a sibling of Panel under the menu; Status finds the items through that
		// layout.
		Engine.Set(menuManager, "_title", MenuTitle = Label("Title", menu.transform, "MENU"));
		Engine.Set(menuManager, "_menu", panel);
		// The panel stays hidden until MenuManager opens the menu.
		panel.SetActive(false);
	}

	/// <summary>
	/// Holds the inputs named (right, left, up, down, jump, hover, fire, map, menu, back, enter) and
	/// releases the rest.
	/// </summary>
	public static void Hold(params string[] inputs)
	{
		var held = new HashSet<string>(inputs);
		// When both directions are held, right wins over left and up wins over down.
		Engine.SetAxis("Horizontal XBOX", held.Contains("right") ? 1 : held.Contains("left") ? -1 : 0);
		Engine.SetAxis("Vertical XBOX", held.Contains("up") ? 1 : held.Contains("down") ? -1 : 0);
		foreach (string button in new[] { "Jump", "Hover", "Fire", "Map", "Menu", "Back" })
		{
			// Each button is looked up by its lowercased name, so the word "jump" drives "Jump
			// XBOX". Words not listed are ignored.
			Engine.SetButton(button + " XBOX", held.Contains(button.ToLower()));
		}
		Engine.SetKey(KeyCode.Return, held.Contains("enter"));
	}

	/// <summary>
	/// The player's state and room, then the menu's title and selected item while it is open, and "map" while the map is shown.
	/// </summary>
	public static string Status()
	{
		Vector3 p = Gravity.instance.transform.position;
		GameManager gm = GameManager.instance;
		// Health and fuel are reported as twice the bars' widths. The room shows "-" while there
		// is no current level.
		string status = $"time {SpeedrunText.text} pos ({p.x:F2}, {p.y:F2}) grounded {Gravity.instance.Grounded} health {HealthBar.size.x * 2} fuel {FuelBar.size.x * 2} room {(gm.m_CurrentLevel ? gm.SafeLevelName() : "-")}";
		if (Menu.Active)
		{
			status += $" menu {MenuTitle.text} >";
			// A transform's children include inactive ones, so hidden items are skipped. The
			// selected item is the one whose text has the active white color set in BuildMenu.
			foreach (Transform item in MenuTitle.transform.parent.Find("Panel"))
			{
				Text text = item.GetComponent<Text>();
				if (item.gameObject.activeSelf && text.color == Color.white) status += " " + text.text;
			}
		}
		return Map.activeSelf ? status + " map" : status;
	}
}
