/// <summary>
/// Portal locations, with None as the zero default for no location.
/// </summary>
public enum PortalLocation {
    None, 
    Farm, 
    Yakyakistan, 
    Cave, 
    Cloud
}
