/*
 * Moves one player body through a 2D level by hand, without a rigidbody. Each Update adds gravity
 * to vertical velocity and casts pairs of rays from inset points on the box edges. These find the
 * nearest floor, ceiling or wall within this frame's travel, and the body either takes the full
 * step or stops at the contact. Horizontal speed comes from Movement through SetHorizontalSpeed,
 * or from a fading knockback set by StartKnockBack. Being grounded refills Health's fuel, updates
 * DeathCheck's reset point, plays landing effects and feeds the animator. Freeze, level
 * transitions and room preview skip the physics step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gravity : MonoBehaviour
{

	/// <summary>
	/// Set in Awake by the first instance; any later copy destroys its own GameObject.
	/// </summary>
	public static Gravity instance;
	
	/// <summary>
	/// Downward acceleration in units per second squared, subtracted from m_Velocity each frame
	/// while m_UseGravity is set.
	/// </summary>
	[SerializeField] float m_Gravity;
	/// <summary>
	/// Read only by CastGroundRays and CastCeilingRays, where it mirrors their ray origins and
	/// direction; SetGravityScale changes it.
	/// </summary>
	[SerializeField] float m_GravityScale;

	/// <summary>
	/// Vertical velocity in units per second, positive up; m_TerminalVelocity is a lower bound, so
	/// a fall cap must be negative.
	/// </summary>
	[SerializeField] float m_Velocity;
	[SerializeField] float m_VelocityH;
	[SerializeField] float m_TerminalVelocity;
	/// <summary>
	/// Displacement for this frame: velocity times deltaTime, e.g. -10 * 0.02 = -0.2 units.
	/// </summary>
	float m_PerFrameVelocity;
	float m_PerFrameSpeed;

	/// <summary>
	/// m_HalfBounds is half the width and height of the body box centred on transform.position. Ray
	/// origins sit m_Inset inside that box, and every hit distance has m_Inset taken off again.
	/// </summary>
	[SerializeField] Vector2 m_HalfBounds;
	[SerializeField] float m_Inset;

	[SerializeField] LayerMask m_GroundLayers;
	/// <summary>
	/// Replaces m_GroundLayers while the vertical axis is held below -0.9, so the body can drop
	/// through whatever these layers leave out.
	/// </summary>
	[SerializeField] LayerMask m_FallThroughLayers;
	[SerializeField] LayerMask m_WallLayers;
	[SerializeField] LayerMask m_CeilingLayers;
	[SerializeField] LayerMask m_SolidLayers;
	/// <summary>
	/// Checked under the bottom edges only to find a BrakingPlatform to notify.
	/// </summary>
	[SerializeField] LayerMask _tempGroundedLayers;

	/// <summary>
	/// Ground mask chosen each physics step; CheckGroundAtDistance reuses the last choice.
	/// </summary>
	LayerMask m_ActualGroundLayers;

	[SerializeField] AudioClip m_LandSFX;
	/// <summary>
	/// Landing speeds above this play the hard landing at full shake; slower landings scale the
	/// shake by speed over this value.
	/// </summary>
	[SerializeField] float _softLandThreshold;
	[SerializeField] float _landShakeDurationMin;
	[SerializeField] float _landShakeDurationMax;
	[SerializeField] float _landShakeIntensity;

	/// <summary>
	/// Last measured free distances in each direction; 100 means no hit within this frame's ray
	/// length.
	/// </summary>
	[SerializeField] float m_GroundDistance;
	[SerializeField] float m_CeilingDistance;
	[SerializeField] float m_LeftWallDistance;
	[SerializeField] float m_RightWallDistance;

	bool m_Grounded;
	bool m_GroundedLastFrame;
	/// <summary>
	/// Vertical velocity saved at the end of each Update, including frozen frames. OnLand reads it
	/// because landing has already zeroed m_Velocity.
	/// </summary>
	[SerializeField] float _velocityLastFrame;
	/// <summary>
	/// Gives the animator a 0.05 s grace period, and stops OnLand from repeating within that time.
	/// </summary>
	float m_TimeLastGrounded;
	bool _hanging;
	[SerializeField] Vector2 _lastGroundedPos;

	public Vector2 HalfBounds { get { return m_HalfBounds; } }
	public bool Grounded { get { return m_Grounded; } }
	public bool Hanging { get { return _hanging; } }
	
	/// <summary>
	/// Turned off during hover so velocity stays at zero.
	/// </summary>
	bool m_UseGravity;

	/// <summary>
	/// Skips the physics step, except while hitstun is active.
	/// </summary>
	bool m_Freeze;
	public bool Freeze
	{
		get { return m_Freeze; }
		set { m_Freeze = value; }
	}

	public bool UseGravity { set { m_UseGravity = value; } }

	bool _hitstun;
	float _hitTime;
	[SerializeField] float _hitstunTime;
	[SerializeField] float _hitstunKnockBack;
	/// <summary>
	/// Duration and signed starting speed of the current knockback, fixed by StartKnockBack.
	/// </summary>
	float _hitstunTimeEffective;
	float _hitstunKnockBackSigned;
	bool _previewingRoom;
	
	/// <summary>
	/// Overwritten by every CastRays call, so they hold only the latest pair of hits.
	/// </summary>
	RaycastHit2D m_FrontHit;
	RaycastHit2D m_BackHit;
	RaycastHit2D m_TopHit;
	RaycastHit2D m_BottomHit;
	
	/// <summary>
	/// Offsets from transform.position filled by CalculateOrigins in Start; changing m_HalfBounds
	/// or m_Inset later needs that method called again.
	/// </summary>
	Vector3 m_TopLeft;
	Vector3 m_TopRight;
	Vector3 m_BottomLeft;
	Vector3 m_BottomRight;
	Vector3 m_LeftUp;
	Vector3 m_LeftDown;
	Vector3 m_RightUp;
	Vector3 m_RightDown;

	Movement mvmt;
	public Movement Mvmt { get { return mvmt; } }

	public float Velocity => m_Velocity;
	public float VelocityH => m_VelocityH;
	Vector3 m_SpriteOffset;

	[SerializeField] float _hoverDuration;
	float _hoverStartTime;
	bool _isHovering;
	/// <summary>
	/// Set by StartHover and cleared only when the hover button is up, so one press gives at most
	/// one hover.
	/// </summary>
	bool _preventHoverRetrigger;
	public bool IsHovering => _isHovering;

	GameManager gm;
	
	DeathCheck _deathCheck;
	public DeathCheck DeathCheck => _deathCheck;
	
	Health _health;
	public Health Health => _health;

	void Awake()
	{
		if (instance == null) instance = this;
		if (instance != this) Destroy(gameObject);
	
		mvmt = GetComponent<Movement>();
		_deathCheck = GetComponent<DeathCheck>();
		_health = GetComponent<Health>();
	}

	void Start()
	{
		gm = GameManager.instance;
		// Origins must exist before the first Update casts rays.
		CalculateOrigins();
		m_UseGravity = true;
		m_SpriteOffset = mvmt.SpriteTransform.position - transform.position;
	}

	/// <summary>
	/// Every delay seconds while the player is alive, captures _lastGroundedPos and applies it as
	/// the reset point half a second later.
	/// </summary>
	IEnumerator StaggeredUpdate(float delay)
	{
		while (true)
		{
			yield return new WaitForSeconds(delay);
			if (!GameManager.instance.m_Dead) StartCoroutine(UpdateDamageResetPosition(_lastGroundedPos));
		}
	}

	void Update()
	{
		if (!U.GetButton(ButtonType.HOVER)) _preventHoverRetrigger = false;
	
		if (Settings.instance.Debug) if (Input.GetKeyDown(KeyCode.P)) transform.position = new Vector3(252, 60);

		// Hitstun lets knockback play out even while the body is frozen.
		if (!m_Freeze || _hitstun)
		{
			if (!gm.m_LevelTransitioning && !_previewingRoom)
			{
				// A hover ends at timeout, on release or on landing. A new hover needs the body
				// airborne, the button released since the last hover, the ability, and the button
				// held. ChangeFuelWithCheck is tested last, so fuel is spent only when every other
				// condition passes.
				if (_isHovering)
				{
					if (Time.time > _hoverStartTime + _hoverDuration || U.GetButtonUp(ButtonType.HOVER) || m_Grounded) EndHover();
				}
				else if (!m_Grounded && !_preventHoverRetrigger && U.Can(Ability.Hover) && U.GetButton(ButtonType.HOVER) && _health.ChangeFuelWithCheck(-1))
				{
					StartHover();
				}
			
			
				m_ActualGroundLayers = U.GetAxis(AxisType.VERTICAL) < -.9f ? m_FallThroughLayers : m_GroundLayers;

				if (m_UseGravity)
				{
					// Gravity is applied before the clamp, so the clamp also limits a velocity set
					// by SetVelocity.
					m_Velocity -= m_Gravity * Time.deltaTime;
				}
				if (m_Velocity < m_TerminalVelocity) m_Velocity = m_TerminalVelocity;
				m_PerFrameVelocity = m_Velocity * Time.deltaTime;

				// Both rays run |per-frame velocity| plus inset, whichever way the body moves, so
				// the ground and ceiling distances are always current.
				m_GroundDistance = CastRays(out m_FrontHit, out m_BackHit, Vector2.down, m_BottomLeft, m_BottomRight, Mathf.Abs(m_PerFrameVelocity), m_ActualGroundLayers);

				m_CeilingDistance = CastRays(out m_FrontHit, out m_BackHit, Vector2.up, m_TopLeft, m_TopRight, Mathf.Abs(m_PerFrameVelocity), m_CeilingLayers);
			

				// Example: the step is -0.2 and the floor is 0.05 away, so the body moves 0.05
				// down, stops and becomes grounded. A standing body still gets a tiny downward
				// step each frame, finds the floor at about 0, and stays grounded.
				if (m_PerFrameVelocity < 0 && m_GroundDistance < Mathf.Abs(m_PerFrameVelocity))
				{
					transform.position += Vector3.down * m_GroundDistance;
					_lastGroundedPos = transform.position;

					m_Velocity = 0;
					m_Grounded = true;
				}
				else if (m_PerFrameVelocity > 0 && m_CeilingDistance < Mathf.Abs(m_PerFrameVelocity))
				{
					transform.position += Vector3.up * m_CeilingDistance;
					m_Velocity = 0;
				}
				else
				{
					// No contact in the direction of travel, so the full step is taken and
					// grounded is cleared; the next frame decides it again.
					transform.position += Vector3.up * m_PerFrameVelocity;
					m_Grounded = false;
				}

				// Runs after the vertical move, so wall rays start from the updated position.
				TryHorizontalMovement();
				
				Vector3 pos = transform.position;

				// Tries the left bottom edge first, then the right. Each ray reaches just past the
				// box bottom.
				RaycastHit2D tempGrndedCheck = Physics2D.Raycast(pos + Vector3.left * m_HalfBounds.x, Vector2.down, m_HalfBounds.y + .01f, _tempGroundedLayers);
				tempGrndedCheck = tempGrndedCheck ? tempGrndedCheck : Physics2D.Raycast(pos - Vector3.left * m_HalfBounds.x, Vector2.down, m_HalfBounds.y + .01f, _tempGroundedLayers);   

				if (m_Grounded && tempGrndedCheck)
				{
					BrakingPlatform bp = tempGrndedCheck.transform.gameObject.GetComponent<BrakingPlatform>();
					if (bp) bp.StoodOn();
				}

				if (m_Grounded) 
				{
					_health.ResetFuel();
					// The reset point is written once per CanSetReset call, at the first grounded
					// frame after it.
					if (_canSetReset)
					{
						_deathCheck.UpdateResetPos(transform.position);
						_canSetReset = false;
					}
				}
			
				// Effects fire only on the frame grounded changes from false to true.
				if (m_Grounded && !m_GroundedLastFrame) OnLand();
				m_GroundedLastFrame = m_Grounded;

				if (m_Grounded) m_TimeLastGrounded = Time.time;

			
			}
		}

		_velocityLastFrame = m_Velocity;
		
		mvmt.Anim.SetFloat("Vert Speed", m_Velocity);
		// The 0.05 s grace keeps the animator from flickering out of Grounded on brief gaps.
		mvmt.Anim.SetBool("Grounded", m_Grounded || Time.time < m_TimeLastGrounded + .05f);
	}

	/// <summary>
	/// Casts down from points at three quarters of the half width on each side, starting m_Inset
	/// above the box bottom. Returns true if either ray finds ground within |distance| below the
	/// box.
	/// </summary>
	public bool CheckGroundAtDistance(float distance)
	{
		if(Physics2D.Raycast(transform.position + new Vector3(m_HalfBounds.x * .75f, -m_HalfBounds.y + m_Inset), Vector2.down, m_Inset + Mathf.Abs(distance), m_ActualGroundLayers)) return true;
		if(Physics2D.Raycast(transform.position + new Vector3(-m_HalfBounds.x * .75f, -m_HalfBounds.y + m_Inset), Vector2.down, m_Inset + Mathf.Abs(distance), m_ActualGroundLayers)) return true;
		return false;
	}
	
	bool _canSetReset;

	public void CanSetReset()
	{
		_canSetReset = true;
	}

	/// <summary>
	/// Without DirectionalHover, Movement is frozen and horizontal speed zeroed, so the hover stays
	/// in place.
	/// </summary>
	void StartHover()
	{
		if (!U.Can(Ability.DirectionalHover))
		{
			mvmt.Freeze = true;
			m_VelocityH = 0;
		}
		m_Velocity = 0;
		m_UseGravity = false;
		_hoverStartTime = Time.time;
		_isHovering = true;
		mvmt.Anim.SetBool("Hover", true);
		_preventHoverRetrigger = true;
		
		gm.SFXManager.PlayEffect(SFXType.Hover);
	}

	/// <summary>
	/// Does nothing when not hovering. Otherwise it unfreezes Movement and restores gravity.
	/// </summary>
	void EndHover()
	{
		if (_isHovering)
		{
			mvmt.Freeze = false;
			m_UseGravity = true;
			_isHovering = false;
			mvmt.Anim.SetBool("Hover", false);
		}
	}

	IEnumerator UpdateDamageResetPosition(Vector2 pos)
	{
		yield return new WaitForSeconds(.5f);
		_deathCheck.UpdateResetPos(pos);
	}

	/// <summary>
	/// Same pattern as the vertical step: move the full amount, or stop at the wall and reset
	/// Movement's speed.
	/// </summary>
	void TryHorizontalMovement()
	{
		// Knockback replaces m_VelocityH before the step is computed.
		CalculateHitStun();
		m_PerFrameSpeed = m_VelocityH * Time.deltaTime;

		m_LeftWallDistance = CastRays(out m_TopHit, out m_BottomHit, Vector2.left, m_TopLeft, m_BottomLeft, Mathf.Abs(m_PerFrameSpeed), m_WallLayers);
		m_RightWallDistance = CastRays(out m_TopHit, out m_BottomHit, Vector2.right, m_TopRight, m_BottomRight, Mathf.Abs(m_PerFrameSpeed), m_WallLayers);

		if (m_PerFrameSpeed < 0 && m_LeftWallDistance < Mathf.Abs(m_PerFrameSpeed))
		{
			transform.position += Vector3.left * m_LeftWallDistance;
			mvmt.ResetSpeed();
		}
		else if (m_PerFrameSpeed > 0 && m_RightWallDistance < Mathf.Abs(m_PerFrameSpeed))
		{
			transform.position += Vector3.right * m_RightWallDistance;
			mvmt.ResetSpeed();
		}
		else
		{
			transform.position += Vector3.right * m_PerFrameSpeed;
		}
	}

	/// <summary>
	/// Knockback speed falls linearly to zero. Example: with force 8 and time 0.4, 0.1 s after the
	/// hit the factor is 0.25 and the speed is 6; hitstun ends once the factor reaches 1.
	/// </summary>
	void CalculateHitStun()
	{
		if (_hitstun)
		{
			float factor = Mathf.InverseLerp(_hitTime, _hitTime + _hitstunTimeEffective, Time.time);
			m_VelocityH = Mathf.Lerp(_hitstunKnockBackSigned, 0, factor);
			if (factor >= 1) _hitstun = false;
		}
	}

	public void SetHorizontalSpeed(float speed)
	{
		m_VelocityH = speed;
	}

	/// <summary>
	/// Like CastRays, but from the outer corners at full half width, with direction and vertical
	/// origin scaled by m_GravityScale; returns the nearer hit minus inset, or 100.
	/// </summary>
	float CastGroundRays()
	{
		m_FrontHit = Physics2D.Raycast(transform.position + new Vector3(m_HalfBounds.x, (m_HalfBounds.y - m_Inset) * m_GravityScale), Vector2.up * m_GravityScale, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_ActualGroundLayers);
		m_BackHit = Physics2D.Raycast(transform.position + new Vector3(-m_HalfBounds.x, (m_HalfBounds.y - m_Inset) * m_GravityScale), Vector2.up * m_GravityScale, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_ActualGroundLayers);

		if (m_FrontHit && m_BackHit)
		{
			if (m_FrontHit.distance < m_BackHit.distance) return m_FrontHit.distance - m_Inset;
			else return m_BackHit.distance - m_Inset;
		}
		else if (m_FrontHit) return m_FrontHit.distance - m_Inset;
		else if (m_BackHit) return m_BackHit.distance - m_Inset;
		else return 100;
	}

	float CastCeilingRays()
	{
		m_FrontHit = Physics2D.Raycast(transform.position + new Vector3(m_HalfBounds.x, -(m_HalfBounds.y - m_Inset) * m_GravityScale), Vector2.down * m_GravityScale, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_CeilingLayers);
		m_BackHit = Physics2D.Raycast(transform.position + new Vector3(-m_HalfBounds.x, -(m_HalfBounds.y - m_Inset) * m_GravityScale), Vector2.down * Mathf.Sign(m_GravityScale), m_Inset + Mathf.Abs(m_PerFrameVelocity), m_CeilingLayers);

		if (m_FrontHit && m_BackHit)
		{
			if (m_FrontHit.distance < m_BackHit.distance) return m_FrontHit.distance - m_Inset;
			else return m_BackHit.distance - m_Inset;
		}
		else if (m_FrontHit) return m_FrontHit.distance - m_Inset;
		else if (m_BackHit) return m_BackHit.distance - m_Inset;
		else return 100;
	}

	/// <summary>
	/// Each ray starts at the body position plus its origin and runs distance plus m_Inset. Returns
	/// the nearer hit minus m_Inset, or 100 when neither ray hits.
	/// </summary>
	float CastRays(out RaycastHit2D iHit, out RaycastHit2D jHit, Vector2 castDirection, Vector3 castOrigin1, Vector3 castOrigin2, float distance, LayerMask layers)
	{
		iHit = Physics2D.Raycast(transform.position + castOrigin1, castDirection, distance + m_Inset, layers);
		jHit = Physics2D.Raycast(transform.position + castOrigin2, castDirection, distance + m_Inset, layers);

		if (iHit && jHit)
		{
			if (iHit.distance < jHit.distance) return iHit.distance - m_Inset;
			else return jHit.distance - m_Inset;
		}
		else if (iHit) return iHit.distance - m_Inset;
		else if (jHit) return jHit.distance - m_Inset;
		else return 100;
	}

	/// <summary>
	/// Same result as the other overload, and also draws both rays in green for 99 seconds.
	/// </summary>
	float CastRays(out RaycastHit2D iHit, out RaycastHit2D jHit, Vector2 castDirection, Vector3 castOrigin1, Vector3 castOrigin2, float distance, LayerMask layers, bool drawDebugRays)
	{
		iHit = Physics2D.Raycast(transform.position + castOrigin1, castDirection, distance + m_Inset, layers);
		jHit = Physics2D.Raycast(transform.position + castOrigin2, castDirection, distance + m_Inset, layers);
		Debug.DrawRay(transform.position + castOrigin1, castDirection * (distance + m_Inset), Color.green, 99);
		Debug.DrawRay(transform.position + castOrigin2, castDirection * (distance + m_Inset), Color.green, 99);

		if (iHit && jHit)
		{
			if (iHit.distance < jHit.distance) return iHit.distance - m_Inset;
			else return jHit.distance - m_Inset;
		}
		else if (iHit) return iHit.distance - m_Inset;
		else if (jHit) return jHit.distance - m_Inset;
		else return 100;
	}

	/// <summary>
	/// Corner origins are pulled in by m_Inset on both axes, so wall rays don't start on the floor
	/// or ceiling. Side origins keep the full half width.
	/// </summary>
	void CalculateOrigins()
	{
		m_LeftUp = new Vector3(-m_HalfBounds.x, m_HalfBounds.y - m_Inset);
		m_LeftDown = new Vector3(-m_HalfBounds.x, -(m_HalfBounds.y - m_Inset));
		m_RightUp = new Vector3(m_HalfBounds.x, m_HalfBounds.y - m_Inset);
		m_RightDown = new Vector3(m_HalfBounds.x, -(m_HalfBounds.y - m_Inset));

		m_TopLeft = new Vector3(-(m_HalfBounds.x - m_Inset), m_HalfBounds.y - m_Inset);
		m_TopRight = new Vector3(m_HalfBounds.x - m_Inset, m_HalfBounds.y - m_Inset);
		m_BottomLeft = new Vector3(-(m_HalfBounds.x - m_Inset), -(m_HalfBounds.y - m_Inset));
		m_BottomRight = new Vector3(m_HalfBounds.x - m_Inset, -(m_HalfBounds.y - m_Inset));
	}

	/// <summary>
	/// Each check casts across the whole body from one edge toward the opposite one, but only when
	/// that starting edge is clear of solids. On a hit at distance d, the body moves 2h - d back
	/// toward the starting edge. Example: half height h = 0.5 and d = 0.8 give 0.2 up, which puts
	/// the bottom edge on the hit surface. The first check also counts as a landing.
	/// </summary>
	public void PushOutOfColliders()
	{
		RaycastHit2D hit = Physics2D.Raycast(transform.position + Vector3.up * m_HalfBounds.y, Vector3.down, m_HalfBounds.y * 2, m_SolidLayers);
		if (hit && !Physics2D.OverlapCircle(transform.position + Vector3.up * m_HalfBounds.y, .01f, m_SolidLayers)) { OnLand(); transform.position += Vector3.up * (m_HalfBounds.y * 2 - hit.distance); }
		hit = Physics2D.Raycast(transform.position + Vector3.down * m_HalfBounds.y, Vector3.up, m_HalfBounds.y * 2, m_SolidLayers);
		if (hit && !Physics2D.OverlapCircle(transform.position + Vector3.down * m_HalfBounds.y, .01f, m_SolidLayers)) transform.position += Vector3.down * (m_HalfBounds.y * 2 - hit.distance);

		hit = Physics2D.BoxCast(transform.position + Vector3.left * m_HalfBounds.x, new Vector2(.01f, m_HalfBounds.y * 2), 0, Vector3.right, m_HalfBounds.x * 2, m_SolidLayers);
		if (hit && !Physics2D.OverlapBox(transform.position + Vector3.left * m_HalfBounds.x, new Vector2(.01f, m_HalfBounds.y * 2), 0, m_SolidLayers)) transform.position += Vector3.left * (m_HalfBounds.x * 2 - hit.distance);
		hit = Physics2D.BoxCast(transform.position + Vector3.right * m_HalfBounds.x, new Vector2(.01f, m_HalfBounds.y * 2), 0, Vector3.left, m_HalfBounds.x * 2, m_SolidLayers);
		if (hit && !Physics2D.OverlapBox(transform.position + Vector3.right * m_HalfBounds.x, new Vector2(.01f, m_HalfBounds.y * 2), 0, m_SolidLayers)) transform.position += Vector3.right * (m_HalfBounds.x * 2 - hit.distance);

	}

	/// <summary>
	/// Skipped while hanging or within 0.05 s of the last grounded time. Example: threshold 10 and
	/// impact speed 5 give factor 0.5, so half intensity and a duration halfway between min and
	/// max.
	/// </summary>
	void OnLand()
	{
		if(!_hanging && Time.time > m_TimeLastGrounded + .05f)
		{
			float vel = Mathf.Abs(_velocityLastFrame);
			if(vel > _softLandThreshold)
			{
				GameManager.instance.SFXManager.PlayEffect(SFXType.HardLand);
				CameraFollow.instance.Shake(_landShakeDurationMax, _landShakeIntensity);
			}
			else
			{
				GameManager.instance.SFXManager.PlayEffect(SFXType.Land);
				float factor = vel / _softLandThreshold;
				CameraFollow.instance.Shake(Mathf.Lerp(_landShakeDurationMin, _landShakeDurationMax, factor), _landShakeIntensity * factor);
			}
		}
	}

	/// <summary>
	/// True if any solid collider overlaps the full body box.
	/// </summary>
	public bool IsInWalls()
	{
		return Physics2D.OverlapBox(transform.position, m_HalfBounds * 2, 0, m_SolidLayers);
	}

	/// <summary>
	/// Ends any hover, so a velocity set from outside, such as a jump, isn't cancelled by hover.
	/// </summary>
	public void SetVelocity(float velocity)
	{
		m_Velocity = velocity;
		EndHover();
	}

	public void SetGravityScale(float gravity)
	{
		m_GravityScale = gravity;
	}

	public void GravityActive(bool b)
	{
		m_UseGravity = b;
	}

	public void OnLevelEnd()
	{
		m_Freeze = true;
		mvmt.Freeze = true;
	}

	/// <summary>
	/// Uses the serialized default time and force; sign sets the direction.
	/// </summary>
	public void StartKnockBack(float sign)
	{
		StartKnockBack(sign, _hitstunTime, _hitstunKnockBack);
	}

	public void StartKnockBack(float sign, float time, float force)
	{
		_hitstun = true;
		_hitTime = Time.time;
		_hitstunTimeEffective = time;
		_hitstunKnockBackSigned = force * sign;
	}

	public void Die()
	{
		m_Freeze = true;
		mvmt.Freeze = true;
		mvmt.Sprite.enabled = false;
	}

	/// <summary>
	/// Movement may be missing, so it is checked before use.
	/// </summary>
	public void Reset()
	{
		
		m_Freeze = false;
		
		if(mvmt)
		{
			mvmt.Freeze = false;
			mvmt.Sprite.enabled = true;
			mvmt.Anim.SetTrigger("Teleport In");
		}
	}

	/// <summary>
	/// While active the physics step is skipped and horizontal speed is zeroed.
	/// </summary>
	public void PreviewRoom(bool active)
	{
		_previewingRoom = active;
		if (active) m_VelocityH = 0;
	}
}
