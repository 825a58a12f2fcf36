/*
 * Base menu entry. Only the active item reads input: a confirm press calls PerformAction, and a
 * horizontal push calls ChangeValue once until the stick recentres. The default action either
 * backs out through MenuManager or opens _subMenuItems as a submenu titled with the GameObject's
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuItem : MonoBehaviour
{
	[SerializeField]
	protected Text _text;
	[SerializeField]
	protected string _name;
	[SerializeField]
	private Color _activeColor;
	[SerializeField]
	private Color _idleColor;
	[SerializeField]
	private MenuItem[] _subMenuItems;
	[SerializeField]
	private MenuManager _menuManager;
	[SerializeField]
	private bool _backButton;

	private bool _inputLocked;
	private bool _active;

	protected virtual void Start ()
	{
		_text.text = _name;
	}

	private void Update ()
	{
		if (!_active)
			return;
		
		// Confirm is checked before the input lock, so it works while the stick is held.
		if (U.GetButtonDown(ButtonType.JUMP) || Input.GetKeyDown (KeyCode.Return))
		{
			PerformAction ();
		}

		if (_inputLocked)
		{
			// Unlocking below 0.25 while triggering above 0.5 keeps a stick near the threshold
			// from repeating changes.
			if (Mathf.Abs (U.GetAxis (AxisType.HORIZONTAL)) < 0.25f)
				_inputLocked = false;
		}

		if (_inputLocked)
			return;
		
		if (U.GetAxis (AxisType.HORIZONTAL) > 0.5f)
		{
			ChangeValue (1);
		}

		if (U.GetAxis (AxisType.HORIZONTAL) < -0.5f)
		{
			ChangeValue (-1);
		}
	}

	/// <summary>
	/// The base version only sets the lock; overrides should call it to keep one change per push.
	/// </summary>
	protected virtual void ChangeValue (int i)
	{
		_inputLocked = true;
	}

	public virtual void Activate ()
	{
		_active = true;
		_text.color = _activeColor;
	}

	public virtual void Deactivate ()
	{
		_active = false;
		_text.color = _idleColor;
	}

	public virtual void PerformAction ()
	{
		Deactivate ();
		if (_backButton)
		{
			_menuManager.BackOutOfMenu ();
		}
		else if (_subMenuItems.Length > 0)
		{
			// The item deactivates first and re-activates only when it opens a submenu. The title
			// is the GameObject name in upper case.
			_menuManager.OpenSubMenu (_subMenuItems, name.ToUpper ());
			Activate ();
		}
	}
}
