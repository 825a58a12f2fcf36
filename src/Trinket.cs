/*
 * A collectible that applies its rewards when the player touches it. Start counts it toward the
 * trinket total unless saving is ignored. If its id is already saved as collected, Start reapplies
 * the rewards silently and removes the object. A live pickup also plays effects, saves the id, may
 * set a checkpoint and starts the animation.
 */
using UnityEngine;

public class Trinket : PlayerTrigger
{
    public TrinketType trinketType;
    
    private bool triggered = false;
    private Animator _animator;
    private bool started;
    [SerializeField] private string _id;
    [SerializeField] private Ability[] _abilityToGrant;
    [SerializeField] private bool _increaseFuel;
    [SerializeField] private bool _increaseHealth;
    [SerializeField] private bool _healthPickup;
    [SerializeField] private bool _increaseFireRate;
    [SerializeField] private bool _increaseDamage;
    [SerializeField] private bool _endGame;
    [SerializeField] private GameObject[] _toTurnOn;
    [SerializeField] private GameObject[] _toDelete;
    [SerializeField] private ParticleSystem[] _particles;
    [SerializeField] private bool _setCheckPoint;
    [SerializeField] private bool _ignoreSaving;
    [SerializeField] private Gravity _gravity;
    private GameManager _gameManager;
    
    // Start is called before the first frame update
    void Start()
    {
        _gameManager = GameManager.instance;
        started = true;
        _animator = GetComponent<Animator>();
        if (!_ignoreSaving)
        {
            _gameManager.IncrementTrinketTotal();   
        }

        if (_gameManager.CollectedTrinkets.HasElement(_id))
        {
            Activate(true);
        }
    }

    protected override void OnPlayerEnter()
    {
        if (!triggered)
            Activate(false);
    }

    private void Activate(bool loaded)
    {
        foreach (Ability ability in _abilityToGrant)
        {
            _gameManager.UnlockAbility(ability);
        }
        
        // Any of the three stat upgrades unlocks the Upgrade achievement.
        if (_increaseDamage || _increaseHealth || _increaseFireRate)
        {
            _gameManager.AchievementManager.UnlockAchievement(Achievement.Upgrade);
        }

        if (_increaseFuel)
        {
            _gravity.Health.IncreaseFuel();
        }
        
        if (_increaseHealth)
        {
            _gravity.Health.IncreaseHealth();
        }
        
        if (_increaseFireRate)
        {
            _gameManager.PlayerIntervalFire.IncreaseFireRate();
        }
        
        if (_increaseDamage)
        {
            _gameManager.IncreaseBonusDamage();
        }
        
        if (_endGame)
        {
            _gameManager.EndGame();
        }

        foreach (GameObject go in _toTurnOn)
        {
            go.SetActive(true);
        }
        
        foreach (GameObject go in _toDelete)
        {
            Destroy(go);
        }

        // Set before the loaded branch so that a later touch cannot apply the rewards again.
        triggered = true;

        // Reloaded trinkets stop here with no effects, no save and no checkpoint, and the object
        // is destroyed.
        if (loaded)
        {
            Destroy(gameObject);
            return;
        }
        
        _particles.Play();
        _gameManager.SFXManager.PlayEffect(SFXType.TrinketCollect);
        
        if (!_ignoreSaving)
        {
            // With _ignoreSaving the id is never stored, so Start will not find it in
            // CollectedTrinkets.
            _gameManager.CollectedTrinkets.AddElementWithCheck(_id, true, false);
        }

        if (_setCheckPoint)
        {
            _gameManager.SetCheckpoint(transform.position);
        }
        
        _animator.SetTrigger("Triggered");
    }
}
