/// <summary>
/// Unknown is 0, so an unset value reads as unknown gender.
/// </summary>
public enum GoogleGender
{
	/// <summary>
	/// 不明
	/// </summary>
	Unknown = 0, 
	
	/// <summary>
	/// 男
	/// </summary>
	Male    = 1,
	
	/// <summary>
	/// 女
	/// </summary>
	Female  = 2,
}
