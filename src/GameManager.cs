/*
 * Runs one game session: the GameManager singleton holds progress, map state, the speedrun clock,
 * death handling, room transitions, achievements and the save file, and the structs after it are
 * what gets written to disk. Awake builds the progress lists and loads the active slot before
 * Start registers level pieces and applies the dev unlocks. Room changes go through shared
 * transition fields in a fixed order: QueueNewRoom, then LoadNewRoom, then NewRoomLoaded, then
 * EndOfRoomTransition. Progress lives in CheckableList instances, and each new entry writes every
 * save slot back to one binary file. Loading accepts only the types listed in SaveDataBinder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Steamworks;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first GameManager to wake; any later copy destroys itself in Awake, so other code
    /// can reach the live manager through this field.
    /// </summary>
    public static GameManager instance;

    [SerializeField]
    private GameObject[] _registeredLevelPieces;
    [SerializeField] 
    private Vector3 _startingPos;
    private Vector3 _defaultStartingPos; //This is used for when you leave a room over in the general map. Changes won't last
    [SerializeField]
    private Transform _player;
    [SerializeField]
    private List<TrinketType> devUnlockTrinkets;
    [SerializeField]
    private List<Ability> devUnlockAbility;
    [SerializeField]
    private List<PortalLocation> devPortalActivations;      

    public bool m_Dead;
    public bool _fullDead;
    /// <summary>
    /// Maps each registered level piece's name to its prefab; filled in Start and read by
    /// ResetToCheckpoint.
    /// </summary>
    private Dictionary<string, GameObject> _levelDict = new Dictionary<string, GameObject>();

    private bool _inDeathPause;
    /// <summary>
    /// Records Time.time at a full death.
    /// </summary>
    private float m_TimeDied;

    // Position currently being communicated to scene manager
    private Vector3 m_ResetPosition;
    /// <summary>
    /// The room instance now in the scene; LoadNewRoom destroys it once the next room is
    /// instantiated.
    /// </summary>
    public GameObject m_CurrentLevel;
    private GameObject m_NextLevel;
    /// <summary>
    /// Where the player is placed when the queued room loads; NewRoomLoaded skips the move when
    /// this is Vector2.zero.
    /// </summary>
    private Vector2 m_NextLevelPosition;
    private GameObject m_LevelToDelete;

    /// <summary>
    /// True from QueueNewRoom until EndOfRoomTransition, spanning both the fade-in and the
    /// fade-out.
    /// </summary>
    public bool m_LevelTransitioning;
    private bool _longTransition;
    private bool _transitionToCheckpoint;
    private bool _jumpAfterTransitioning;
    
    [SerializeField]
    private BackgroundData[] _backgrounds;
    
    [SerializeField]
    private GameObject _map;
    [SerializeField] 
    private GameObject _mapMarker, _mapDeathMarker;
    
    private bool _mapActive;
    private List<string> _roomsVisited = new List<string>();
    private string _currentRoomName;
    [SerializeField] 
    private SpriteRenderer _currentRoomSprite;
    [SerializeField] 
    private Color _colorToResetMapTo;

    [SerializeField]
    private Animator m_LoadScreenAnim;

    [SerializeField] 
    private LevelData m_CurrentLevelData;
    /// <summary>
    /// Per-level completion records keyed by the int passed to EndLevel; each entry is overwritten
    /// with the merged result.
    /// </summary>
    private Dictionary<int, LevelData> LevelDataDictionary = new Dictionary<int, LevelData>();
    
    [SerializeField] 
    private bool _unhandledZoneTransition;
    
    public SFXManager SFXManager;
    public HitstopManager HitstopManager;
    public ShaderManager ShaderManager;
    public ZoneDataManager ZoneDataManager;
    public LeaderboardUI LeaderboardUi;
    public AchievementManager AchievementManager;
    public IntervalFire PlayerIntervalFire;

    [SerializeField] private Health _health;
    [SerializeField] private DeathCheck _deathCheck;
    [SerializeField] private RegularJump _jump;
    
    [SerializeField] 
    private Text _speedrunText;
    private SceneTrigger _sceneTrigger;

    public CheckableList<string> KilledEnemies;
    public CheckableList<string> UnlockedDoors;
    public CheckableList<string> CollectedTrinkets;
    public CheckableList<string> VisitedRooms;
    public CheckableList<string> VisitedZones;
    
    private bool _hasKilled, _hasDied, _hasTakenDamage;
    /// <summary>
    /// Only _bossTotal starts at 4; the trinket and door totals start at zero and grow through the
    /// Increment methods, and all three form the denominator of CompletionPercentage.
    /// </summary>
    private int _trinketTotal, _doorTotal, _bossTotal = 4;
    /// <summary>
    /// Milliseconds: _previousTime is time carried over from the save, _timeLevelStarted is when
    /// this session's clock began, and _currentTime is their running sum.
    /// </summary>
    private long _currentTime, _previousTime, _timeLevelStarted;
    private List<TrinketType> _trinketsCollected = new List<TrinketType>();
    
    // List of abilities collected
    private List<Ability> _abilitiesUnlocked = new List<Ability>();
    private List<PortalLocation> _activatedPortals = new List<PortalLocation>();

    // Original values
    private int _bonusDamage;

    // Checkpoint variables
    [SerializeField] 
    private string _checkPointLevel;
    [SerializeField] 
    private Vector3 _checkPointPosition;

    /// <summary>
    /// Every save slot keyed by slot index; Save and WipeData write the whole dictionary back, so
    /// one slot cannot change without rewriting the others.
    /// </summary>
    private Dictionary<int, SaveData> _saveDatas = new Dictionary<int, SaveData>();
    private AudioSource _audioSource;
    /// <summary>
    /// PlayerPrefs key holding the active save slot; Save, Load and the percentage checks all read
    /// the slot index through it.
    /// </summary>
    public const string PREF_SAVE_SLOT = "save_slot";

    // Variables communicated to scene manager
    public Vector3 ResetPosition {
        set { m_ResetPosition = value; }
    }

    public bool LevelTransitioning {
        get { return m_LevelTransitioning; }
    }

    /// <summary>
    /// The attribute targets the compiler-generated backing field, so the inspector can set the
    /// initial value of this auto-property.
    /// </summary>
    [field: SerializeField]
    public bool FreezeEverything { get; set; }

    public int Money { get; set; }
    
    public int BonusDamage => _bonusDamage;
    
    [field:SerializeField]
    public float ShakeScale { get; }
    
    void Awake () {
        // The first manager to wake claims the singleton; the duplicate check further down uses
        // this to tell whether this object is the copy to destroy.
        if (instance == null)
        {
            instance = this;
        }

        // A note: if it feels like performance is a problem, you may consider making this call lazily
        _audioSource = GetComponent<AudioSource>();
            
        // Populate the player's save data for this session

        KilledEnemies = new CheckableList<string>(this);
        // All five lists exist before Load runs, so Load can replace them with saved data and they
        // stay empty when no saved slot is found.
        UnlockedDoors = new CheckableList<string>(this);
        CollectedTrinkets = new CheckableList<string>(this);
        VisitedRooms = new CheckableList<string>(this);
        VisitedZones = new CheckableList<string>(this);
        
        _previousTime = 0;
        // The session clock starts here; Load restarts it after taking in the saved time, so time
        // already in the save is not counted twice.
        _timeLevelStarted = U.TimeInMilliseconds();

        // Makes sure there is no duplicate game manager
        if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Taken before Load can move _startingPos to a saved checkpoint, so this keeps the
        // inspector value that SetMapRoom restores on every room entry.
        _defaultStartingPos = _startingPos;
        
        // Loads save data
        Load();
        // Game time stays frozen until Start puts timeScale back to 1.
        Time.timeScale = 0;
    }
    
    void Start () {
        Time.timeScale = 1f;
        
        // Dev stuff. Turn this off for release
        foreach (var trinket in devUnlockTrinkets)
        {
            // CollectTrinket also plays the collect sound, so each dev trinket is heard once at
            // startup.
            CollectTrinket(trinket);
        }
        
        // Dev stuff. Turn this off for release
        foreach (var ability in devUnlockAbility)
        {
            UnlockAbility(ability);
        }

        foreach (var portalActivation in devPortalActivations)
        {
            ActivatePortal(portalActivation);
        }

        foreach (var levelPiece in _registeredLevelPieces)
        {
            // Dictionary.Add throws on a duplicate key, so two registered pieces with the same
            // name stop the rest of Start.
            _levelDict.Add(levelPiece.name, levelPiece);
        }

        // Reads the slot, defaulting to 0, and writes it back so the key is always stored for
        // later PlayerPrefs.GetInt calls.
        int saveIndex = PlayerPrefs.GetInt(PREF_SAVE_SLOT, 0);
        PlayerPrefs.SetInt(PREF_SAVE_SLOT, saveIndex);

        if (SteamManager.Initialized) {
            Debug.Log(SteamFriends.GetPersonaName());
        }
    }

    private void Update()
    {
        // Enable the map
        if (U.GetButtonDown(ButtonType.MAP))
        {
            // The map opens on the press frame and stays open while MAP is held; the block below
            // hides it on the first frame the button is up.
            _mapActive = true;
            _map.SetActive(true);
            _mapMarker.SetActive(true);
        }
        
        // Disable the map
        if (_mapActive && !U.GetButton(ButtonType.MAP))
        {
            _mapActive = false;
            _map.SetActive(false);
            _mapMarker.SetActive(false);
        }

        // Refreshed every frame so the on-screen speedrun text and the value Save writes both
        // follow the running total.
        UpdateCurrentTime();
        _speedrunText.text = U.HumanReadableSpeedrunFormat((int)_currentTime);
    }

    private void UpdateCurrentTime()
    {
        // Example: 60000 ms carried from the save and 5000 ms since the session clock started give
        // a _currentTime of 65000.
        _currentTime = U.TimeInMilliseconds() - _timeLevelStarted + _previousTime;
    }
    
    #region Player Stats Methods

    public void IncreaseBonusDamage()
    {
        // Read through BonusDamage; nothing in this class resets it.
        _bonusDamage += 1;
    }

    // Player has killed boss
    public void KilledBoss()
    {
        // Boss kills are stored as "Boss " plus the current room name; CheckBoss builds the same
        // key, and GetBossKilledCount counts entries that contain "Boss".
        KilledEnemies.AddElementWithCheck("Boss " + _currentRoomName);
    }

    public bool CheckBoss()
    {
        return KilledEnemies.HasElement("Boss " + _currentRoomName);
    }
    
    // Player has collected trinket
    public bool TrinketCollected(TrinketType toCheck)
    {
        return _trinketsCollected.Contains(toCheck);
    }

    // Player has collected trinket
    public bool CollectTrinket(TrinketType toAdd)
    {
        // The sound plays before the duplicate check, so collecting a trinket that is already
        // owned still plays it.
        SFXManager.PlayEffect(SFXType.TrinketCollect);
        
        if (TrinketCollected(toAdd))
        {
            return false;
        }

        _trinketsCollected.Add(toAdd);
        return true;
    }

    // Player has unlocked ability
    public bool AbilitiesUnlocked(Ability toCheck)
    {
        // Linear search through the unlock list, which holds each ability at most once.
        return _abilitiesUnlocked.Contains(toCheck);
    }

    // Player has unlocked ability
    public bool UnlockAbility(Ability toAdd)
    {
        // Returns false when the ability was already unlocked, so the list never gets duplicates.
        if (AbilitiesUnlocked(toAdd))
        {
            return false;
        }

        _abilitiesUnlocked.Add(toAdd);
        return true;
    }

    // Player has activated portal
    public bool PortalActivated(PortalLocation toCheck)
    {
        return _activatedPortals.Contains(toCheck);
    }

    // Player has collected portal
    public bool ActivatePortal(PortalLocation toAdd)
    {
        // Returns true only for the first activation of a location.
        if (PortalActivated(toAdd))
        {
            return false;
        }

        _activatedPortals.Add(toAdd);
        return true;
    }

    #endregion

    #region Death Methods

    /// <summary>
    /// A partial death only flags the player dead and tells Gravity; a full death also marks the
    /// run as having died, saves, drops the death marker where the player marker is on the map, and
    /// schedules the respawn.
    /// </summary>
    public void Die(bool fullDeath)
    {
        m_Dead = true;
        Gravity.instance.Die();
        _fullDead = fullDeath;

        if (fullDeath)
        {
            _hasDied = true;
            Save();
            _inDeathPause = true;
            m_TimeDied = Time.time;
            _mapDeathMarker.transform.position = _mapMarker.transform.position;
            StartCoroutine(DelayedReset());
        }

    }

    /// <summary>
    /// After two seconds the player goes to _startingPos, the current checkpoint; health is reset
    /// only if the full-death flag is still set, and the scene trigger from the last NewScene call
    /// gets reset.
    /// </summary>
    IEnumerator DelayedReset() {
        yield return new WaitForSeconds(2);
        _player.position = _startingPos;
        _deathCheck.InformOfTeleport(_startingPos);
        if (_fullDead) {
            _health.ResetHealth ();
            _fullDead = false;
        }
        Gravity.instance.Reset ();
        if (_sceneTrigger) {
            _sceneTrigger.ResetScene ();
        }
        m_Dead = false;
    }
    
    /// <summary>
    /// Clearing the dead flag also resets the remembered scene trigger; setting it leaves the scene
    /// alone.
    /// </summary>
    public void SetDead(bool dead) {
        m_Dead = dead;
        
        if (!dead && _sceneTrigger)
        {
            _sceneTrigger.ResetScene();
        }
    }

    /// <summary>
    /// Queues the most recently queued room again at its stored position, with the default short
    /// transition.
    /// </summary>
    private void RestartLevel() {
        QueueNewRoom(m_NextLevel, m_NextLevelPosition);
        m_Dead = false;
        
    }
    
    #endregion

    /// <summary>
    /// Returns false once per queued transition to a caller that claims it and clears the flag;
    /// passing callerIsHandling as false only peeks and leaves the flag set for the next caller.
    /// </summary>
    public bool HasZoneTransistionBeenHandled(bool callerIsHandling = true) {
        if (_unhandledZoneTransition) {
            _unhandledZoneTransition = !callerIsHandling;
            return false;
        }
        return true;
    }

    // Player (or rather creator) has triggered an area change
    public void QueueNewRoom(GameObject newRoom, Vector2 pos, bool longTransition = false, bool checkpointTransition = false, bool jumpAfterTransition = false)
    {
        // Only records the target and starts the fade; the room itself is swapped later in
        // LoadNewRoom, which reads m_NextLevel and m_NextLevelPosition.
        m_LevelTransitioning = true;
        m_NextLevel = newRoom;
        m_NextLevelPosition = pos;
        _longTransition = longTransition;
        _transitionToCheckpoint = checkpointTransition;
        m_LoadScreenAnim.SetTrigger(longTransition ? "FadeInLong" : "FadeIn"); 
        _jumpAfterTransitioning = jumpAfterTransition;
        _unhandledZoneTransition = true;
    }

    /// <summary>
    /// Passing a null sceneTrigger keeps the previous one, and music restarts only when the clip
    /// differs from the one already assigned, so moving between rooms that share a track does not
    /// restart it.
    /// </summary>
    public void NewScene(string name, bool resetRestartPos, AudioClip music, SceneTrigger sceneTrigger = null) {
        SetMapRoom(name);
        if (resetRestartPos) {
            Gravity.instance.CanSetReset ();
        }

        if (music != null && _audioSource.clip != music)
        {
            _audioSource.clip = music;
            _audioSource.Play();
        }        
        
        if (sceneTrigger != null) {
            _sceneTrigger = sceneTrigger;
        }
      }

      public void ResetResetPosition(Vector2 pos) {
          // Changes where the player is placed when the queued room is loaded.
          m_NextLevelPosition = pos;
      }

      /// <summary>
      /// Every room entry first resets the checkpoint to the inspector start position, then records
      /// the room and recenters the map.
      /// </summary>
      public void SetMapRoom(string roomName, bool skipReposition = false) {
        SetCheckpoint(_defaultStartingPos);
        
        
        if (!_roomsVisited.Contains(roomName)) {
            _roomsVisited.Add(roomName);
        }
        
        
        //Tell the map which room we're in
        var t = _map.transform.FindRecursive(roomName);
        // The current room name is set even when the map has no matching child, so boss keys still
        // use it; VisitedRooms is only updated for rooms found on the map.
        _currentRoomName = roomName;
        if (t == null) {
            return;
        }
        t.gameObject.SetActive(true);
        VisitedRooms.AddElementWithCheck(roomName);
        
        // Load passes true so it can reveal every saved room without moving the map.
        if (skipReposition) {
            return;
        }
        
        Vector3 roomOffset = t ? t.transform.localPosition : Vector3.zero;
        // Negating the room's offset centers it on the map; a room at local (12, -4) moves the map
        // to (-12, 4, 0).
        _map.transform.localPosition = new Vector3(-roomOffset.x, -roomOffset.y, 0);
    }

    // Called right in the middle of the scene transition
    public void LoadNewRoom()
    {
        // The old room is held in m_LevelToDelete and destroyed only after the new one is
        // instantiated and the player is moved, so there is always a room in the scene.
        m_LevelToDelete = m_CurrentLevel;
        Instantiate(m_NextLevel);
        _player.position = m_NextLevelPosition;
        _deathCheck.InformOfTeleport(m_NextLevelPosition);
        Destroy(m_LevelToDelete);
    }

    /// <summary>
    /// Finishes a transition: records the new room, moves the player unless the stored position is
    /// zero, resets health after a full death, runs any queued transition jump, turns on only the
    /// matching background, and starts the fade-out.
    /// </summary>
    public void NewRoomLoaded(GameObject newRoom, Background background = Background.None)
    {
        m_CurrentLevel = newRoom;
        if (m_NextLevelPosition != Vector2.zero) {
            _player.position = m_NextLevelPosition;
        }
        if (_fullDead) {
            _health.ResetHealth ();
            _fullDead = false;
        }
        Gravity.instance.Reset ();
        if (_jumpAfterTransitioning) {
            _jump.StartTransitionJump ();
        }
        // Cleared every time so a jump requested for one transition is not carried into the next.
        _jumpAfterTransitioning = false;
        
        m_Dead = false;
        
        // Set the background element childeren correctly
        foreach (var entry in _backgrounds)
        {
            entry.Object.SetActive(entry.BackgroundType == background);
        }

       m_LoadScreenAnim.SetTrigger(_longTransition ? "FadeOutLong" : "FadeOut");
    }

    public void EndOfRoomTransition() {
        // Ends the window opened by QueueNewRoom; LevelTransitioning reads this flag.
        m_LevelTransitioning = false;
    }

    /// <summary>
    /// Flags are merged with OR so a pass is never lost, and BestTime only moves down; e.g. a
    /// stored best of 42.5 and a run of 40.1 store 40.1.
    /// </summary>
    public void EndLevel(bool gem, bool timePassed, float time, int levelName)
    {
        m_CurrentLevelData.LevelCompleted = true;

        m_CurrentLevelData.GemCollected = gem || m_CurrentLevelData.GemCollected;
        
        m_CurrentLevelData.TimeTrialPassed = timePassed || m_CurrentLevelData.TimeTrialPassed;
        
        if (time < m_CurrentLevelData.BestTime)
        {
            m_CurrentLevelData.BestTime = time;
        }

        LevelDataDictionary[levelName] = m_CurrentLevelData;
        
        // Save
        Save();

        // It's over!
        FreezeEverything = true;
    }

    public bool GemCollected()
    {
        return m_CurrentLevelData.GemCollected;
    }
    
    public float BestTime()
    {
        return m_CurrentLevelData.BestTime;
    }

    public void ResetPositionOnNewScene()
    {
    }

    public void OnDeath()
    {
    }

    /// <summary>
    /// A missing slot reports 0 rather than throwing.
    /// </summary>
    public long GetSaveFileTime(int i) {
        if (!_saveDatas.ContainsKey(i)) {
            return 0;
        }
        return _saveDatas[i].PreviousTime;
    }

    /// <summary>
    /// Checking the slot first keeps CompletionPercentage from indexing a slot that does not exist.
    /// </summary>
    public int GetSaveFilePercentage(int i) {
        if (!_saveDatas.ContainsKey(i)) {
            return 0;
        }
        return CompletionPercentage(i);
    }
    
    #region Save Data

    /// <summary>
    /// Saves only on the first kill; later kills return early, so the no-kill state is written
    /// once.
    /// </summary>
    public void DoKill() {
        if (_hasKilled) {
            return;
        }
        _hasKilled = true;
        Save();
    }
    
    /// <summary>
    /// Same pattern as DoKill: only the first hit is saved.
    /// </summary>
    public void TakeDamage() {
        if (_hasTakenDamage) {
            return;
        }
        _hasTakenDamage = true;
        Save();
    }
    
    /** Saves the current infomation to disk */
    public void Save()
    {
        // Updates the active slot in memory, then serializes the whole slot dictionary into
        // savedata.dat under persistentDataPath.
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + "/savedata.dat", FileMode.OpenOrCreate);
        
        SaveData data = new SaveData(KilledEnemies.data ,UnlockedDoors.data, CollectedTrinkets.data, 
            VisitedRooms.data, VisitedZones.data, _currentTime, _startingPos.x, _startingPos.y, _hasKilled, _hasDied, _hasTakenDamage);
        _saveDatas[PlayerPrefs.GetInt(PREF_SAVE_SLOT)] = data;

        SaveDatas saveData = new SaveDatas(_saveDatas);
        bf.Serialize(file, saveData);
        file.Close();

        // Checked after writing, so the percentage reflects the data just saved.
        if (GetSaveFilePercentage(PlayerPrefs.GetInt(PREF_SAVE_SLOT)) == 100) {
            AchievementManager.UnlockAchievement(Achievement.HundredPercent);
        }
    }

    /** Loads saved infomation */
    public void Load()
    {
        // Any failure, such as FileMode.Open finding no file, ends up in the catch; the lists then
        // stay as Awake made them and the flags keep their current values.
        try {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder rejects any type outside its allowed set before it is built during
            // deserialization.
            bf.Binder = new SaveDataBinder();
            using FileStream file = File.Open(Application.persistentDataPath + "/savedata.dat", FileMode.Open);

            // An empty file is treated as having no saves; the using declaration closes the stream
            // on this return and when Deserialize throws.
            if (file.Length == 0)
            {
                return;
            }
            Dictionary<int, SaveData> datas = ((SaveDatas)bf.Deserialize(file)).Datas;
            // A null dictionary from the file keeps the empty in-memory one, so later ContainsKey
            // calls still work.
            if (datas != null)
            {
                _saveDatas = datas;
            }

            file.Close();
            
            
            if (_saveDatas.ContainsKey(PlayerPrefs.GetInt(PREF_SAVE_SLOT))) {
                SaveData data = _saveDatas[PlayerPrefs.GetInt(PREF_SAVE_SLOT)];
                KilledEnemies = new CheckableList<string>(this, data.Enemies);
                UnlockedDoors = new CheckableList<string>(this, data.Doors);
                CollectedTrinkets = new CheckableList<string>(this, data.Trinkets);
                VisitedRooms = new CheckableList<string>(this, data.Rooms);
                VisitedZones = new CheckableList<string>(this, data.Zones);
                
                foreach (var room in VisitedRooms.data) {
                    // skipReposition reveals each saved room on the map without recentering it;
                    // each call also resets the checkpoint, which the saved checkpoint below then
                    // replaces.
                    SetMapRoom(room, true);
                }

                // The saved time becomes the base; restarting _timeLevelStarted afterwards makes
                // only new elapsed time add to it.
                _previousTime = data.PreviousTime;
                UpdateCurrentTime();
                _timeLevelStarted = U.TimeInMilliseconds();
                
                _hasKilled = data.HasKilled;
                _hasDied = data.HasDied;
                _hasTakenDamage = data.HasTakenDamage;

                // A coordinate of zero or below on either axis counts as no saved checkpoint, and
                // the inspector start position is kept.
                if (data.CheckpointPositionX > 0 && data.CheckpointPositionY > 0) {
                    _startingPos = new Vector2(data.CheckpointPositionX, data.CheckpointPositionY);
                    _player.position = _startingPos;
                }
            }
            else {
                _hasDied = false;
                _hasKilled = false;
                _hasTakenDamage = false;
            }

        }
        catch (Exception e) {
            // Errors are written to the console and loading ends there.
            Console.WriteLine(e);
        }
    }

    /** Interface for resetting data externally */
    public void WipeData(int i) {
        // Removes one slot from the in-memory dictionary and rewrites the file with the slots that
        // remain; a missing slot still rewrites the rest unchanged.
        try {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/savedata.dat", FileMode.Open);

            if (_saveDatas.ContainsKey(i)) {
                _saveDatas.Remove(i);
            }
            
            SaveDatas saveData = new SaveDatas(_saveDatas);
            bf.Serialize(file, saveData);
            file.Close();
            
        }
        catch (Exception e) {
            Console.WriteLine(e);
        }
    }

    #endregion
    
    #region Checkpoint Methods

    /// <summary>
    /// Only _startingPos moves; the checkpoint level and position used by ResetToCheckpoint are
    /// separate fields.
    /// </summary>
    public void SetCheckpoint(Vector3 position)
    {
        _startingPos = position;
    }

    public string SafeLevelName() {
        // Unity appends "(Clone)" to instantiated objects, so this gives back the prefab-style
        // name.
        return m_CurrentLevel.name.Replace("(Clone)", "");
    }

    public void ResetToCheckpoint()
    {
        // Throws KeyNotFoundException if the checkpoint level name is not among the pieces
        // registered in Start.
        m_NextLevel = _levelDict[_checkPointLevel];
        m_NextLevelPosition = _checkPointPosition;
    }

    #endregion

    #region Leaderboard Methods

    public void EndGame() {
        // Computes the total from the clock directly instead of using _currentTime, which is only
        // refreshed in Update.
        var time = _previousTime + U.TimeInMilliseconds() - _timeLevelStarted;

        CheckEndGameAchievements(time);

        int completionPercent = GetSaveFilePercentage(PlayerPrefs.GetInt(PREF_SAVE_SLOT));

        // The score is flagged as a full run only at exactly 100 percent.
        LeaderboardUi.UploadScore(time, completionPercent == 100);
    }

    public void CheckEndGameAchievements(long time) {
        if (!_hasKilled) {
            AchievementManager.UnlockAchievement(Achievement.Pacifist);
        }
        if (!_hasDied) {
            AchievementManager.UnlockAchievement(Achievement.NoDeaths);
        }
        if (!_hasTakenDamage) {
            AchievementManager.UnlockAchievement(Achievement.NoDamage);
        }
        // 1800000 milliseconds is 30 minutes of total play time.
        if (time < 1800000) {
            AchievementManager.UnlockAchievement(Achievement.Speedrun);
        }
    }

    public void IncrementDoorTotal() {
        _doorTotal++;
    }

    public void IncrementTrinketTotal() {
        _trinketTotal++;
    }

    /** Given the current save index, calculate the percentage completion */
    private int CompletionPercentage(int i) {
        // Integer division rounds down: 2 bosses, 3 trinkets and 5 doors against totals of 4, 6
        // and 10 give 10 * 100 / 20 = 50.
        int total = _bossTotal + _trinketTotal + _doorTotal;

        return (GetBossKilledCount(i) + _saveDatas[i].Trinkets.Count + _saveDatas[i].Doors.Count) * 100 / total;
    } 

    /** Gives a count of boss enemies in the returned data */
    int GetBossKilledCount(int i) {
        // Counts any killed-enemy entry whose text contains "Boss", which matches the keys
        // KilledBoss writes.
        return _saveDatas[i].Enemies.Count(n => n.Contains("Boss"));
    }
    
    /** Formats the current time as a more readable string */
    public static string GetFormattedTimeString(float timer) {
        // Example: 125.5 seconds gives 125 whole seconds, 50 centiseconds, 2 minutes and 5
        // remaining seconds, formatted "02:05:50".
        float seconds = Mathf.Floor(timer);

        float centiseconds = Mathf.Floor((timer - seconds) * 100);

        float minutes = Mathf.Floor(seconds / 60);

        seconds %= 60;
        return AddZerosToTimeString(minutes) + ":" + AddZerosToTimeString(seconds) + ":" + AddZerosToTimeString(centiseconds);
    }

    public static string AddZerosToTimeString(float input) {
        string result = "00";

        // Inputs here are already floored, so 7 becomes "07", 42 stays "42", and 0 falls through
        // to the default "00".
        if (input >= 10) {
            result = input.ToString();
        }
        else if (input >= 1) {
            result = "0" + input.ToString();
        }
        return result;
    }

    #endregion
}

