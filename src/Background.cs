/*
 * Background kinds, with None as the zero default, each paired with a GameObject.
 */
using UnityEngine;

public enum Background {
    None = 0,
    DiscordSwirls
}

[System.Serializable]
public struct BackgroundData {
    public Background BackgroundType;
    public GameObject Object;
}
