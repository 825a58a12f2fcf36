// Stands in for Steam (Steamworks): the scene object that starts the API and delivers its call results.
using Steamworks;
using UnityEngine;

/// <summary>
/// Starts Steam when it wakes and delivers Steam's call results every frame.
/// </summary>
public class SteamManager : MonoBehaviour
{
	/// <summary>True once a SteamManager has woken and started Steam.</summary>
	public static bool Initialized { get; internal set; }

	private void Awake()
	{
		Initialized = SteamAPI.Init();
	}

	private void Update()
	{
		SteamAPI.RunCallbacks();
	}
}