/** Only lets the save file's own types be read back */
sealed class SaveDataBinder : SerializationBinder {
    /// <summary>
    /// Besides the save structs, .NET dictionary serialization also writes its key/value pairs and
    /// equality comparer, so those types must be allowed or loading fails.
    /// </summary>
    private static readonly HashSet<Type> AllowedTypes = new HashSet<Type> {
        typeof(SaveDatas),
        typeof(SaveData),
        typeof(Dictionary<int, SaveData>),
        typeof(KeyValuePair<int, SaveData>),
        typeof(List<string>),
        EqualityComparer<int>.Default.GetType()
    };

    /// <summary>
    /// Arrays are checked by element type, so an array of key/value pairs passes; any other type,
    /// or a name that does not resolve, throws SerializationException and Load's catch handles it.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName) {
        Type type = Type.GetType(typeName + ", " + assemblyName);
        Type checkedType = type != null && type.IsArray ? type.GetElementType() : type;
        if (checkedType == null || !AllowedTypes.Contains(checkedType)) {
            throw new SerializationException("Unexpected type in save data: " + typeName);
        }
        return type;
    }
}


// Structs for serialisation:
// can't serialise vector3 by default
[Serializable]
public struct SerialPosition {
    /// <summary>
    /// Only x and y are kept; z is dropped.
    /// </summary>
    public float posX;
    public float posY;

