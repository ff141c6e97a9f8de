/// <summary>
/// Top banner kinds with explicit values; UNKNOWN is 0 and CUP is 4.
/// </summary>
public enum TopBannerType
{
	UNKNOWN = 0,

	NOTICE = 1,
    GACHA = 2,
    TRAINING_MATCH_INCENTIVE = 3,
    CUP = 4
}
