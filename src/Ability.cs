/// <summary>
/// Ability values that U.Can checks and U.Unlock unlocks through GameManager.
/// </summary>
public enum Ability {
   Hover,
   DirectionalHover,
   ChargeShot
}
