/// <summary>
/// Supported languages; English is the only value and so the default.
/// </summary>
public enum Languages {
    ENGLISH
}
