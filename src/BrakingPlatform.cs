using System.Collections;
using UnityEngine;

/// <summary>
/// Breaks a while after being stood on (no longer solid or shown) and comes back later; the delays
/// come from Settings.
/// </summary>
public class BrakingPlatform : MonoBehaviour
{
    private BoxCollider2D _collider;
    private SpriteRenderer _sprite;
    private bool _breaking;

    private void Awake()
    {
        _collider = GetComponent<BoxCollider2D>();
        _sprite = GetComponentInChildren<SpriteRenderer>();
    }

    public void StoodOn()
    {
        if (!_breaking) StartCoroutine(Break());
    }

    private IEnumerator Break()
    {
        _breaking = true;
        yield return new WaitForSeconds(Settings.instance.BrakingPlatformDelay);
        _collider.enabled = false;
        _sprite.enabled = false;
        yield return new WaitForSeconds(Settings.instance.BrakingPlatformRespawnDelay);
        _collider.enabled = true;
        _sprite.enabled = true;
        _breaking = false;
    }
}
