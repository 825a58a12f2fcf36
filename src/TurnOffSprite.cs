/*
 * Hides the attached SpriteRenderer once at start while the GameObject stays active.
 */
using UnityEngine;

public class TurnOffSprite : MonoBehaviour
{
    void Start()
    {
        GetComponent<SpriteRenderer>().enabled = false;
    }
}