    public SerialPosition(Vector3 pos) {
        posX = pos.x;
        posY = pos.y;
    }
}


/** Stores the completion state of a single level */
[Serializable]
public struct LevelData {
    /// <summary>
    /// One level's results; EndLevel merges new results into it instead of replacing them.
    /// </summary>
    public bool LevelCompleted;
    public bool GemCollected;
    public bool TimeTrialPassed;
    public float BestTime;

    public LevelData(bool complete, bool gem, bool timetrial, float besttime) {
        LevelCompleted = complete;
        GemCollected = gem;
        TimeTrialPassed = timetrial;
        BestTime = besttime;
    }
}

/** Just a dictionary for each level */
[Serializable]
public struct Data {
    /// <summary>
    /// Wraps the per-level dictionary in one serializable value.
    /// </summary>
    public Dictionary<int, LevelData> SaveLevelData;

    public Data(Dictionary<int, LevelData> saveLevelData) {
        SaveLevelData = saveLevelData;
    }
}

/** Stores all info relative to whatever save file you're saving to */
[Serializable]
public struct SaveData {
    /// <summary>
    /// Each list holds string keys; trinkets and doors are counted toward completion, and enemies
    /// whose key contains "Boss" count as boss kills.
    /// </summary>
    public List<string> Enemies;
    public List<string> Doors;
    public List<string> Trinkets;
    public List<string> Rooms;
    public List<string> Zones;
    /// <summary>
    /// Milliseconds of play stored from _currentTime; Load uses it as the base for the next
    /// session's clock.
    /// </summary>
    public long PreviousTime;
    public float CheckpointPositionX;
    public float CheckpointPositionY;
    public bool HasKilled;
    public bool HasDied;
    public bool HasTakenDamage;

