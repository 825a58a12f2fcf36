/*
 * Holds global settings as a singleton: input device detection, confirm-button sprites, tuning
 * values and screen resolution. Start restores the saved resolution from PlayerPrefs, defaulting
 * to 1440 by 960, and applies it. ApplyTempResolution commits the tempRes values, saves them and
 * reapplies.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Settings : MonoBehaviour
{
	public static Settings instance;

	public bool Debug;
	public string InputSuffix;
	public string ButtonSuffix = "XBOX";
	public string AxisSuffix = "XBOX";

	public Sprite PressSprite;
	
	public Sprite XboxConfirmUI;
	public Sprite KeyboardConfirmUI;
	public Sprite PS4ConfirmUI;

	public float JumpCoinRespawn;
	public float EnemyRespawn;
	public float SnowBuildUpRate;
	public float StickySnowRespawn;
	public float BrakingPlatformDelay;
	public float BrakingPlatformRespawnDelay;

	public ControlType CurrentControlType;

	public int tempResX;
	public int tempResY;
	public int currentResX;
	public int currentResY;
	private const string RES_X = "res_x";
	private const string RES_Y = "res_y";
	
	public int tempSaveSlot;

	public static DistributionChannel BuildChannel = DistributionChannel.Steam;

	public enum DistributionChannel
	{
		Direct,
		Steam
	}

	void Awake ()
	{
		if(instance == null)
		{
			instance = this;
		}

		if(instance != this)
		{
			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start ()
	{
		currentResX = PlayerPrefs.GetInt(RES_X, 1440);
		currentResY = PlayerPrefs.GetInt(RES_Y, 960);
		ApplyRes();
	}

	
	// Update is called once per frame
	void Update ()
	{
		// Whichever device moves an axis past 0.05 in a frame becomes current, and the keyboard
		// wins when both move. Keyboard input changes only AxisSuffix and leaves ButtonSuffix as
		// it was.
		if (Mathf.Abs(Input.GetAxisRaw("Horizontal KB")) > 0.05f || Mathf.Abs(Input.GetAxisRaw("Vertical KB"))> 0.05f)
		{
			CurrentControlType = ControlType.KEYBOARD;
			AxisSuffix = "KB";
		}
		else if (Mathf.Abs(Input.GetAxisRaw("Horizontal XBOX")) > 0.05f || Mathf.Abs(Input.GetAxisRaw("Vertical XBOX")) > 0.05f)
		{
			CurrentControlType = ControlType.XBOX;
			AxisSuffix = "XBOX";
			ButtonSuffix = "XBOX";
		}
	}

	public void ApplyTempResolution()
	{
		currentResX = tempResX;
		currentResY = tempResY;
		PlayerPrefs.SetInt(RES_X, currentResX);
		PlayerPrefs.SetInt(RES_Y, currentResY);
		ApplyRes();
	}

	private void ApplyRes()
	{
		// A stored 1 by 1 resolution selects fullscreen-window mode at 1440 by 960; any other size
		// is applied windowed.
		if (currentResX == 1 && currentResY == 1)
		{
			Screen.SetResolution(1440, 960, FullScreenMode.FullScreenWindow);
		}
		else
		{
			Screen.SetResolution(currentResX, currentResY, FullScreenMode.Windowed);
		}
	}

	public Sprite GetConfirmSprite()
	{
		switch (CurrentControlType)
		{
			case ControlType.XBOX:
				return XboxConfirmUI;
			case ControlType.KEYBOARD:
				return KeyboardConfirmUI;
			case ControlType.PS4:
				return PS4ConfirmUI;
			default:
				// Control types other than these three throw.
				throw new System.ArgumentOutOfRangeException();
		}
	}
}
