/*
 * Serializable pairing of an object to spawn with its spawn origin transforms.
 */
using UnityEngine;

[System.Serializable]
public struct FireData {
    public GameObject ToSpawn;
    public Transform[] SpawnOrigin;
}
