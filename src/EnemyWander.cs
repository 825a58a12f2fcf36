using UnityEngine;

//Require a rigibody to access "rb"
[RequireComponent(typeof(Rigidbody2D))]
public class EnemyWander : MonoBehaviour
{
    //The speed of the animation
    [SerializeField]
    private float m_Speed;

    /// <summary>
    /// Flip on awake?  Good for some enemies like the turtle
    /// </summary>
    [SerializeField]
    bool _flipOnAwake;

    //The sprite
    [SerializeField]
    private Transform m_Sprite;

    //Low wall check
    [SerializeField]
    private Transform m_WallLowCheck;
    //High wall check
    [SerializeField]
    private Transform m_WallHighCheck;

    //General ground check
    [SerializeField]
    private Transform m_GroundCheck;

    //Rear ground check.  Used for Hover Boost but good as a last in wall check useful for platforms :)
    [SerializeField]
    private Transform m_RearGroundCheck;

    //Whats a wall
    [SerializeField]
    private LayerMask m_Walls;

    //What's regular ground
    [SerializeField]
    private LayerMask m_Grounds;

    //Does this enemy flip on encountering a cliffface
    [SerializeField]
    private bool m_FlipsOnCliffs;

    //The amount of knock back to be applied
    [SerializeField]
    private float m_KnockBackAmount;

    //How much vertical velocty to cancel (if any)
    [SerializeField]
    private float m_KnockUpAmount;

    /// <summary>
    /// If negative this is the same as flipping the sprite's x scale negative
    /// </summary>
    private float m_SpeedScale;

    //A cache for flip checks
    [SerializeField]
    private bool m_MovingLeft;

    /// <summary>
    /// Should this enemy always face player?
    /// </summary>
    [SerializeField]
    bool _facePlayer;

    /// <summary>
    /// If set to true, this enemy will turn to start chasing the player once the player enters the <see cref="_facePlayerZone"/> (if there is one)
    /// </summary>
    [SerializeField]
    bool _pursueAfterPlayerEncountered;

    /// <summary>
    /// A zone for detecting when the player has encountered this enemy.
    /// </summary>
    [SerializeField]
    BoxCollider2D _facePlayerZone;

    /// <summary>
    /// Is this enemy going to fly and pursue the player vertically as well as horizontally?
    /// </summary>
    [SerializeField]
    bool _pursuePlayerVertically;

    /// <summary>
    /// Which way is this enemy currently heading.  Required for vertical flight.
    /// </summary>
    [SerializeField]
    Vector2 _movingDirection;
    
    /// <summary>
    /// How quickly this enemy changes direction for vertical flight 
    /// </summary>
    [SerializeField]
    float _turnRatio;

    /// <summary>
    /// If set to true, movement acceleration is applied.  If set to false a constant velocity will be applied.
    /// </summary>
    [SerializeField]
    bool _momentum;

    /// <summary>
    /// Max speed of this enemy
    /// </summary>
    [SerializeField]
    float _maxSpeed;

    /// <summary>
    /// How often will this enemy stray. Used for vertical only enemies
    /// </summary>
    [SerializeField]
    float _chanceToStray;

    /// <summary>
    /// How often will this enemy stop straying.  If _chanceToStray is set to 0 this will have no effect
    /// </summary>
    [SerializeField]
    float _chanceToStopStray;

    /// <summary>
    /// Is this enemy straying?  Used for vertical only enemies
    /// </summary>
    [SerializeField]
    bool _straying;

    /// <summary>
    /// Distance before this enemy flies in the opposite direction to the player.
    /// </summary>
    [SerializeField]
    float _fleeDistance;

    /// <summary>
    /// How far away from the player does this enemy have travel before re-engaging. Used to avoid "cueing up" infinately and harmlessly.
    /// </summary>
    [SerializeField]
    float _reEngageDistance;

    /// <summary>
    /// Speed controlled by animaton events
    /// </summary>
    private float _animationSpeed;

    //Has this enemy been initialised.  Used to decide to try a spawn event etc.
    private bool _initialised;

    //Is this enemy fleeing the player?
    private bool _flee;

