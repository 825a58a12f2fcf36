/// <summary>
/// Internal typing state, either typing or idle, with TYPING as the zero default.
/// </summary>
enum TypingStates
{
    TYPING,
    IDLE
}