    public SaveData(List<string> enemies, List<string> doors, List<string> trinkets, List<string> rooms, 
                    List<string> zones, long previousTime, float checkpointPositionX, float checkpointPositionY,
                    bool hasKilled, bool hasDied, bool hasTakenDamage) {
        Enemies = enemies;
        Doors = doors;
        Trinkets = trinkets;
        Rooms = rooms;
        Zones = zones;

        PreviousTime = previousTime;
        CheckpointPositionX = checkpointPositionX;
        CheckpointPositionY = checkpointPositionY;
        HasKilled = hasKilled;
        HasDied = hasDied;
        HasTakenDamage = hasTakenDamage;
    }
}

/** Struct that stores the dictionary */
[Serializable]
public struct SaveDatas {
    /// <summary>
    /// The single object Save writes and Load reads back, holding every slot keyed by index.
    /// </summary>
    public Dictionary<int, SaveData> Datas;

    public SaveDatas(Dictionary<int, SaveData> datas) {
        Datas = datas;
    }
}

/// <summary>
/// A list that checks for duplicates, fires its achievement checks and saves the whole game
/// whenever a new entry is added.
/// </summary>
public class CheckableList<T> {

    /// <summary>
    /// The same list object is passed into SaveData, so a save stores whatever this list holds at
    /// that moment.
    /// </summary>
    public List<T> data;
    private GameManager _gm;
    
