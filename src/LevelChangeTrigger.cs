/*
 * When the player enters, queues the adjacent room through GameManager with a spawn position. A
 * non-zero _absoluteEntryPosition is used as given. Otherwise the position is built from the
 * _entryPosition grid cell times the room size from LevelManager, plus base offsets that differ
 * for horizontal and vertical transitions. A vertical trigger into row 0 also checks Gravity's
 * velocity before it acts.
 */
using UnityEngine;

public class LevelChangeTrigger : PlayerTrigger
{
	[SerializeField]
	private GameObject m_AdjacentLevelPiece;
	[SerializeField]
	private Vector2Int _entryPosition;
	[SerializeField]
	private Vector2 _absoluteEntryPosition;
	[SerializeField]
	private bool _verticalTransition;
	
	private const float BASE_X = 1.5f; 
	private const float BASE_Y = 7.5f;
	
	private const float OFFSET_X = 1.0f;

	private const float VERT_BASE_X = 17f;
	private const float VERT_BASE_Y = -1f;
	private const float VERT_OFFSET_Y = 2f;

	private Gravity grav;

	private void Start()
	{ 
		// Only vertical triggers into row 0 fetch Gravity. For all other triggers grav stays null
		// and the velocity check is skipped.
		if (_verticalTransition && _entryPosition.y == 0)
		{
			grav = Gravity.instance;
		}
	}

	protected override void OnPlayerEnter ()
	{
		base.OnPlayerEnter ();

		// Vector2.zero means unset, so an absolute entry at exactly (0,0) falls through to the
		// grid calculation.
		if (_absoluteEntryPosition != Vector2.zero)
		{
			GameManager.instance.QueueNewRoom(m_AdjacentLevelPiece, _absoluteEntryPosition, false, false, false);
		} else if (_verticalTransition)
		{
			// The trigger does nothing while velocity is zero or negative.
			if (grav != null && grav.Velocity <= 0f)
				return;
			
			// Entry (1,0) gives x = 17 + 14.5 = 31.5 and y = -1, with the last flag true. Entry
			// (0,1) gives x = 17 and y = -1 + 2 + 9.5 = 10.5.
			GameManager.instance.QueueNewRoom(m_AdjacentLevelPiece, new Vector2(VERT_BASE_X +
			                                                                    LevelManager.SCREEN_WIDTH * _entryPosition.x,
                                                                          VERT_BASE_Y +
			                                                                    (_entryPosition.y == 0 ? 0 : VERT_OFFSET_Y) +
			                                                                    LevelManager.SCREEN_HEIGHT * _entryPosition.y), false, false, _entryPosition.y == 0);
		}
		else
		{
			// Entry (0,0) gives (1.5, 7.5). Entry (1,0) adds the 1.0 offset: x = 1.5 + 1 + 14.5 =
			// 17, y = 7.5.
			GameManager.instance.QueueNewRoom(m_AdjacentLevelPiece, new Vector2(BASE_X +
				(_entryPosition.x == 0 ? 0 : OFFSET_X) +
			                                                                    LevelManager.SCREEN_WIDTH * _entryPosition.x,
			                                                                    BASE_Y +
			                                                                    LevelManager.SCREEN_HEIGHT * _entryPosition.y), false, false, false);
		}
	}
}
