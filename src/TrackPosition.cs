/*
 * Eases this object toward a target on the chosen axes each frame, defaulting to the Gravity
 * instance's transform, and can keep it inside a box around _clampReference.
 */
using UnityEngine;

public class TrackPosition : MonoBehaviour
{
    [SerializeField] private Transform toTrack;
    [SerializeField] private bool _trackX;
    [SerializeField] private bool _trackY;
    [SerializeField] private float _speedX;
    [SerializeField] private float _speedY;
    [SerializeField] private Vector2 _clamps;
    [SerializeField] private Transform _clampReference;

    private Transform _transform;

    // Start is called before the first frame update
    void Start()
    {
        if (toTrack == null)
        {
            toTrack = Gravity.instance.transform;
        }

        _transform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = _transform.position;
        // Each enabled axis closes a fraction of speed times deltaTime of the gap per frame; for
        // example, speed 6 at 60 fps closes 10 percent. z never changes.
        transform.position = new Vector3(_trackX ? Mathf.Lerp(pos.x, toTrack.position.x, _speedX * Time.deltaTime) : pos.x,
            _trackY ? Mathf.Lerp(pos.y, toTrack.position.y, _speedY * Time.deltaTime) : pos.y, pos.z);

        // A zero _clamps vector turns clamping off; otherwise x and y stay within plus or minus
        // _clamps of the reference.
        if (_clamps != Vector2.zero)
        {
            pos = transform.position;
            Vector3 refPos = _clampReference.position;
            transform.position = new Vector3(
                Mathf.Clamp(pos.x, refPos.x - _clamps.x, refPos.x + _clamps.x),
                Mathf.Clamp(pos.y, refPos.y - _clamps.y, refPos.y + _clamps.y),
                pos.z
            );
        }
    }
}
