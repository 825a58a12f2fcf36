using UnityEngine;

/// <summary>
/// Turns the horizontal axis into the player's horizontal speed on Gravity and faces the sprite
/// child that way, unless frozen or before control is given back.
/// </summary>
public class Movement : MonoBehaviour
{
    [SerializeField] private Transform _spriteTransform;
    [SerializeField] private float _maxSpeed;
    private float _currentMaxSpeed;
    private float _controlTime;

    private SpriteRenderer _sprite;
    private Animator _anim;
    private Gravity _gravity;

    public Transform SpriteTransform => _spriteTransform;
    public SpriteRenderer Sprite => _sprite;
    public Animator Anim => _anim;
    public bool Freeze { get; set; }

    private void Awake()
    {
        _sprite = _spriteTransform.GetComponent<SpriteRenderer>();
        _anim = _spriteTransform.GetComponent<Animator>();
        _gravity = GetComponent<Gravity>();
        _currentMaxSpeed = _maxSpeed;
    }

    private void Update()
    {
        // A frozen player keeps no speed, so it does not slide on when it is let go.
        if (Freeze) _gravity.SetHorizontalSpeed(0);
        if (Freeze || Time.time < _controlTime) return;

        float axis = U.GetAxis(AxisType.HORIZONTAL);
        _gravity.SetHorizontalSpeed(axis * _currentMaxSpeed);

        if (axis != 0)
        {
            Vector3 scale = _spriteTransform.localScale;
            scale.x = Mathf.Abs(scale.x) * Mathf.Sign(axis);
            _spriteTransform.localScale = scale;
        }
    }

    /// <summary>
    /// Stops the run, e.g. against a wall; the axis sets the speed again next frame.
    /// </summary>
    public void ResetSpeed()
    {
        _gravity.SetHorizontalSpeed(0);
    }

    public void ResetMaxSpeed()
    {
        _currentMaxSpeed = _maxSpeed;
    }

    /// <summary>
    /// Input is ignored until delay seconds from now; 0 gives control back at once.
    /// </summary>
    public void GiveControlToPlayer(float delay)
    {
        _controlTime = Time.time + delay;
    }
}