    public CheckableList(GameManager gm, List<T> seedList = null)
    {
        _gm = gm;
        // A null seed gives an empty list, so a save with a missing list still loads into a usable
        // one.
        data = seedList ?? new List<T>();
    }

    public bool HasElement(T element)
    {
        return data.Contains(element);
    }
    
    /// <summary>
    /// Returns false when the element was new and added, and true when it was already present, in
    /// which case nothing is saved and no achievement is checked.
    /// </summary>
    public bool AddElementWithCheck(T newElement, bool checkForTrinketAchievements = false, bool checkForZoneAchievements = false)
    {
        if (!HasElement(newElement))
        {
            if (checkForZoneAchievements)
            {
                // Runs before the add; the single-zone check expects the zone not to be in the
                // list yet.
                CheckForSingleZoneAchievement(newElement);
            }
            
            data.Add(newElement);
            
            if (checkForZoneAchievements)
            {
                CheckForAllZonesAchievement();
            }
            
            if (checkForTrinketAchievements)
            {
                CheckForTrinketAchievements();
            }
            // Every new element rewrites the save file immediately.
            _gm.Save();
            return false;
        }
        return true;
    }

    // Note this is hardcoded, could link this to overall system but meh
    private void CheckForTrinketAchievements() {
        // Counts collected trinket keys that contain each substring; e.g. three keys containing
        // "Health" unlock MaxHealth.
        CheckTrinketAchievement("Health", Achievement.MaxHealth, 3);
        CheckTrinketAchievement("Damage", Achievement.MaxDamage, 2);
        CheckTrinketAchievement("Fire Rate", Achievement.MaxSpeed, 3);
    }

