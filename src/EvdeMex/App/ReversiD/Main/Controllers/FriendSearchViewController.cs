/*
 * Screen for entering a friend ID. After the FRIEND assets load, it builds the search view.
 * Submitting an ID stores it and pushes FriendApplyViewController. When that controller reports a
 * result, this one pops it and clears the stored ID only on success.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class FriendSearchViewController : AppViewController
	{
		/// <summary>
		/// Survives rebuilds of the search view. Disappear destroys the view, and
		/// AddFriendSearchView refills the field from this value.
		/// </summary>
		string mFriendId;
		FriendSearchView mSearchView_mc;

		public FriendSearchViewController(DisplayObjectContainer container) : base(container)
		{
			Content = global::Content.FRIEND_SEARCH;
			Title = "戰友 搜尋";

			mFriendId = string.Empty;
		}

		public override void Appear(bool animated, global::Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			RunAppearTask(LoadSwfBundles(EvdeMex.App.ReversiD.Assets.LinkageSWF.FRIEND), EvdeMex.App.ReversiD.Utils.Routine.Func(AddFriendSearchView));
		}

		public override void Disappear(bool animated)
		{
			RemoveFriendSearchView();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveFriendSearchView();
			base.Destroy();
		}

		void AddFriendSearchView()
		{
			RemoveFriendSearchView();
			mSearchView_mc = new FriendSearchView((friendId) =>
			{
				mFriendId = friendId;
				PushApplyViewController();
			});
			mSearchView_mc.FriendId = mFriendId;
			mView_mc.addChild(mSearchView_mc);
		}

		void RemoveFriendSearchView()
		{
			if(mSearchView_mc != null)
			{
				mSearchView_mc.Destroy();
				mView_mc.removeChild(mSearchView_mc);
				mSearchView_mc = null;
			}
		}

		void PushApplyViewController()
		{
			// Every result pops the apply screen. Only success clears the ID, so after a failure
			// or cancel the field comes back filled.
			FriendApplyViewController controller = new FriendApplyViewController(NavigationController.ContentView, mFriendId, (sender, result) =>
			{
				switch(result)
				{
					case FriendApplyViewController.RESULT_SUCCESS:
					{
						// 申請したら検索キーリセット
						mFriendId = string.Empty;
						break;
					}
					case FriendApplyViewController.RESULT_FAILURE:
					{
						break;
					}
					case FriendApplyViewController.RESULT_CANCEL:
					{
						break;
					}
				}
				NavigationController.PopViewController();
			});
			NavigationController.PushViewController(controller);
		}
	}
}
