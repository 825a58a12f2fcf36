/*
 * Moves the camera and game state into a map cell when the player enters. Start caches the zone's
 * music and maps the zone to an achievement value. On entry the zone is marked visited, health may
 * be reset, and CameraFollow decides whether a transition happens. If it does, the trigger
 * respawns its content and reports a new scene that includes itself.
 */
using System;
using UnityEngine;

public class SceneTrigger : PlayerTrigger
{
    [SerializeField] private string _scenePrefix;
    [SerializeField] private int _mapPoxX;
    [SerializeField] private int _mapPosY;
    [SerializeField] private bool _aboveGround;
    [SerializeField] private GameObject _toSpawnOnTrigger;
    private GameObject _spawned;
    [SerializeField] private Zone _zone;
    private Achievement _achievement;
    private AudioClip _music;
    public Vector2Int _mins;
    public Vector2Int _maxs;

    [SerializeField] private Vector3 _cameraOffset;
    [SerializeField] private bool _resets;
    [SerializeField] private bool _resetHealth;

    private GameManager _gameManager;

    void Awake()
    {
        // The template stays inactive, so only spawned copies ever appear.
        if (_toSpawnOnTrigger)
        {
            _toSpawnOnTrigger.SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        _gameManager = GameManager.instance;
        _music = _gameManager.ZoneDataManager.GetZoneData(_zone).Music;
        
        switch (_zone)
        {
            case Zone.Mechanical:
                _achievement = Achievement.Engineering;
                break;
            case Zone.Bridge:
                _achievement = Achievement.Navigation;
                break;
            case Zone.Storage:
                _achievement = Achievement.Crew;
                break;
            case Zone.Waste:
                _achievement = Achievement.Waste;
                break;
            case Zone.Starting:
                break;
            default:
                // Zones without a case here throw, so each new Zone value needs one.
                throw new ArgumentOutOfRangeException();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    protected override void OnPlayerEnter()
    {
        base.OnPlayerEnter();

        if (_gameManager == null)
        {
            _gameManager = GameManager.instance;
        }
        
        _gameManager.VisitedZones.AddElementWithCheck(_zone.ToString(), false, true);
        
        if (_resetHealth)
        {
            Gravity.instance.Health.ResetHealth();
        }

        if (CameraFollow.instance.TransitionScene(_mins, _maxs, this, _aboveGround, _zone, _cameraOffset))
        {
            ResetScene(true);
            // The cell key is the two coordinates joined by a space; for example, 3 and 5 give "3
            // 5".
            GameManager.instance.NewScene(_mapPoxX + " " + _mapPosY, true, _music, this);
        }
        else
        {
            GameManager.instance.NewScene(_mapPoxX + " " + _mapPosY, false, _music);
        }
    }

    /// <summary>
    /// Without force, only triggers with _resets rebuild. The previous copy is destroyed, and a
    /// fresh active copy of the template is parented here while keeping its world position.
    /// </summary>
    public void ResetScene(bool force = false)
    {
        if (!(force || _resets)) 
            return;
        
        if (_toSpawnOnTrigger)
        {
            if (_spawned != null)
            {
                Destroy(_spawned);
            }
            _spawned = Instantiate(_toSpawnOnTrigger, transform, true);
            _spawned.SetActive(true);
        }
    }

    public void OnDeactivate()
    {
        if (_spawned != null)
        {
            Destroy(_spawned);
        }
    }
}