    /// <summary>
    /// The "as string" cast makes the count zero for any list whose T is not string.
    /// </summary>
    private void CheckTrinketAchievement(string substring, Achievement type, int amountRequired) {
        if (data.FindAll(element => (element as string)?.Contains(substring) ?? false).Count >= amountRequired) {
            _gm.AchievementManager.UnlockAchievement(type);
        }
    }

    /// <summary>
    /// Matching is by exact zone name; a name outside the four cases unlocks nothing.
    /// </summary>
    private void CheckForSingleZoneAchievement(T newZone) {
        if (!data.Contains(newZone)) {
            switch (newZone as string) {
                case "Mechanical":
                    _gm.AchievementManager.UnlockAchievement(Achievement.Engineering);
                    break;
                
                case "Bridge":
                    _gm.AchievementManager.UnlockAchievement(Achievement.Navigation);
                    break;
                
                case "Storage":
                    _gm.AchievementManager.UnlockAchievement(Achievement.Crew);
                    break;
                
                case "Waste":
                    _gm.AchievementManager.UnlockAchievement(Achievement.Waste);
                    break;
            }
        }
    }

    /** Note - this is hardcoded! 
    Triggers achievement if a room in each zone has been visited */
    private void CheckForAllZonesAchievement() {
        // Matching uses Contains, so one entry holding each of the four zone words is enough, even
        // if that word is only part of a longer name.
        if (data.FindAll(element => (element as string)?.Contains("Mechanical") ?? false).Count >= 1) {
            if (data.FindAll(element => (element as string)?.Contains("Bridge") ?? false).Count >= 1) {
                if (data.FindAll(element => (element as string)?.Contains("Storage") ?? false).Count >= 1) {
                    if (data.FindAll(element => (element as string)?.Contains("Waste") ?? false).Count >= 1) {
                        _gm.AchievementManager.UnlockAchievement(Achievement.Explorer);
                    }
                }
            }
        }
    }
}

public static class ExtensionMethods {
    /// <summary>
    /// Returns degrees between world up and the transform's forward axis: 0 when forward points
    /// straight up, 90 when it is level.
    /// </summary>
    public static float GetGroundAngle(this Transform trans) {
        return Vector3.Angle(Vector3.up, trans.forward);
    }
}
