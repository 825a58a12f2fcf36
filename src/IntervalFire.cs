/*
 * Spawns projectiles on a timer in one of two modes chosen by _player. In player mode, Update
 * fires on the fire button once _fireInterval has passed. It holds all fire while the menu is open
 * or GameManager reports death. It also marks the next shot as charged and swaps the trail
 * gradient when that state changes. In enemy mode it tries to fire each interval and only spawns
 * when EnemyAI.CanFire agrees. Fire spawns one projectile at _origin, plus a second at _origin2
 * when that is assigned, each pointed along its origin's up vector.
 */
using UnityEngine;

public class IntervalFire : MonoBehaviour
{
	[SerializeField]
	private bool _player;

	[SerializeField]
	private GameObject _projectile;

	[SerializeField]
	private GameObject _chargedProjectile;

	[SerializeField]
	private Transform _origin;

	[SerializeField]
	private Transform _origin2;

	[SerializeField]
	private float _fireInterval;

	/// <summary>
	/// Time of the last shot, or of the menu closing; both the fire interval and the charge time
	/// are measured from it.
	/// </summary>
	private float _lastFire;

	/// <summary>
	/// Stays true from the first frame the menu is active until the first frame after it closes.
	/// </summary>
	private bool _menuLocked;

	private TrailRenderer _trail;

	private bool _chargeShot;

	private bool _chargeLastFrame;

	[SerializeField]
	private float _chargeTime;

	[SerializeField]
	private Gradient _regularColor;

	[SerializeField]
	private Gradient _chargeColor;

	private EnemyAI _enemyAi;

	[SerializeField]
	private MenuManager _menuManager;

	private GameManager _gameManager;

	// Use this for initialization
	private void Start ()
	{
		_trail = this.GetComponent<TrailRenderer> ();
		_enemyAi = this.GetComponent<EnemyAI> ();
		_gameManager = GameManager.instance;
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (_player)
		{
			if (_gameManager.m_Dead)
				return;

			if (_menuManager.Active)
				_menuLocked = true;
			if (_menuLocked && !_menuManager.Active)
			{
				_menuLocked = false;
				// Restarting the clock here makes both the fire interval and the charge time count
				// from the moment the menu closed.
				_lastFire = Time.time;
			}
			if (_menuLocked)
				return;

			// With _chargeTime 1.5 and a last shot at 10.0, shots become charged after 11.5. Fire
			// below still sees the value from this frame, and the reset of _lastFire makes it
			// false on the next frame.
			_chargeShot = U.Can (Ability.ChargeShot) && Time.time > _lastFire + _chargeTime;

			if (U.GetButton(ButtonType.FIRE) &&
				Time.time > _lastFire + _fireInterval)
			{
				_lastFire = Time.time;
				Fire ();
			}

			// The gradient is only assigned when the charge state flips, not every frame.
			if (_chargeLastFrame && !_chargeShot)
				_trail.colorGradient = _regularColor;
			else if (!_chargeLastFrame && _chargeShot)
				_trail.colorGradient = _chargeColor;
			_chargeLastFrame = _chargeShot;
			
		}
		else
		{
			// The timer restarts even when CanFire refuses, so a refused shot waits a full
			// interval before the next try. _chargeShot is only assigned in the player branch, so
			// enemies always spawn the regular projectile.
			if (Time.time > _lastFire + _fireInterval)
			{
				_lastFire = Time.time;
				if (_enemyAi.CanFire ())
					Fire (true);
			}
		}
	}

	private void Fire (bool changeParent = false)
	{
		GameObject projectile = Instantiate (_chargeShot ? _chargedProjectile : _projectile, _origin.position, _origin.rotation);
		Projectile proj = projectile.GetComponent<Projectile> ();
		if (proj != null)
			proj.SetDirection(_origin.up);
		if (changeParent)
		{
			// Only the enemy path passes true, so enemy projectiles end up under the shooter's
			// parent.
			projectile.transform.parent = this.transform.parent;
		}

		if (_origin2 != null)
		{
			GameObject projectile2 = Instantiate (_chargeShot ? _chargedProjectile : _projectile, _origin2.position, _origin2.rotation);
			Projectile proj2 = projectile2.GetComponent<Projectile>();
			if (proj2 != null)
				proj2.SetDirection (_origin2.up);
			if (changeParent)
			{
				projectile2.transform.parent = this.transform.parent;
			}
		}
	}

	public void IncreaseFireRate()
	{
		// Each call cuts the interval by 20%: 0.5 becomes 0.4, then 0.32. It shrinks toward zero
		// but never reaches it.
		_fireInterval *= 0.8f;
	}
}
