/// <summary>
/// Selects which raw input axis U.GetAxis reads, horizontal or vertical.
/// </summary>
public enum AxisType {
    HORIZONTAL, VERTICAL
}
