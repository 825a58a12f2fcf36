/// <summary>
/// The comments group achievements into main, stat-adjustment and sub-achievement ranges.
/// </summary>
public enum Achievement
{
   // Main Achievements
   Boss1,
   Boss2,
   Boss3,
   Boss4,
   // Player Stat Adjustments
   MaxHealth,
   MaxDamage,
   MaxSpeed,
   // End Player Stat Adjustments
   Upgrade,
   Explorer,
   Engineering,
   Navigation,
   Crew,
   Waste,
   Speedrun,
   // Subachievements
   HundredPercent,
   Pacifist,
   NoDeaths,
   NoDamage
   // End Subachievements
}
