using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// Shown while a player nearby is searched for: the countdown, the cancel button and hints.
	/// </summary>
	public class SearchFriendNearView : SearchMatchingView
	{
		public SearchFriendNearView(Action timeoutCallback, Action cancelCallback)
			: base("SearchFriendNearView", timeoutCallback, cancelCallback)
		{
		}
	}
}