    //Is the wander behaviour paused?
    private bool m_Pause = true;

    /// <summary>
    /// How much to carry momentum on a stop event.  Used for vertically flying enemies
    /// </summary>
    [SerializeField]
    float _carryXMomentumOnStop;

    /// <summary>
    /// How much to carry momentum on a stop event.  Used for vertically flying enemies
    /// </summary>
    [SerializeField]
    float _carryYMomentumOnStop;

    /// <summary>
    /// The enemies rigidbody (if none is placed it will cache on init)
    /// </summary>
    [SerializeField]
    Rigidbody2D rb;

    //The player
    private Transform _player;

    void Start()
    {
        //cache rigibody if not preset
        if(rb == null){
            rb = GetComponent<Rigidbody2D>();
        }
        m_SpeedScale = 1;
        //Cache for speed
        _player = Gravity.instance.transform;

        if(_flipOnAwake){
            Flip(true);
        }

    }

    /// <summary>
    /// Update the enemies position immediate change (flipping, stopping)
    /// </summary>
    void Update()
    {
        //If we are paused just move by the animation speed and return
        if (m_Pause){
            // While paused, horizontal motion comes only from _animationSpeed (animation events or
            // a partial stop's carried speed), and vertical velocity is kept so gravity still applies.
            rb.velocity = new Vector3(_animationSpeed, rb.velocity.y);
            return;
        }

        //Do we need to determine idle flipping
        if(_flee){
            //Check if we have gotten far enough away from the player
            if(Vector3.Distance(transform.position, _player.transform.position) > _reEngageDistance){
                // Fleeing is hysteresis: it starts inside _fleeDistance and only ends beyond
                // _reEngageDistance, so the re-engage distance should exceed the flee distance to
                // avoid toggling every frame.
                _flee = false;
            }
        }
        else if(Vector3.Distance(transform.position, _player.transform.position) < _fleeDistance){
            _flee = true;
        }

        //Check to cancel the stray
        if(_straying && Random.value * Time.deltaTime * 100 < _chanceToStopStray){
            _straying = false;
        }
        //Check to start the stray
        if(!_straying && Random.value * Time.deltaTime * 100 < _chanceToStray){
            _straying = true;
        }

        //Flip on wall detection
        if (Physics2D.OverlapArea(m_WallLowCheck.position, m_WallHighCheck.position, m_Walls))
            Flip(true, true);

        //Flip on cliff detection
        if ((m_RearGroundCheck == null || Physics2D.OverlapCircle(m_RearGroundCheck.position, 0.01f, m_Grounds))
            && m_GroundCheck != null && m_FlipsOnCliffs && !Physics2D.OverlapCircle(m_GroundCheck.position, 0.01f, m_Grounds))
            Flip(true);

        //Check if we always face player direction
        if (_facePlayer && !_pursuePlayerVertically)
        {
            //If there is no face player zone or the player is in it then face the player
            if (_facePlayerZone == null || _player.position.IsInAABB(_facePlayerZone))
            {
                CheckSetFacing();
            }
        }


        //Do we have free movement here
        if (_pursuePlayerVertically)
        {
            //Regardless of facing player we always need to check this
            CheckFreeFacing();
            // Straying cuts the turn rate to an eighth, so the flyer drifts off course instead of
            // homing straight in.
            _movingDirection = Vector3.Slerp(_movingDirection, GetPlayerDirection(), Time.deltaTime * _turnRatio * (_straying ? 0.125f : 1));

            if (_momentum)
            {
                //Move with Momentum
                rb.AddForce(_movingDirection * m_Speed);
                // AddForce is applied every Update rather than per physics step, so the speed cap
                // is what bounds acceleration.
                if (rb.velocity.magnitude > _maxSpeed)
                {
                    rb.velocity = _movingDirection.normalized * _maxSpeed;
                }
            }
            else
            {
                //Move
                rb.velocity = _movingDirection.normalized * m_Speed;
            }

        }
        else
        {
            if (_momentum)
            {
                //Move with Momentum
                rb.AddForce(new Vector2(m_Speed * m_SpeedScale * Time.deltaTime, 0));
                if (rb.velocity.x > _maxSpeed)
                {
                    rb.velocity = new Vector2(_maxSpeed, rb.velocity.y);
                }
                if (rb.velocity.x < -_maxSpeed)
                {
                    rb.velocity = new Vector2(-_maxSpeed, rb.velocity.y);
                }
            }
            else
            {
                //Move
                rb.velocity = new Vector3(m_Speed * m_SpeedScale, rb.velocity.y);
            }
        }
    }

