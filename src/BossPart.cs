/*
 * Holds a boss part's renderer plus its regular and hurt sprites.
 */
using UnityEngine;

[System.Serializable]
public struct BossPart 
{
    public SpriteRenderer Renderer;
    public Sprite RegularSprite;
    public Sprite HurtSprite;
}
