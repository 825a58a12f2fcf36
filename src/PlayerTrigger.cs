using UnityEngine;

/// <summary>
/// Base of triggers that react to the player: calls OnPlayerEnter when the player's object enters
/// this trigger collider, and can block jumping while the player is inside.
/// </summary>
public class PlayerTrigger : MonoBehaviour
{
    [SerializeField] private bool _preventJump;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!IsPlayer(other)) return;
        if (_preventJump) RegularJump.instance.RegisterTriggerPreventingJump(this);
        OnPlayerEnter();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (_preventJump && IsPlayer(other)) RegularJump.instance.DeregisterTriggerPreventingJump(this);
    }

    protected virtual void OnPlayerEnter()
    {
    }

    /// <summary>
    /// True when the collider is on the player's object.
    /// </summary>
    public static bool IsPlayer(Collider2D other)
    {
        return Gravity.instance != null && other.gameObject == Gravity.instance.gameObject;
    }
}
