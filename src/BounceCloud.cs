using UnityEngine;

/// <summary>
/// Registers with RegularJump while the player touches its trigger, so a grounded player bounces;
/// plays its bounce animation on each bounce.
/// </summary>
public class BounceCloud : MonoBehaviour
{
    private Animator _anim;

    private void Awake()
    {
        _anim = GetComponent<Animator>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (PlayerTrigger.IsPlayer(other)) RegularJump.instance.AddCloud(this);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (PlayerTrigger.IsPlayer(other)) RegularJump.instance.RemoveCloud(this);
    }

    public void OnJump()
    {
        _anim.SetTrigger("Bounce");
    }
}
