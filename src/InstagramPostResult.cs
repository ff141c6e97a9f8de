/// <summary>
/// Instagramストーリー投稿APIのレスポンス
/// </summary>
public enum InstagramPostResult
{
	/// <summary>
	/// Zero means success; values 1 to 4 name distinct failure causes.
	/// </summary>
	RESULT_OK = 0,
	NO_APPLICATION_INSTALLED = 1,
	USER_CANCELLED = 2,
	SYSTEM_VERSION_ERROR = 3,
	INTERNAL_EXCEPTION = 4
}
