using UnityEngine;

/// <summary>
/// Follows the player with the camera, clamped so the screen stays within the current scene's
/// cells (_mins to _maxs, each SCREEN_WIDTH by SCREEN_HEIGHT), plus the scene's offset and any
/// shake.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public static CameraFollow instance;

    [SerializeField] private Vector2Int _mins;
    [SerializeField] private Vector2Int _maxs;
    private Vector3 _offset;
    private SceneTrigger _currentScene;

    private float _shakeEndTime;
    private float _shakeIntensity;

    private void Awake()
    {
        instance = this;
    }

    private void LateUpdate()
    {
        const float w = LevelManager.SCREEN_WIDTH, h = LevelManager.SCREEN_HEIGHT;
        Vector3 target = Gravity.instance.transform.position;
        float x = Mathf.Clamp(target.x, (_mins.x + .5f) * w, (_maxs.x + .5f) * w) + _offset.x;
        float y = Mathf.Clamp(target.y, (_mins.y + .5f) * h, (_maxs.y + .5f) * h) + _offset.y;

        if (Time.time < _shakeEndTime)
        {
            x += Random.Range(-1f, 1f) * _shakeIntensity;
            y += Random.Range(-1f, 1f) * _shakeIntensity;
        }

        transform.position = new Vector3(x, y, transform.position.z);
    }

    public void Shake(float duration, float intensity)
    {
        _shakeEndTime = Time.time + duration;
        _shakeIntensity = intensity * U.ShakeScale();
    }

    /// <summary>
    /// Returns false when the trigger is already the current scene; otherwise takes its bounds and
    /// offset and deactivates the previous scene.
    /// </summary>
    public bool TransitionScene(Vector2Int mins, Vector2Int maxs, SceneTrigger trigger, bool aboveGround, Zone zone, Vector3 offset)
    {
        if (trigger == _currentScene) return false;

        _mins = mins;
        _maxs = maxs;
        _offset = offset;
        if (_currentScene != null) _currentScene.OnDeactivate();
        _currentScene = trigger;
        return true;
    }
}
