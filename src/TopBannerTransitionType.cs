/// <summary>
/// Top banner transition kinds: none, webview, browser or transition, valued 0 to 3.
/// </summary>
public enum TopBannerTransitionType
{
	NONE = 0,

	WEBVIEW = 1,
	BROWSER = 2,
	TRANSITION = 3
}
