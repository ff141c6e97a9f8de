/// <summary>
/// Package delivery modes: RELIABLE takes 0 and UNRELIABLE takes 1.
/// </summary>
public enum GP_RTM_PackageType
{
    RELIABLE = 0,
    UNRELIABLE = 1
}
