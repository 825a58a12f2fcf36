/*
 * On start, sends this level's eight palette colors to the shader manager, then registers its own
 * GameObject with GameManager as the newly loaded room.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// The eight colors are passed to SetPalette in field order.
	/// </summary>
	[SerializeField]
	private Color _palette1;
	[SerializeField]
	private Color _palette2;
	[SerializeField]
	private Color _palette3;
	[SerializeField]
	private Color _palette4;
	[SerializeField]
	private Color _palette5;
	[SerializeField]
	private Color _palette6;
	[SerializeField]
	private Color _palette7;
	[SerializeField]
	private Color _palette8;

	/// <summary>
	/// The room size, which LevelChangeTrigger and CameraFollow also measure in.
	/// </summary>
	public const float SCREEN_WIDTH = 14.5f;
	public const float SCREEN_HEIGHT = 9.5f;

	private void Start()
	{
		GameManager.instance.ShaderManager.SetPalette(
			_palette1, 
			_palette2,
			_palette3,
			_palette4,
			_palette5,
			_palette6,
			_palette7,
			_palette8);
		GameManager.instance.NewRoomLoaded(this.gameObject);
	}
}
