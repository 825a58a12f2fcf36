/*
 * Serializable single audio clip with its default playback volume.
 */
using UnityEngine;

[System.Serializable]
public struct CustomSFXData {
    public float DefaultVolume;
    public AudioClip Clip;
}
