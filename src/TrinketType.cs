/*
 * Trinket kinds, covering items, keys and ability entries, with GoldenApple as the zero default.
 */
using UnityEngine;

public enum TrinketType {
    GoldenApple, Hat, Teeth, Sapphire, Cape, Snowman,
    Key, BlueKey, GreenKey, PurpleKey, TeleballAbility,
    FrogFeetAbility, GrappleAbility, AbsorbAbility, SlowfallAbility,
    WhirlWand, DashAbility, AirDashAbility, TargetedGrappleAbility,
    EnemyGrappleAbility
}
