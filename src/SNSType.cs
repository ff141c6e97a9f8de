/// <summary>
/// Social network kinds valued 1 to 4, with UNKNOWN as 0.
/// </summary>
public enum SNSType
{
    UNKNOWN  = 0,
    LINE     = 1,
    TWITTER  = 2,
    FACEBOOK = 3,
    ICAN     = 4,
}