    /// <summary>
    /// Sets the facing of this enemy to the player
    /// </summary>
    public void CheckFacing()
    {
        if (_pursuePlayerVertically)
        {
            CheckFreeFacing();
        }
        else
        {
            CheckSetFacing();
        }
    }

    /// <summary>
    /// Sets the facing of this enemy horizontally to the player.
    /// </summary>
    private void CheckSetFacing()
    {
        //If the player is the wrong side then flip
        var selfX = transform.position.x;
        var playerX = _player.position.x;
        //The player is to the left of this enemy while going right
        if (MovingLeft() && playerX > selfX)
        {
            Flip(false);
        }
        //Player is to the right while going left
        else if (!MovingLeft() && playerX < selfX)
        {
            Flip(false);
        }
    }

    /// <summary>
    /// Checks if this enemy is grounded
    /// </summary>
    /// <returns> true on ground detection <see cref="m_GroundCheck"/> or <see cref="m_RearGroundCheck"/> (can be null)</returns>
    public bool Grounded()
    {
        return Physics2D.OverlapCircle(m_GroundCheck.position, 0.01f, m_Grounds) ||
        m_RearGroundCheck != null && Physics2D.OverlapCircle(m_RearGroundCheck.position, 0.01f, m_Grounds);
    }

    /// <summary>
    /// Check to update the sprite direction according to the velocity essentially
    /// </summary>
    private void CheckFreeFacing()
    {
        //If we are moving left and not flipped then flipp
        if (_movingDirection.x < 0 && m_Sprite.localScale.x > 0)
        {
            Flip(false);
        }
        //If we are moving right and not flipped then flip
        else if (_movingDirection.x > 0 && m_Sprite.localScale.x < 0)
        {
            Flip(false);
        }
    }

    /// <summary>
    /// Returns the vector towards the player with a magnitude similar to the enemies current speed.
    /// </summary>
    private Vector3 GetPlayerDirection()
    {
        // Speed is at least 1, so a zero _movingDirection still yields a unit vector toward the
        // player.
        var speed = Mathf.Max(_movingDirection.magnitude, 1);
        var direction = _player.position - transform.position;
        if (_flee)
        {
            direction = -direction;
        }

        return direction.normalized * speed;
    }

    /// <summary>
    /// Checks if this enemy is moving left or right.  Native behaviour is via <see cref="m_Speed"/> x position.
    /// Vertical behaviour is via x value of <see cref="_movingDirection"/>
    /// </summary>
    private bool MovingLeft()
    {
        if (!_pursuePlayerVertically)
        {
            // m_SpeedScale is always +1 or -1, flipped by Flip, so its product with m_Speed gives
            // the facing.
            return m_Speed * m_SpeedScale < 0;
        }
        else
        {
            return _movingDirection.x < 0;
        }
    }

    /// <summary>
    /// Flips this enemy towards the player
    /// </summary>
    /// <param name="immediateStop">Immediately halt velocity</param>
    /// <param name="wallFlip">Should the <see cref="_movingDirection"/> be flipped. Used for vertical pursuers</param>
    private void Flip(bool immediateStop, bool wallFlip = false)
    {
        //The enemy stop for their flip animation
        if (immediateStop)
        {
            rb.velocity = new Vector3(0.0f, rb.velocity.y);
        }

        // Every Flip toggles facing; callers must only flip when a turn is wanted, or the enemy
        // ends facing the wrong way.
        m_SpeedScale *= -1;
        m_MovingLeft = !m_MovingLeft;

        //If this is a pursuer then invert the horizontal direction
        if (wallFlip == true)
        {
            _movingDirection.x = -_movingDirection.x;
        }


        var tempScale = m_SpeedScale;
        //If we are pursing vertically we need to adjust speed to the headed direction
        if (_pursuePlayerVertically)
        {
            // For vertical pursuers the sprite follows the heading, not m_SpeedScale. Sign of 0 is
            // 1, so a zero heading faces right.
            tempScale = Mathf.Sign(_movingDirection.x);
        }
        //Rotate to face
        m_Sprite.localScale = new Vector3(tempScale, 1, 1);
    }

