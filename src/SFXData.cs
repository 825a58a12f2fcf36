/*
 * Serializable sound entry: an SFXType key, a default volume and several clips.
 */
using UnityEngine;

[System.Serializable]
public struct SFXData {
    public SFXType Type;
    public float DefaultVolume;
    public AudioClip[] Clips;
}
