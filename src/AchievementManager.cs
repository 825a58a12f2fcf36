using Steamworks;
using UnityEngine;

/// <summary>
/// Unlocks achievements on Steam, under the achievement's enum name.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    public void UnlockAchievement(Achievement achievement)
    {
        if (!SteamManager.Initialized)
            return;
        SteamUserStats.SetAchievement(achievement.ToString());
        SteamUserStats.StoreStats();
    }
}
