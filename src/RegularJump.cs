/*
 * Drives the player's jump each frame from input, ground state and fuel, writing vertical speed
 * through the Gravity component. Update refreshes the grounded state, lets bounce clouds take
 * priority, passes a new press to TryJump, and then holds the jump velocity for a sustain window
 * while the button stays down. A press that cannot jump yet is buffered and fires on landing or
 * when a double jump is granted. StartJump is the shared entry that sets velocity, opens the
 * sustain window and plays effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegularJump : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later duplicates destroy their own GameObject in Awake.
    /// </summary>
    public static RegularJump instance;

    protected float m_GravMultiplier = 1;
    [SerializeField] private float m_JumpForce;
    [SerializeField] private float _doubleJumpForce;
    [SerializeField] private float _bounceForce;
    [SerializeField] private float _absorbBounceForce;
    /// <summary>
    /// Velocity used by StartJump and re-applied during the sustain window; it is reset to
    /// m_JumpForce on each frame outside that window.
    /// </summary>
    private float _force;
    [SerializeField] private float m_JumpSustainDuration;
    [SerializeField] private float _doubleJumpSustainDuration;
    /// <summary>
    /// Set by TryJump for ground and fuelled midair jumps; bounce and coyote jumps keep whatever
    /// value it already has.
    /// </summary>
    private float _sustainDuration;
    [SerializeField] private float m_DoubleJumpResetDistance;
    [SerializeField] private float m_PreJumpGracePeriod;
    [SerializeField] private float m_PostFallGracePeriod;
    [SerializeField] private float m_PostLandSpeedChainPeriod;
    
    private float m_LandTime;
    private float m_PreJumpTime;
    /// <summary>
    /// Refreshed on every grounded frame without clouds, so it marks the last time the player stood
    /// on ground; StartCoyoteTime can push it into the future.
    /// </summary>
    private float m_PostFallTime;
    
    [SerializeField] protected Transform m_GroundCheck;
    [SerializeField] protected Transform m_CeilingCheck;
    [SerializeField] protected LayerMask m_GroundLayers;
    [SerializeField] protected SpriteRenderer m_Sprite;
    [SerializeField] protected bool m_Grounded;
    [SerializeField] protected bool m_GroundedLastFrame;
    [SerializeField] protected bool m_CanDoubleJump;
    [SerializeField] protected bool _preJumping;
    [SerializeField] protected bool _bounceLock;
    private bool _indicatorConditionsMet;
    
    /// <summary>
    /// Writing 0 closes the sustain window, because Time.time then exceeds 0 plus the sustain
    /// duration.
    /// </summary>
    private float m_JumpStartTime;
    private bool _wasJumpingLastFrame;

    [SerializeField] private List<BounceCloud> _Clouds = new List<BounceCloud>();

    [SerializeField] private ParticleSystem[] _jumpParticles;
    private Gravity grav;
    private Movement mvmt;
    private Health health;
    [SerializeField] private List<PlayerTrigger> _triggersPreventingJump = new List<PlayerTrigger>();

    public float GravMultiplier => m_GravMultiplier;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        grav = GetComponent<Gravity>();
        mvmt = GetComponent<Movement>();
        health = GetComponent<Health>();
    }

    // Update is called once per frame
    void Update()
    {
        CheckGrounded();
        CheckIndicator();

        // A cloud bounce launches with _bounceForce, notifies each cloud, drops any buffered jump
        // and sets _bounceLock to block midair jumps until release. The early return also skips
        // the m_GroundedLastFrame update.
        if (m_Grounded && _Clouds.Count > 0)
        {
            _force = _bounceForce;
            StartJump();

            foreach (BounceCloud cloud in _Clouds)
            {
                cloud.OnJump();
            }

            _preJumping = false;
            m_PreJumpTime = 0;
            _bounceLock = true;
            return;
        }

        if (U.GetButtonDown(ButtonType.JUMP) && !JumpPrevented())
        {
            TryJump();
        }

        if (!U.GetButton(ButtonType.JUMP) || grav.IsHovering)
        {
            m_JumpStartTime = 0;
        }

        // Example: a jump started at 10.0 s with a 0.2 s sustain re-applies _force on each held
        // frame until 10.2 s.
        if (Time.time < m_JumpStartTime + _sustainDuration)
        {
            if (U.GetButton(ButtonType.JUMP))
            {
                // A ground-layer collider within 0.05 units of the ceiling check closes the window
                // early.
                if (Physics2D.OverlapCircle(m_CeilingCheck.position, 0.05f, m_GroundLayers))
                {
                    m_JumpStartTime = 0;
                }
                else
                {
                    grav.SetVelocity(_force);
                    _wasJumpingLastFrame = true;
                }
            }
        }
        else
        {
            // On the first frame after the window closes, _force is applied once more unless
            // hovering, and then the flag clears.
            if (_wasJumpingLastFrame)
            {
                if (!grav.IsHovering)
                {
                    grav.SetVelocity(_force);
                }
                
                _wasJumpingLastFrame = false;
            }

            _force = m_JumpForce;
        }

        // Both flags are consumed, so a buffered press fires only once when a double jump becomes
        // available.
        if (_preJumping && m_CanDoubleJump)
        {
            _preJumping = false;
            m_CanDoubleJump = false;
            StartJump();
        }

        if (m_Grounded && grav.Freeze)
        {
            m_CanDoubleJump = false;
        }

        if (m_Grounded && !m_GroundedLastFrame)
        {
            m_LandTime = Time.time;
        }
        
        if (m_Grounded && Time.time > m_LandTime + m_PostLandSpeedChainPeriod)
        {
            mvmt.ResetMaxSpeed();
        }
        
        m_GroundedLastFrame = m_Grounded;

        if (_bounceLock && U.GetButtonUp(ButtonType.JUMP))
        {
            _bounceLock = false;
        }
    }

    private void CheckIndicator()
    {
        _indicatorConditionsMet = m_CanDoubleJump;
    }

    /// <summary>
    /// Called on a landing frame. A press buffered within m_PreJumpGracePeriod turns into a jump;
    /// with a 0.15 s grace, a press at 4.9 s followed by a landing at 5.0 s jumps.
    /// </summary>
    private void OnLand()
    {
        if (Time.time < m_PreJumpTime + m_PreJumpGracePeriod)
        {
            StartJump();
        }
    }

    /// <summary>
    /// Options are tried in order: no jump while hanging, a ground jump, nothing while
    /// bounce-locked, a fuel-restoring jump when ground lies within m_DoubleJumpResetDistance, a
    /// coyote jump, and then a midair jump that spends one fuel. If all of these fail, the press is
    /// buffered with its time.
    /// </summary>
    protected virtual void TryJump()
    {
        if (grav.Hanging)
        {
            return;
        }
        
        if (m_Grounded)
        {
            _force = m_JumpForce;
            _sustainDuration = m_JumpSustainDuration;
            StartJump();
            return;
        }

        if (_bounceLock)
        {
            return;
        }

        if (grav.CheckGroundAtDistance(m_DoubleJumpResetDistance))
        {
            health.ResetFuel();
            _force = m_JumpForce;
            _sustainDuration = m_JumpSustainDuration;
            StartJump();
            return;
        }

        if (Time.time < m_PostFallTime + m_PostFallGracePeriod)
        {
            StartJump();
            return;
        }
        
        if (health.ChangeFuelWithCheck(-1))
        {
            _force = _doubleJumpForce;
            _sustainDuration = _doubleJumpSustainDuration;
            // Passing true keeps StartJump from changing fuel a second time after
            // ChangeFuelWithCheck has already succeeded.
            StartJump(true);
            m_CanDoubleJump = false;
            return;
        }

        _preJumping = true;
        m_PreJumpTime = Time.time;
    }

    public virtual void StartTransitionJump()
    {
        _preJumping = false;
        grav.SetVelocity(22);
        m_JumpStartTime = 0;
    }

    /// <summary>
    /// Acts only when the vertical velocity is at or below _absorbBounceForce; it then sets that
    /// velocity and restores the double jump.
    /// </summary>
    public virtual void TryAbsorbBounce()
    {
        if (grav.Velocity > _absorbBounceForce)
        {
            return;
        }
        
        m_CanDoubleJump = true;
        _preJumping = false;
        grav.SetVelocity(_absorbBounceForce);
    }

    public virtual void StartJump(bool midair = false)
    {
        // Ground-started jumps spend fuel here, and the result of the change is ignored.
        if (!midair)
        {
            health.ChangeFuelWithCheck(-1);   
        }
        
        _jumpParticles.Play();
        
        _preJumping = false;
        grav.SetVelocity(_force);
        m_JumpStartTime = Time.time;
        mvmt.Anim.SetTrigger("Jump");
        GameManager.instance.SFXManager.PlayEffect(
            midair ? SFXType.MidAirJump : SFXType.Jump
        );
    }

    protected virtual void CheckGrounded()
    {
        m_Grounded = grav.Grounded && !grav.Hanging;
        
        // A landing within 0.25 s of a jump start does not run OnLand.
        if (m_Grounded && !m_GroundedLastFrame && Time.time > m_JumpStartTime + 0.25f)
        {
            OnLand();
        }

        if (m_Grounded && _Clouds.Count <= 0)
        {
            m_PostFallTime = Time.time;
        }
    }

    public void AllowDoubleJump()
    {
        m_CanDoubleJump = true;
    }

    /// <summary>
    /// Besides closing the window, this stops the one-frame trailing velocity that Update would
    /// otherwise apply.
    /// </summary>
    public void CancelJump()
    {
        m_JumpStartTime = 0;
        _wasJumpingLastFrame = false;
    }

    public void Stomp()
    {
        m_JumpStartTime = 0;
        grav.SetVelocity(0);
    }

    /// <summary>
    /// Duplicates are ignored; while any trigger is registered, new presses are blocked in Update.
    /// </summary>
    public void RegisterTriggerPreventingJump(PlayerTrigger toRegister)
    {
        if (!_triggersPreventingJump.Contains(toRegister))
        {
            _triggersPreventingJump.Add(toRegister);
        }
    }

    public void DeregisterTriggerPreventingJump(PlayerTrigger toDeregister)
    {
        if (_triggersPreventingJump.Contains(toDeregister))
        {
            _triggersPreventingJump.Remove(toDeregister);
        }
    }

    private bool JumpPrevented()
    {
        return _triggersPreventingJump.Count > 0;
    }

    /// <summary>
    /// Example: with bonusTime 0.2 and a 0.1 s grace, a midair press up to 0.3 s later still counts
    /// as a coyote jump.
    /// </summary>
    public void StartCoyoteTime(float bonusTime = 0)
    {
        m_PostFallTime = Time.time + bonusTime;
    }

    public void ResetLandTime()
    {
        m_LandTime = Time.time;
    }

    /// <summary>
    /// Returns false for a cloud that is already registered.
    /// </summary>
    public bool AddCloud(BounceCloud cloud)
    {
        if (_Clouds.Contains(cloud))
        {
            return false;
        }

        _Clouds.Add(cloud);
        return true;
    }
    
    public bool RemoveCloud(BounceCloud cloud)
    {
        if (!_Clouds.Contains(cloud))
        {
            return false;
        }

        _Clouds.Remove(cloud);
        return true;
    }
}
