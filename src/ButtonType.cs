/// <summary>
/// Logical buttons that U maps to input names like "Jump " plus a settings suffix.
/// </summary>
public enum ButtonType {
    JUMP, HOVER, BACK, MAP, FIRE, MENU
}
