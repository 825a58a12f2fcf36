using System.Collections;
using UnityEngine;

/// <summary>
/// Sweeps the player's box from last frame's position against the hazard layers; a hazard hurts
/// and either kills fully or puts the player back at the last reset position.
/// </summary>
public class DeathCheck : MonoBehaviour
{
    [SerializeField] private LayerMask _hazardLayers;
    [SerializeField] private int _damage = 1;
    [SerializeField] private float _resetDelay = .5f;

    private Vector3 _resetPos;
    private Vector3 _lastPos;
    private Gravity _gravity;
    private Health _health;

    private void Start()
    {
        _gravity = GetComponent<Gravity>();
        _health = GetComponent<Health>();
        _lastPos = _resetPos = transform.position;
    }

    private void Update()
    {
        Vector3 pos = transform.position;
        GameManager gm = GameManager.instance;
        if (gm.m_Dead || gm.m_LevelTransitioning)
        {
            _lastPos = pos;
            return;
        }

        // A still player is checked where it stands; a moving one along the whole path since the
        // last frame, so fast moves cannot pass through thin hazards.
        Vector2 move = pos - _lastPos;
        Vector2 size = _gravity.HalfBounds * 2;
        Collider2D hazard = move == Vector2.zero
            ? Physics2D.OverlapBox(pos, size, 0, _hazardLayers)
            : Physics2D.BoxCast(_lastPos, size, 0, move, move.magnitude, _hazardLayers).collider;
        _lastPos = pos;

        if (hazard != null)
        {
            Die(_health.TakeDamage(_damage, Health.DamageSource.Obstacle, hazard.transform.position));
        }
    }

    public void Die(bool fullDeath)
    {
        GameManager.instance.Die(fullDeath);
        if (!fullDeath) StartCoroutine(ResetAfterPause());
    }

    private IEnumerator ResetAfterPause()
    {
        yield return new WaitForSeconds(_resetDelay);
        transform.position = _resetPos;
        InformOfTeleport(_resetPos);
        Gravity.instance.Reset();
        GameManager.instance.SetDead(false);
    }

    public void UpdateResetPos(Vector3 pos)
    {
        _resetPos = pos;
    }

    public void InformOfTeleport(Vector3 pos)
    {
        _lastPos = pos;
    }
}
