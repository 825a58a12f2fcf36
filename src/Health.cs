/*
 * Keeps the player's health and fuel as integers and shows each as a sprite bar whose width is
 * half the value. TakeDamage filters hits through death, invulnerability frames and the invuln
 * flag. It then triggers hitstop, sounds and, for enemies, Gravity knockback, before lowering
 * health through SetHealth. Gravity refills fuel on landing and spends it on hover through
 * ChangeFuelWithCheck.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Health : MonoBehaviour
{
    [SerializeField] private int _baseHealth;
    /// <summary>
    /// Set from _baseHealth by Init; IncreaseHealth raises it by one at a time, up to 6.
    /// </summary>
    private int _maxHealth;
    [SerializeField] private int _currentHealth;

    private float _timeDamaged;
    [SerializeField] private float _iFrameTime;

    [SerializeField] private int _maxFuel;
    /// <summary>
    /// Starts at 0 and is filled by ResetFuel in Start.
    /// </summary>
    private int _currentFuel;
    
    private Gravity _gravity;
    private DeathCheck _deathCheck;
    private Movement _movement;
    
    [SerializeField] private ParticleSystem[] _hurtParticles;
    
    [SerializeField] private float _damagePause;
    [SerializeField] private float _damageTimeScale;
    private float _timePaused;
    private bool _damagePaused;

    private bool _invuln;
    
    [SerializeField] private SpriteRenderer _healthBar;
    [SerializeField] private SpriteRenderer _fuelBar;
    [SerializeField] private SpriteRenderer _healthBG;
    [SerializeField] private SpriteRenderer _fuelBG;
    
    private Animator _anim;

    private GameManager _gameManager;
    private SFXManager _sfx;
    
    private void Start()
    {
        _deathCheck = GetComponent<DeathCheck>();
        _gravity = GetComponent<Gravity>();
        _movement = GetComponent<Movement>();
        _anim = GetComponentInChildren<Animator>();
        
        _gameManager = GameManager.instance;
        _sfx = _gameManager.SFXManager;
        
        // Init must run before SetHealth, because _maxHealth stays 0 until then.
        ResetFuel();
        Init();
        SetHealth(_maxHealth);
    }

    public bool TakeDamage(int damage, DamageSource damageSource, Vector3 damagePosition)
    {
        // Returns false, meaning no death, for an already-dead player or a hit within the
        // invulnerability window.
        if(_currentHealth <= 0) return false;
        if (Time.time < _timeDamaged + _iFrameTime || _invuln) return false;
        
        _gameManager.HitstopManager.PlayerHitstop();
        _gameManager.TakeDamage();
        
        _hurtParticles.Play();
        _timeDamaged = Time.time;
        
        _sfx.PlayEffect(SFXType.TakeDamageCommon);
        switch (damageSource)
        {
            case DamageSource.Obstacle:
                _sfx.PlayEffect(SFXType.TakeDamageObstacle);
                break;
            
            case DamageSource.Enemy:
                _sfx.PlayEffect(SFXType.TakeDamageEnemy);
                _gravity.StartKnockBack(Mathf.Sign(damagePosition.x - transform.position.x));
                _anim.SetTrigger("Damage");
                break;
            
            default:
                throw new ArgumentOutOfRangeException(nameof(damageSource), damageSource, null);
        }
        
        SetHealth(_currentHealth - damage);
        bool die = _currentHealth <= 0;
        
        // Only enemy deaths call DeathCheck here; for obstacle damage the caller acts on the
        // returned value.
        if (die && damageSource == DamageSource.Enemy) _deathCheck.Die(true);
        
        return die;
    }

    public void ResetHealth()
    {
        SetHealth(_maxHealth);
    }

    public bool FullHealth()
    {
        return _currentHealth >= _maxHealth;
    }
    
    public void ChangeHealth(int difference)
    {
        SetHealth(_currentHealth + difference);
    }
    
    public void SetHealth(int health)
    {
        // Any drop in health, from any caller, restarts invulnerability and calls Movement's
        // GiveControlToPlayer(0).
        bool damaged = health < _currentHealth;
        
        _currentHealth = health;
        SetUI();

        if (damaged)
        {
            if(_movement)
                _movement.GiveControlToPlayer(0);
            _timeDamaged = Time.time;
        }
    }

    public void SetInvulv(bool b)
    {
        _invuln = b;
    }

    public bool GetInvulv()
    {
        return _invuln;
    }
    
    public void Init()
    {
        _maxHealth = _baseHealth;
        SetUI();
    }

    public void SetUI()
    {
        // Bars are value/2 wide and 0.5 tall; e.g. 3 health gives width 1.5.
        _healthBar.size = (Vector2.up + Vector2.right * _currentHealth)/2;
        _healthBG.size = (Vector2.up + Vector2.right * _maxHealth)/2;
        
        _fuelBar.size = (Vector2.up + Vector2.right * _currentFuel)/2;
        _fuelBG.size = (Vector2.up + Vector2.right * _maxFuel)/2;
    }

    public void ResetFuel()
    {
        if (_currentFuel >= _maxFuel)
        {
            return;
        }
        
        _currentFuel = _maxFuel;
        SetUI();
    }

    public bool ChangeFuelWithCheck(int difference)
    {
        // Only an empty tank fails. With 1 fuel, -1 succeeds and leaves 0, and the next call
        // returns false.
        if (_currentFuel <= 0) return false;
        _currentFuel += difference;
        _currentFuel = Mathf.Min(_currentFuel, _maxFuel);
        SetUI();
        return true;
    }

    
    public void IncreaseFuel()
    {
        // Max fuel rises to at most 3, then the tank is refilled.
        if (_maxFuel < 3) _maxFuel++;
        ResetFuel();
    }

    public void IncreaseHealth()
    {
        if (_maxHealth < 6) _maxHealth++;
        ResetHealth();
    }
    
    public enum DamageSource
    {
        Obstacle,
        Enemy
    }
}
