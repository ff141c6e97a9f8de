/// <summary>
/// Defines availiable message types for a room
/// </summary>
public enum GP_RTM_MessageType
{
    /// <summary>
    /// Same numbers as GP_RTM_PackageType: Reliable is 0, Unreliable is 1.
    /// </summary>
    Reliable = 0,
    Unreliable = 1
}
