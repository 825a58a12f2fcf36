/*
 * Inspector-editable attack zone: trigger and exclusion boxes, suffix, cooldown and an enrage
 * factor limited to 0–1.
 */
using UnityEngine;

[System.Serializable]
public struct AttackZoneData {
    public BoxCollider2D Zone, ExclusionZone;

    public string Suffix;

    public float AttackRetriggerCooldown;

    [Range(0f, 1f)]
    public float CooldownEnrageFactor;
}
