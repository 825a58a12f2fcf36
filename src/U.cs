using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Static helpers shared across the game; every member reads from or forwards to GameManager,
/// Settings or Unity's Input and Time.
/// </summary>
public class U {
    public static bool Can(Ability toCheck) {
        return GameManager.instance.AbilitiesUnlocked(toCheck);
    }

    public static bool Unlock(Ability toUnlock) {
        return GameManager.instance.UnlockAbility(toUnlock);
    }
    
    /// <summary>
    /// Returns true only on the frame the button goes down; the input name is the button word, a
    /// space, then Settings.instance.ButtonSuffix, so each pair must exist in the Input Manager.
    /// </summary>
    public static bool GetButtonDown(ButtonType button, bool ignoreTimescale = false) {
        // The ignoretimescale param is used to indicate when input should be received when time is halted.
        // However, there's also a case where we pause time when you interact with something
        // that shows dialogue, so we must know to not actually honor this when time is halted
        if(!ignoreTimescale && Time.timeScale < 0.01f) return false; 

        var suffix = Settings.instance.ButtonSuffix;
        switch(button) {
            case ButtonType.JUMP: return Input.GetButtonDown("Jump " + suffix);
            case ButtonType.HOVER: return Input.GetButtonDown("Hover " + suffix);
            case ButtonType.BACK: return Input.GetButtonDown("Back " + suffix);
            case ButtonType.MAP: return Input.GetButtonDown("Map " + suffix);
            case ButtonType.FIRE: return Input.GetButtonDown("Fire " + suffix);
            case ButtonType.MENU: return Input.GetButtonDown("Menu " + suffix);
            default: return false;
        }
    }

    /// <summary>
    /// Same gating and naming as GetButtonDown, but true on every frame the button is held.
    /// </summary>
    public static bool GetButton(ButtonType button, bool ignoreTimescale = false) {
        // The ignoretimescale param is used to indicate when input should be received when time is halted.
        // However, there's also a case where we pause time when you interact with something
        // that shows dialogue, so we must know to not actually honor this when time is halted
        if(!ignoreTimescale && Time.timeScale < 0.01f) return false;

        var suffix = Settings.instance.ButtonSuffix;
        switch(button) {
            case ButtonType.JUMP: return Input.GetButton("Jump " + suffix);
            case ButtonType.HOVER: return Input.GetButton("Hover " + suffix);
            case ButtonType.BACK: return Input.GetButton("Back " + suffix);
            case ButtonType.MAP: return Input.GetButton("Map " + suffix);
            case ButtonType.FIRE: return Input.GetButton("Fire " + suffix);
            case ButtonType.MENU: return Input.GetButton("Menu " + suffix);
            default: return false;
        }
    }

    /// <summary>
    /// Same gating and naming as GetButtonDown, but true only on the frame the button is released.
    /// </summary>
    public static bool GetButtonUp(ButtonType button, bool ignoreTimescale = false) {
        // The ignoretimescale param is used to indicate when input should be received when time is halted.
        // However, there's also a case where we pause time when you interact with something
        // that shows dialogue, so we must know to not actually honor this when time is halted
        if(!ignoreTimescale && Time.timeScale < 0.01f) return false;

        var suffix = Settings.instance.ButtonSuffix;
        switch(button) {
            case ButtonType.JUMP: return Input.GetButtonUp("Jump " + suffix);
            case ButtonType.HOVER: return Input.GetButtonUp("Hover " + suffix);
            case ButtonType.BACK: return Input.GetButtonUp("Back " + suffix);
            case ButtonType.MAP: return Input.GetButtonUp("Map " + suffix);
            case ButtonType.FIRE: return Input.GetButtonUp("Fire " + suffix);
            case ButtonType.MENU: return Input.GetButtonUp("Menu " + suffix);
            default: return false;
        }
    }

    /// <summary>
    /// Uses the raw axis, so values snap to -1, 0 or 1 on digital input with no smoothing; this
    /// check ignores time scale, so the axis still reads while time is halted.
    /// </summary>
    public static float GetAxis(AxisType axis) {
        var suffix = Settings.instance.AxisSuffix;
        switch(axis) {
            case AxisType.HORIZONTAL: return Input.GetAxisRaw("Horizontal " + suffix);
            case AxisType.VERTICAL: return Input.GetAxisRaw("Vertical " + suffix);
            default: return 0f;
        }
    }

    public static float ShakeScale() {
        return GameManager.instance.ShakeScale;
    }

    /// <summary>
    /// InverseLerp clamps to 0..1, so results never leave toA..toB; e.g. mapping 15 from 10..20
    /// onto 0..100 gives 50, and 25 gives 100.
    /// </summary>
    public static float MapViaLerp(float fromA, float fromB, float value, float toA, float toB) {
        float lerp = Mathf.InverseLerp(fromA, fromB, value);
        return Mathf.Lerp(toA, toB, lerp);
    }

    public static Vector2 MapViaLerp(float fromA, float fromB, float value, Vector2 toA, Vector2 toB) {
        float lerp = Mathf.InverseLerp(fromA, fromB, value);
        return Vector2.Lerp(toA, toB, lerp);
    }

    /// <summary>
    /// The cast truncates toward zero, so positions 3.9 and -0.5 become 3 and 0; two objects within
    /// the same unit cell and prefix share an ID.
    /// </summary>
    public static string CheckableID(string prefix, Vector3 pos) {
        return prefix + "_" + ((int)pos.x) + "," + ((int) pos.y);
    }

    /// <summary>
    /// E.g. 3723045 ms gives "1h02m03s045"; hours are not wrapped, so 100 hours print as "100h".
    /// </summary>
    public static string HumanReadableMilliseconds(int timeInMillis) {
        var millis = timeInMillis % 1000;
        var seconds = timeInMillis / 1000;
        var minutes = seconds / 60;
        var hours = minutes / 60;
        seconds = seconds % 60;
        minutes = minutes % 60;

        return hours.ToZeroFilledString(1) + "h" + minutes.ToZeroFilledString(2) + "m" 
            + seconds.ToZeroFilledString(2) + "s" + millis.ToZeroFilledString(3);
    }

    /// <summary>
    /// Leftover milliseconds are dropped, not rounded: 59999 ms prints as "0h00m59s".
    /// </summary>
    public static string HumanReadableSeconds(int timeInMillis) {
        var seconds = timeInMillis / 1000; // seconds has no decimal place
        var minutes = seconds / 60;
        var hours = minutes / 60;
        seconds = seconds % 60;
        minutes = minutes % 60;
        return hours.ToZeroFilledString(1) + "h" + minutes.ToZeroFilledString(2) + "m" 
            + seconds.ToZeroFilledString(2) + "s";
    } 

    // Speedrunning is hours:minutes:seconds, minute/second w/ 2 zero filled
    public static string HumanReadableSpeedrunFormat(int timeInMillis) {
        // E.g. 3723045 ms gives "1:02:03"; milliseconds are truncated away.
        var seconds = timeInMillis / 1000; // seconds has no decimal place
        var minutes = seconds / 60;
        var hours = minutes / 60;
        seconds = seconds % 60;
        minutes = minutes % 60;
        return hours.ToZeroFilledString(1) +":"+ minutes.ToZeroFilledString(2) + ":" + seconds.ToZeroFilledString(2);
    }

    /// <summary>
    /// Built on unscaled time, so it keeps counting while Time.timeScale is zero.
    /// </summary>
    public static long TimeInMilliseconds() {
        return (long) (Time.unscaledTime * 1000);
    }
}
