/*
 * A door whose unlocked state persists under an ID built from its position. Regular doors start
 * locked, add to GameManager's door total, and record their ID when unlocked during play.
 * Event-based doors start unlocked and play "Open". When an ID is already recorded, the door opens
 * at once and also destroys _toDeleteIfUnlocked.
 */
using UnityEngine;

public class LockedDoor : MonoBehaviour
{
	[SerializeField]
	private GameObject[] _toDeleteIfUnlocked;
	[SerializeField]
	private GameObject[] _toDeleteWhenUnlocked;

	private Animator _animator;

	[SerializeField]
	private bool _eventBasedDoor;

	private bool _locked;
	private string _Id;
	private GameManager _gameManager;

	// Use this for initialization
	private void Start ()
	{
		_gameManager = GameManager.instance;
		
		_locked = !_eventBasedDoor;

		_animator = this.GetComponent<Animator> ();

		// Two doors at the same position would share an ID.
		_Id = U.CheckableID("Door_", this.transform.position);

		if (!_eventBasedDoor)
			_gameManager.IncrementDoorTotal();
		if (_gameManager.UnlockedDoors.HasElement(_Id))
			BeginDoorUnlock (true);
		else if (_eventBasedDoor)
			_animator.SetTrigger ("Open");
	}

	public void BeginDoorUnlock(bool loaded = false)
	{
		// Repeated calls are ignored. Event-based doors start unlocked, so unlocking one has no
		// effect until BeginDoorLock has run.
		if (!_locked) return;
		
		_locked = false;
		_animator.SetTrigger (loaded ? "Open" : "Unlock");
		if (!_eventBasedDoor && !loaded)
			_gameManager.UnlockedDoors.AddElementWithCheck(_Id);
		foreach (GameObject o in _toDeleteWhenUnlocked)
		{
			Destroy (o);
		}
		// These objects are removed only when restoring a recorded unlock, not when the door is
		// unlocked during play.
		if (loaded)
			foreach (GameObject o in _toDeleteIfUnlocked)
				Destroy (o);
	}
	
	public void BeginDoorLock()
	{
		if (_locked) return;
		
		_locked = true;
		_animator.SetTrigger ("Lock");
	}
}