    /// <summary>
    /// Pauses this enemies movement
    /// </summary>
    /// <remarks>Is public so it can be used by animation events</remarks>
    /// <param name="fullStop">Does this enemy stop fully? Used as false to stop within one Flap of a Vertical Flyer</param>
    public void StopWanderBehavior(bool fullStop)
    {
        //If we are supposed to always face the player set the initial facing to player
        _facePlayer = _facePlayer || _pursueAfterPlayerEncountered;

        var currentVelocity = rb.velocity;
        // A partial stop keeps a fraction of momentum, e.g. velocity (4, -2) with carries 0.5 and
        // 0 becomes (2, 0).
        currentVelocity = fullStop ? Vector3.zero : new Vector3(currentVelocity.x * _carryXMomentumOnStop, currentVelocity.y * _carryYMomentumOnStop);
        rb.velocity = currentVelocity;
        // The paused Update keeps the carried x speed until an animation event sets another.
        _animationSpeed = currentVelocity.x;
        m_Pause = true;
    }

    /// <summary>
    /// Sets this enemies velocity to the same value provided scaled to the sprite flip.
    /// </summary>
    /// <remarks>Is public so it can be used by animation events</remarks>
    /// <param name="speed">The speed - positive is right negative is left</param>
    public void SetRelativeSpeed(float speed)
    {
        // Speed is relative to facing: 3 while facing left (scale -1) gives -3.
        _animationSpeed = speed * m_SpeedScale;
    }

    /// <summary>
    /// Sets this enemies velocity to the same value provided scaled to the sprite flip and multiplied by the x distance between this and the player
    /// </summary>
    public void SetRelativeSpeedPlayerScaled(float speed)
    {
        _animationSpeed = speed * m_SpeedScale;
        // For example 2 with the player 5 units away horizontally gives 10 before facing is
        // applied.
        _animationSpeed *= Mathf.Abs(_player.position.x - transform.position.x);
    }

    /// <summary>
    /// Bounce off an object by the force provided
    /// </summary>
    public void Bounce(float force)
    {
        //We dont need the x velocity at this time but we do need y
        rb.velocity = new Vector2(rb.velocity.x, force);
    }

    /// <summary>
    /// Resumes this enemies wander behaviour if paused
    /// </summary>
    public void ResumWanderBehavior()
    {
        //At this stage we are "in" the scene and have therefor been initialised
        if (!_initialised)
        {
            _initialised = true;
            // The first resume launches along the serialized _movingDirection at full speed,
            // before it is recomputed toward the player.
            rb.velocity = _movingDirection.normalized * _maxSpeed;
        }

        //if this isnt here the calculated scale will be wrong
        SetRelativeSpeed(0);
        m_Pause = false;

        //Update the vertical vectors if this is a vertical pursuer
        _movingDirection = GetPlayerDirection();
        m_MovingLeft = _movingDirection.x < 0;
    }

    /// <summary>
    /// Knocks this enemy back in the given direction.
    /// </summary>
    /// <remakrks>Used to apply knock back forces to enemies taking damage</remakrks>
    /// <param name="direction">The direction -x = left +x = right</param>
    public void KnockBack(float direction)
    {
        m_Pause = true;
        //If we are facing the opposite direction then flip
        if (m_SpeedScale == direction)
        {
            Flip(true);
        }
        // Zeroing first makes the knock back the same size whatever the enemy was doing.
        rb.velocity = Vector2.zero;
        rb.AddForce(new Vector2(m_KnockBackAmount * direction, m_KnockUpAmount));
    }
}
