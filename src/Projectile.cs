using UnityEngine;

/// <summary>
/// Flies in a straight line; is destroyed on walls, and damages the first enemy hitbox it touches
/// or, when fired by an enemy, the player.
/// </summary>
public class Projectile : MonoBehaviour
{
    //Units per second
    [SerializeField]
    private float _speed;

    [SerializeField]
    private int _damage;

    //Fired by an enemy: hurts the player instead of enemies
    [SerializeField]
    private bool _enemyProjectile;

    //The radius checked for hits
    [SerializeField]
    private float _radius;

    //What destroys this projectile
    [SerializeField]
    private LayerMask _wallLayers;

    //What this projectile hits: enemy hitboxes, or the player for an enemy projectile
    [SerializeField]
    private LayerMask _targetLayers;

    //The unit direction of flight
    private Vector2 _direction;

    /// <summary>
    /// Sets the direction of flight
    /// </summary>
    public void SetDirection(Vector2 dir)
    {
        _direction = dir.normalized;
    }

    private void Update()
    {
        transform.position += (Vector3)(_direction * (_speed * Time.deltaTime));
        var sfx = GameManager.instance.SFXManager;

        if (Physics2D.OverlapCircle(transform.position, _radius, _wallLayers))
        {
            sfx.PlayEffect(SFXType.AttackHitWall);
            Destroy(gameObject);
            return;
        }

        var hit = Physics2D.OverlapCircle(transform.position, _radius, _targetLayers);
        if (!hit)
            return;

        if (_enemyProjectile)
        {
            Gravity.instance.Health.TakeDamage(_damage, Health.DamageSource.Enemy, transform.position);
            Destroy(gameObject);
            return;
        }

        var hitbox = hit.GetComponent<EnemyHitbox>();
        if (hitbox == null)
            return;
        hitbox.TakeDamage(_damage + GameManager.instance.BonusDamage, Mathf.Sign(_direction.x), true);
        sfx.PlayEffect(SFXType.AttackHitEnemy);
        Destroy(gameObject);
    }
}
