/*
 * Tests for enemies in the current room: walking, turning at walls and cliffs, knockback, deaths
 * and drops, bosses, spike damage, and both player and enemy shooting. The Enemy helper builds an
 * inactive 1x1 enemy, adds its AI and hitbox, and adds an EnemyWander only when wander fields are
 * passed, so enemies with no wander fields stand still. Each test drives time with Run, optionally
 * holding inputs. It then checks positions, sprite facing, one-shot sound counts, the health bar
 * and achievements.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : World
{
	/// <summary>
	/// Walls and ground for the wanderers and projectiles are both the ground layer, so the same
	/// mask serves both.
	/// </summary>
	private static readonly LayerMask Ground = 1 << Game.GroundLayer;

	/// <summary>
	/// Counts one-shots on the SFX manager's AudioSource whose clip name equals the enum name, so a
	/// test can tell how many hits or deaths have sounded so far.
	/// </summary>
	private static int Sounds(SFXType type) => Gm.SFXManager.GetComponent<AudioSource>().OneShots.Count(s => s.clip.name == type.ToString());

	/// <summary>
	/// An enemy in the current room: a 1x1 hitbox on the enemy layer with its EnemyAI, and with wander
	/// fields an EnemyWander whose wall and ground checks sit ahead of it under its sprite.
	/// </summary>
	private static GameObject Enemy(float x, float y, int health, params object[] wander)
	{
		// The object stays inactive until every component and field is in place, so their Awake
		// and OnEnable run only on the SetActive(true) at the end, with the fields already set.
		GameObject go = Game.Make("Enemy", Gm.m_CurrentLevel.transform, x, y, Game.EnemyLayer);
		go.SetActive(false);
		Game.Box(go, 1, 1);
		if (wander.Length > 0)
		{
			Transform sprite = Game.Make("Sprite", go.transform).transform;
			Transform Check(float cx, float cy) => Game.Make("Check", sprite, cx, cy).transform;
			// The checks sit .6 ahead of the centre, just past the 1x1 box's edge at .5. The wall
			// checks are .3 above and below the centre, and the ground check is .6 down, just
			// under the bottom at -.5. The caller's wander fields are appended after these
			// defaults.
			Game.Add<EnemyWander>(go, new object[] { "m_Sprite", sprite, "m_WallLowCheck", Check(.6f, -.3f), "m_WallHighCheck", Check(.6f, .3f),
				"m_GroundCheck", Check(.6f, -.6f), "m_Walls", Ground, "m_Grounds", Ground }.Concat(wander).ToArray());
		}
		Game.Add<EnemyAI>(go, "_health", health, "_knockBackTime", 2f);
		// Touching the hazard layer costs 1 health, with .5 s of invulnerability before the next
		// obstacle hit, which the spikes test relies on.
		Game.Add<EnemyHitbox>(go, "_obstacleLayers", (LayerMask)(1 << Game.HazardLayer), "_obstacleDamage", 1, "_obstacleIFrames", .5f);
		go.SetActive(true);
		return go;
	}

	private static GameObject Shot(int damage, bool enemy)
	{
		GameObject shot = Engine.MakePrefab(new GameObject("Shot"));
		// An enemy shot targets the player layer and a player shot targets the enemy layer; either
		// one stops at ground.
		Game.Add<Projectile>(shot, "_speed", 10f, "_damage", damage, "_radius", .2f, "_enemyProjectile", enemy, "_wallLayers", Ground,
			"_targetLayers", (LayerMask)(1 << (enemy ? Game.PlayerLayer : Game.EnemyLayer)));
		return shot;
	}

	private static float X(GameObject go) => go.transform.position.x;

	[Fact]
	public void AnEnemyWalksTurnsAtTheWallAndShotsKnockItBackAndKillIt()
	{
		// Health 3 means three player hits kill it; the orb set below is the drop expected once it
		// dies.
		GameObject enemy = Enemy(1.5f, 1, 3, "m_Speed", 2f, "_flipOnAwake", true, "m_KnockBackAmount", 3000f);
		Engine.Set(enemy.GetComponent<EnemyAI>(), "_drop", Engine.MakePrefab(new GameObject("Orb")));
		Transform sprite = enemy.transform.Find("Sprite");
		Run(.1f);
		// Wandering has not been resumed yet, so the enemy is expected to stay at its start x.
		Assert.Equal(1.5f, X(enemy));
		enemy.GetComponent<EnemyWander>().ResumWanderBehavior();
		Run(.6f);
		// With speed 2 the enemy first moves left and ends between .6 and 1. Its sprite scale of 1
		// shows it has met the wall and turned.
		Assert.InRange(X(enemy), .6f, 1);
		Assert.Equal(1, sprite.localScale.x);
		Run(2);
		// Two more seconds at speed 2 move it about 4 units right, into 4.5 to 5.5.
		Assert.InRange(X(enemy), 4.5f, 5.5f);

		Run(.1f, "fire");
		// The first hit flips the sprite to -1, and for the next .3 s the enemy is expected to
		// hold its x.
		Assert.Equal(-1, sprite.localScale.x);
		float hitAt = X(enemy);
		Run(.3f);
		Assert.Equal(hitAt, X(enemy));
		Run(.1f, "fire");
		// The second hit pushes it more than .1 away from where the first landed, and with one
		// health left no death sound has played yet.
		Assert.True(X(enemy) > hitAt + .1f);
		Assert.Equal(0, Sounds(SFXType.EnemyDeath));

		Run(.4f, "fire");
		// The third hit kills it: the object is destroyed, one death sound plays and an Orb clone
		// appears in the room. Ending the game afterwards withholds Pacifist and grants NoDeaths.
		Assert.True(enemy == null);
		Assert.Equal(1, Sounds(SFXType.EnemyDeath));
		Assert.NotNull(Gm.m_CurrentLevel.transform.Find("Orb(Clone)"));
		Gm.EndGame();
		Assert.False(Achieved("Pacifist"));
		Assert.True(Achieved("NoDeaths"));
	}

	[Fact]
	public void ABossFlashesItsPartsDiesAndStaysDeadAfterRestart()
	{
		var regular = new Sprite();
		var hurt = new Sprite();
		SpriteRenderer renderer = null;
		// Builds the boss on each call, so the same setup can be placed again after Restart. The
		// renderer captured here is the one checked for sprite swaps.
		GameObject Boss()
		{
			GameObject go = Game.Make("Boss", Gm.m_CurrentLevel.transform, 6, 1, Game.EnemyLayer);
			go.SetActive(false);
			Game.Box(go, 2, 2);
			renderer = Game.Add<SpriteRenderer>(go, "m_Sprite", regular);
			var ai = Game.Add<BossAI>(go, "_health", 2, "_hurtTime", .2f,
				"_parts", new[] { new BossPart { Renderer = renderer, RegularSprite = regular, HurtSprite = hurt } });
			Game.Add<EnemyHitbox>(go, "_bossAI", ai);
			go.SetActive(true);
			return go;
		}
		GameObject boss = Boss();
		Run(.1f, "fire");
		// One hit shows the hurt sprite; after .3 s, longer than the .2 s hurt time, the regular
		// sprite is back.
		Assert.Same(hurt, renderer.sprite);
		Run(.3f);
		Assert.Same(regular, renderer.sprite);
		Run(.1f, "fire");
		Run(.1f);
		// Health 2, so the second shot kills it.
		Assert.True(boss == null);

		Restart();
		boss = Boss();
		Run(.1f);
		// After a restart the same boss is removed within .1 s, so its death is expected to be
		// remembered across starts.
		Assert.True(boss == null);
	}

	[Fact]
	public void WalkersTurnAtCliffsAndTowardThePlayerAndFlyersFleeAndReEngage()
	{
		GameObject cliff = Enemy(12, 1, 1, "m_Speed", 2f, "m_FlipsOnCliffs", true);
		GameObject facer = Enemy(6, 1, 1, "m_Speed", 2f, "_facePlayer", true);
		// The flyer is expected to keep about 2 units from the player while fleeing and to come
		// back to about 4 when re-engaging.
		GameObject flyer = Enemy(10, 4, 1, "m_Speed", 4f, "_pursuePlayerVertically", true, "_turnRatio", 100f,
			"_fleeDistance", 2f, "_reEngageDistance", 4f);
		Run(.1f);
		foreach (GameObject e in new[] { cliff, facer, flyer }) e.GetComponent<EnemyWander>().ResumWanderBehavior();
		float far = 0, near = 99, edge = 0;
		// 180 frames of 1/60 s make 3 s. The first 90 frames track the flyer's closest distance
		// and the rest its farthest. Every frame records how far right the cliff walker got.
		for (int i = 0; i < 180; i++)
		{
			Run(1 / 60f);
			float d = Vector3.Distance(flyer.transform.position, PlayerPos);
			if (i < 90) near = Mathf.Min(near, d);
			else far = Mathf.Max(far, d);
			edge = Mathf.Max(edge, X(cliff));
		}
		Assert.InRange(near, 1.8f, 2.2f);
		Assert.InRange(far, 3.8f, 4.3f);
		// The cliff walker is expected to turn near the cliff, between 13.5 and 14.2, and then be
		// back below 11. The facer should end between 2 and 4.
		Assert.InRange(edge, 13.5f, 14.2f);
		Assert.True(X(cliff) < 11);
		Assert.InRange(X(facer), 2, 4);
	}

	[Fact]
	public void AnEnemyOnSpikesTakesDamageOncePerIFrameTimeAndDiesWithoutItsDrop()
	{
		Game.Box(Game.Make("Spikes", Gm.m_CurrentLevel.transform, 10, 1, Game.HazardLayer), 1, 1);
		GameObject enemy = Enemy(10, 1, 2);
		Engine.Set(enemy.GetComponent<EnemyAI>(), "_drop", Engine.MakePrefab(new GameObject("Orb")));
		// Health 2 and 1 damage per spike contact. The first hit lands at once, so the enemy
		// survives .3 s; the second comes after the .5 s invulnerability and kills it by .6 s.
		Run(.3f);
		Assert.False(enemy == null);
		Run(.3f);
		Assert.True(enemy == null);
		// A hazard death leaves no Orb clone, even though a drop is set.
		Assert.Null(Gm.m_CurrentLevel.transform.Find("Orb(Clone)"));
	}

	[Fact]
	public void HoldingFireShootsAtItsIntervalButNotWhileTheMenuIsOpen()
	{
		Enemy(8, 1, 100);
		Run(.1f, "fire");
		// After .1 s no shot has reached the enemy at x 8 yet, so no hit sound has played.
		Assert.Equal(0, Sounds(SFXType.AttackHitEnemy));
		Run(.9f, "fire");
		Run(.5f);
		// One second of held fire, plus .5 s for the shots to land, is expected to give exactly 4
		// hits.
		Assert.Equal(4, Sounds(SFXType.AttackHitEnemy));
		Run(.1f, "menu");
		Run(1, "fire");
		Run(.1f, "menu");
		// Fire held for a whole second with the menu open adds no hits.
		Assert.Equal(4, Sounds(SFXType.AttackHitEnemy));
		Run(.5f, "fire");
		Assert.Equal(5, Sounds(SFXType.AttackHitEnemy));
	}

	[Fact]
	public void AnEnemyFiresOnlyWhileItsAIAllowsAndItsShotsHurtThePlayer()
	{
		GameObject enemy = Enemy(8, 1, 3);
		Transform origin = Game.Make("Origin", enemy.transform, -.6f, 0).transform;
		origin.rotation = Quaternion.Euler(0, 0, 90);
		// The origin sits .6 to the enemy's left, turned 90 degrees; the enemy fires every 1.2 s.
		Game.Add<IntervalFire>(enemy, "_projectile", Shot(1, true), "_origin", origin, "_fireInterval", 1.2f);
		Run(1.2f);
		// The bar is half a unit wide per health point, so doubling its width gives health: 3
		// drops to 2 after the first enemy shot.
		Assert.Equal(2, Game.HealthBar.size.x * 2);
		Run(.1f, "fire");
		Run(2.5f);
		// The player's shot hits the enemy, and for the next 2.5 s its shots do no harm; a later
		// 1.2 s brings health to 1.
		Assert.Equal(2, Game.HealthBar.size.x * 2);
		Run(1.2f);
		Assert.Equal(1, Game.HealthBar.size.x * 2);
	}

	[Fact]
	public void AChargedShotAndTheTrailFollowTheChargeAndIncreaseFireRateShortensTheInterval()
	{
		IntervalFire fire = Gm.PlayerIntervalFire;
		var trail = Game.Player.GetComponent<TrailRenderer>();
		Gm.UnlockAbility(Ability.ChargeShot);
		Engine.Set(fire, "_chargedProjectile", Shot(5, false));
		GameObject target = Enemy(8, 1, 5);
		Run(1);
		// After a second without firing, the player's trail shows the charge gradient; firing
		// switches it back to the regular one.
		Assert.Same(Field<Gradient>(fire, "_chargeColor"), trail.colorGradient);
		Run(.1f, "fire");
		Assert.Same(Field<Gradient>(fire, "_regularColor"), trail.colorGradient);
		Run(.5f);
		// The charged shot does 5 damage, enough to kill a target with 5 health.
		Assert.True(target == null);

		Enemy(8, 1, 100);
		fire.IncreaseFireRate();
		fire.IncreaseFireRate();
		int before = Sounds(SFXType.AttackHitEnemy);
		Run(1, "fire");
		Run(.5f);
		// After two fire-rate increases, one second of held fire gives 5 hits, against the 4 seen
		// at the base rate.
		Assert.Equal(5, Sounds(SFXType.AttackHitEnemy) - before);
	}
}
