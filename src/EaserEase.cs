/// <summary>
/// Declares a single member, test, which takes the default value 0.
/// </summary>
public enum EaserEase
{
    test
}
