/*
 * Toggles an icon's Animator "Active" flag, forwarding only changes; an unassigned animator falls
 * back to this object's own.
 */
using UnityEngine;

public class UIIcon : MonoBehaviour
{
    [SerializeField]
    private Animator anim;

    private bool _isActive = false;

    // Start is called before the first frame update
    void Start()
    {
        if(anim == null) {
            anim = GetComponent<Animator>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetActiveState(bool active) {
        // The flag starts false, so a first call with false sends nothing to the animator.
        if(_isActive == active) return;

        _isActive = active;

        if(active) {
            MakeActive();
        }
        else {
            MakeInactive();
        }
    }

    private void MakeActive() {
        anim.SetBool("Active", true);
    }

    private void MakeInactive() {
        anim.SetBool("Active", false);
    }

}
