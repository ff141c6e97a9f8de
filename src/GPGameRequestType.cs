/// <summary>
/// Defines available game request types
/// </summary>
public enum GPGameRequestType
{
    /// <summary>
    /// The invitation type of the entry is GIFT.
    /// </summary>
    TYPE_GIFT = 1,
    
    /// <summary>
    /// The invitation type of the entry is WISH.
    /// </summary>
    TYPE_WISH = 2
}
