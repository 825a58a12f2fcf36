using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens and closes the menu on the MENU button, moves between its items on the vertical axis and
/// keeps the stack of submenus opened from them, which the BACK button backs out of.
/// </summary>
public class MenuManager : MonoBehaviour
{
	[SerializeField]
	private MenuItem[] _rootItems;
	[SerializeField]
	private Text _title;
	[SerializeField]
	private GameObject _menu;

	//The menus above the current one, with their titles and selected items
	private readonly Stack<(MenuItem[] items, string title, int index)> _parents = new Stack<(MenuItem[], string, int)> ();
	private MenuItem[] _items;
	private int _index;
	private string _rootTitle;
	private bool _inputLocked;

	public bool Active { get; private set; }

	private void Awake ()
	{
		_rootTitle = _title.text;
	}

	private void Update ()
	{
		if (U.GetButtonDown (ButtonType.MENU, true))
		{
			if (Active)
				Close ();
			else
				Open ();
			return;
		}

		if (!Active)
			return;

		if (U.GetButtonDown (ButtonType.BACK, true))
		{
			BackOutOfMenu ();
			return;
		}

		var axis = U.GetAxis (AxisType.VERTICAL);
		// As in MenuItem, the stick has to return within 0.25 before another move is accepted.
		if (_inputLocked && Mathf.Abs (axis) < 0.25f)
			_inputLocked = false;
		if (_inputLocked || Mathf.Abs (axis) <= 0.5f)
			return;

		_inputLocked = true;
		// Up is positive and moves to the item above.
		_items[_index].Deactivate ();
		_index = _index.AddLooped (axis > 0 ? -1 : 1, _items.Length);
		_items[_index].Activate ();
	}

	/// <summary>
	/// Shows <paramref name="items"/> under <paramref name="title"/> in place of the current items; <see cref="BackOutOfMenu"/> returns to them
	/// </summary>
	public void OpenSubMenu (MenuItem[] items, string title)
	{
		_parents.Push ((_items, _title.text, _index));
		_items.SetActive (false);
		Show (items, title);
	}

	/// <summary>
	/// Returns to the menu above, or closes the menu at the top
	/// </summary>
	public void BackOutOfMenu ()
	{
		if (_parents.Count == 0)
		{
			Close ();
			return;
		}

		_items.Reset ();
		_items.SetActive (false);
		var parent = _parents.Pop ();
		_items = parent.items;
		_index = parent.index;
		_items.SetActive (true);
		_items[_index].Activate ();
		_title.text = parent.title;
	}

	private void Open ()
	{
		Active = true;
		_inputLocked = false;
		_menu.SetActive (true);
		Show (_rootItems, _rootTitle);
	}

	private void Close ()
	{
		Active = false;
		_items.Reset ();
		_items.SetActive (false);
		_parents.Clear ();
		_menu.SetActive (false);
	}

	private void Show (MenuItem[] items, string title)
	{
		_items = items;
		_index = 0;
		_items.SetActive (true);
		_items.Reset ();
		_items[0].Activate ();
		_title.text = title;
	}
}
