using UnityEngine;

/// <summary>
/// A boss's health: its parts flash their hurt sprites when hit, and once killed the boss is recorded
/// and stays gone.
/// </summary>
public class BossAI : MonoBehaviour
{
    //Hits before death
    [SerializeField]
    private int _health;

    //The renderers that show the hurt sprite when hit
    [SerializeField]
    private BossPart[] _parts;

    //How long the hurt sprites show
    [SerializeField]
    private float _hurtTime;

    //When the hurt sprites go back to the regular ones
    private float _hurtUntil;
    private bool _hurt;

    private void Start()
    {
        //A boss killed before stays dead
        if (GameManager.instance.CheckBoss())
            Destroy(gameObject);
    }

    private void Update()
    {
        if (_hurt && Time.time > _hurtUntil)
        {
            _hurt = false;
            SetSprites(false);
        }
    }

    /// <summary>
    /// Damages the boss, showing the hurt sprites for <see cref="_hurtTime"/>, and kills it at zero health
    /// </summary>
    public void TakeDamage(int damage)
    {
        //Already dead this frame
        if (_health <= 0)
            return;

        _health -= damage;
        _hurt = true;
        _hurtUntil = Time.time + _hurtTime;
        SetSprites(true);

        if (_health > 0)
            return;

        GameManager.instance.KilledBoss();
        Destroy(gameObject);
    }

    private void SetSprites(bool hurt)
    {
        foreach (var part in _parts)
        {
            part.Renderer.sprite = hurt ? part.HurtSprite : part.RegularSprite;
        }
    }
}
