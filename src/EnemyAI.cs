using UnityEngine;

/// <summary>
/// An enemy's health: takes hits from its hitboxes, is knocked back through its EnemyWander, and on
/// death records the kill, plays its death sound, leaves its drop and is destroyed.
/// </summary>
public class EnemyAI : MonoBehaviour
{
    //Hits before death
    [SerializeField]
    private int _health;

    //How long a knock back stops this enemy firing
    [SerializeField]
    private float _knockBackTime;

    //Spawned where this enemy dies (if drops are allowed)
    [SerializeField]
    private GameObject _drop;

    //The wander behaviour that carries the knock back (if any)
    private EnemyWander _wander;

    //When this enemy was last knocked back
    private float _timeKnockedBack = float.NegativeInfinity;

    private void Awake()
    {
        _wander = GetComponent<EnemyWander>();
    }

    /// <summary>
    /// Damages this enemy, knocking it back in <paramref name="direction"/>, and kills it at zero health
    /// </summary>
    /// <param name="damage">How much damage</param>
    /// <param name="direction">The direction of the knock back -x = left +x = right</param>
    /// <param name="hitstop">Should enemy hitstop be applied</param>
    /// <param name="drops">Should <see cref="_drop"/> be spawned on death</param>
    public void Attacked(int damage, float direction, bool hitstop, bool drops)
    {
        //Already dead this frame
        if (_health <= 0)
            return;

        _health -= damage;
        var gm = GameManager.instance;
        if (hitstop)
            gm.HitstopManager.EnemyHitstop();

        _timeKnockedBack = Time.time;
        if (_wander != null)
            _wander.KnockBack(direction);

        if (_health > 0)
            return;

        gm.DoKill();
        gm.SFXManager.PlayEffect(SFXType.EnemyDeath);
        if (drops && _drop != null)
        {
            //The drop belongs to the room, as this enemy does
            var drop = Instantiate(_drop, transform.position, Quaternion.identity);
            drop.transform.parent = transform.parent;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Alive and not in the middle of a knock back
    /// </summary>
    public bool CanFire()
    {
        return _health > 0 && Time.time > _timeKnockedBack + _knockBackTime;
    }
}
