/// <summary>
/// Four in-app purchase outcomes, implicitly valued 0 to 3, from success to cancelled.
/// </summary>
public enum GADInAppResolution
{
    RESOLUTION_SUCCESS,
    RESOLUTION_FAILURE,
    RESOLUTION_INVALID_PRODUCT,
    RESOLUTION_CANCELLED
}
