using System;
using System.Collections;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// Root of the battle tab: the choice between playing alone (quests and CPU events) and playing
	/// against players, plus the friend battle. It fetches the top information on each Appear and
	/// hands it to the screen chosen; a destination content given on Appear goes straight on to the
	/// screen that holds it.
	/// </summary>
	public class BattleTopViewController : AppViewController
	{
		private MutableTopInfoModel mTopInfoModel;
		private TopInfoAPICache mTopInfoCache;

		private MovieClip mTopView_mc;
		private UIShiftDownButton mVsCpu_btn;
		private UIShiftDownButton mVsPlayer_btn;
		private UIShiftDownButton mFriend_btn;

		public BattleTopViewController(DisplayObjectContainer container) : base(container)
		{
			Content = Content.BATTLE_TOP;
			Title = "戰鬥";
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			StopAppearTask();
			RemoveViews();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveViews();
			DestroyTopInfoCache();
			base.Destroy();
		}

		public override bool ProfileHeaderHidden()
		{
			return false;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.VS_PLAYER;
		}

		private void StartAppearTask()
		{
			MainScene.Instance.Lock(true);

			// The options are read now: a push below replaces them with the next screen's.
			Content destinationContent = mDestinationContent;
			INavigationOptions navigationOptions = CurrentNavigationOptions;

			RunAppearTask(
				LoadSwfBundles(LinkageSWF.VS_TOP),
				RetrieveTopInfo(),
				Routine.Func(() =>
				{
					MainScene.Instance.Unlock();
					if (!NavigateIfRequired(destinationContent, navigationOptions))
					{
						AddViews(destinationContent == Content.BATTLE_TOP_WITH_FRIEND_FOCUS);
					}
				}));
		}

		private IEnumerator RetrieveTopInfo()
		{
			bool waiting = true;
			DestroyTopInfoCache();
			mTopInfoCache = new TopInfoAPICache();
			mTopInfoCache.Retrieve((topInfo) =>
			{
				mTopInfoModel = topInfo;
				waiting = false;
			}, (apiError) =>
			{
				StopAppearTask();
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
			});

			while (waiting)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Goes on to the screen holding the destination: the single player top for quests and CPU
		/// battles, the player battle top for everything played against others. Returns false when
		/// the destination is this screen.
		/// </summary>
		private bool NavigateIfRequired(Content destinationContent, INavigationOptions navigationOptions)
		{
			switch (destinationContent)
			{
				case Content.VS_CPU_TOP:
				case Content.QUEST_AREA:
				case Content.QUEST_STAGE:
					PushVsCpuTopViewController(destinationContent, navigationOptions);
					return true;

				case Content.VS_PLAYER_TOP:
				case Content.VS_PLAYER_TOP_FOCUS_DAIRY_COLOSSEUM:
				case Content.CLASS_MATCH_TOP:
				case Content.PRACTICE_BATTLE_TOP:
				case Content.CUSTOM_BATTLE_TOP:
				case Content.CUSTOM_BATTLE_ENTRY_TERM:
				case Content.CUSTOM_BATTLE_BATTLE_TERM:
					PushVsPlayerTopViewController(destinationContent, navigationOptions);
					return true;
			}
			return false;
		}

		private void AddViews(bool focusFriend)
		{
			RemoveViews();

			mTopView_mc = LinkageSWF.CreateMovieClip(LinkageSWF.VS_TOP, "BattleTopView");
			mView_mc.addChild(mTopView_mc);
			LayoutUtils.FitToStageWidth(mTopView_mc);
			mTopView_mc.y = LayoutUtils.NAV_BAR_H + LayoutUtils.PROFILE_HEADER_H;

			mVsCpu_btn = new UIShiftDownButton(mTopView_mc.AsMovieClip("vs_cpu_btn"), (sender) =>
			{
				PushVsCpuTopViewController(Content.UNKNOWN, null);
			});
			mVsPlayer_btn = new UIShiftDownButton(mTopView_mc.AsMovieClip("vs_player_btn"), (sender) =>
			{
				PushVsPlayerTopViewController(Content.UNKNOWN, null);
			});
			mFriend_btn = new UIShiftDownButton(mTopView_mc.AsMovieClip("friend_btn"), (sender) =>
			{
				PushFriendSearchViewController();
			});

			// Opened for the friend battle, a focus mark points the player at its button.
			mTopView_mc.AsMovieClip("friend_focus_mc").visible = focusFriend;
		}

		private void RemoveViews()
		{
			if (mVsCpu_btn != null)
			{
				mVsCpu_btn.Destroy();
				mVsCpu_btn = null;
			}
			if (mVsPlayer_btn != null)
			{
				mVsPlayer_btn.Destroy();
				mVsPlayer_btn = null;
			}
			if (mFriend_btn != null)
			{
				mFriend_btn.Destroy();
				mFriend_btn = null;
			}
			if (mTopView_mc != null)
			{
				mView_mc.removeChild(mTopView_mc);
				mTopView_mc = null;
			}
		}

		private void DestroyTopInfoCache()
		{
			if (mTopInfoCache != null)
			{
				mTopInfoCache.Destroy();
				mTopInfoCache = null;
			}
		}

		private void PushVsCpuTopViewController(Content destinationContent, INavigationOptions navigationOptions)
		{
			var controller = new VsCpuTopViewController(NavigationController.ContentView, mTopInfoModel);
			NavigationController.PushViewController(controller, destinationContent, navigationOptions);
		}

		private void PushVsPlayerTopViewController(Content destinationContent, INavigationOptions navigationOptions)
		{
			var controller = new VsPlayerTopViewController(NavigationController.ContentView, mTopInfoModel);
			NavigationController.PushViewController(controller, destinationContent, navigationOptions);
		}

		private void PushFriendSearchViewController()
		{
			var controller = new FriendSearchViewController(NavigationController.ContentView);
			NavigationController.PushViewController(controller);
		}
	}
}
