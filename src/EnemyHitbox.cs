using UnityEngine;

/// <summary>
/// This is a catch all script for placing hitboxes on enemies.  This includes things like spikes and bridges.
/// </summary>
public class EnemyHitbox : MonoBehaviour
{
    //The layer to take damage from (spikes etc.)
    [SerializeField]
    private LayerMask _obstacleLayers;

    //Damage from the obstacle before i frames
    [SerializeField]
    private int _obstacleDamage;

    //I frames
    [SerializeField]
    private float _obstacleIFrames;

    //When timeObstacleDamaged was last set. Used for i frames
    private float _timeObstacleDamaged;

    //The box collider (if there is one).  Used for spikes.
    private BoxCollider2D _box;

    //The enemy AI component this is attached to (if any)
    [SerializeField]
    private EnemyAI _ai;

    //The Boss AI this was connected to
    [SerializeField]
    private BossAI _bossAI;

    private void Start(){
        if(_ai == null){
            // An explicitly assigned EnemyAI wins; otherwise the nearest one up the hierarchy is
            // used, which may still be null.
            _ai = GetComponentInParent<EnemyAI>();
        }
        //Cache for taking obstace damage
        _box = GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// Currently only checks for spikes but could be modified to be other hitbox obstacles
    /// 
    /// When spikes are hit, <see cref="TakeDamage(int, float, bool)"/> is passed -<see cref="Transform.lossyScale.x"/>
    /// </summary>
    void Update()
    {
        // The overlap box uses the collider's size but the transform's position, so any collider
        // offset is ignored. Damage repeats at most once per _obstacleIFrames seconds while the
        // overlap holds.
        if(_box && Time.time > _timeObstacleDamaged + _obstacleIFrames && Physics2D.OverlapBox(transform.position, _box.size, transform.eulerAngles.z, _obstacleLayers)){

            _timeObstacleDamaged = Time.time;
            // The damage direction is the opposite of this object's world x scale, so a sprite
            // facing right (scale +1) is knocked left (-1). Hitstop and drops are always off for
            // obstacle damage.
            TakeDamage(_obstacleDamage, -transform.lossyScale.x,false,false);
        }
    }

    /// <summary>
    /// Damage <see cref="_ai"/> or <see cref="_bossAI"/>
    /// </summary>
    /// <param name="damage"> How much damage</param>
    /// <param name="direction">The direction of the damage dealt (used for knock back)</param>
    /// <param name="hitstop">Should hitstop be applied (no effect on boss)</param>
    /// <param name="drops">Should the enemy drop orbs on death.  Used for spikes to suppress drops</param>
    public void TakeDamage(int damage, float direction, bool hitstop, bool drops = true){
        //Damage the enemy AI
        if(_ai != null){
            _ai.Attacked(damage, direction, hitstop, drops);
        }
        //Damage the boss AI
        if(_bossAI != null){
            // Both AIs are damaged if both are set; the boss ignores direction, hitstop and drops.
            _bossAI.TakeDamage(damage);
        }
    }

    /// <summary>
    /// Returns the enemy AI (if any) that this hitbox was attached to
    /// </summary>
    public EnemyAI getAI(){
        return _ai;
    }

        /// <summary>
    /// Returns the boss AI (if any) that this hitbox was attached to
    /// </summary>
    public BossAI getBossAI(){
        return _bossAI;
    }
}
