/*
 * Controller kinds, with XBOX as zero and so the default value.
 */
using UnityEngine;

public enum ControlType {
    XBOX = 0,
    KEYBOARD,
    PS4
}
