/*
 * Inspector-editable boss attack zone: a trigger box, an exclusion box and a suffix.
 */
using UnityEngine;

[System.Serializable]
public struct BossAttackZoneData {
    public BoxCollider2D Zone;  
    public BoxCollider2D ExclusionZone;
    public string Suffix;
}
