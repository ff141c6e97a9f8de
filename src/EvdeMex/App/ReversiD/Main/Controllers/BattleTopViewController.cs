using System;
using System.Collections;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Notifications;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// Root of the battle tab and the home of the game: on each Appear it checks the assets, the
	/// login bonus, the top information (/top/info) with its result messages, the news, the
	/// player's messages and the push notices, then shows the menu: news, gift box and missions with their badges,
	/// playing alone (quests and CPU events), playing against players, the friend battle, the
	/// Othelloto lottery when a ticket is held, and Lilia's navigation. A destination content given
	/// on Appear goes straight on to the screen that holds it.
	/// </summary>
	public class BattleTopViewController : AppViewController
	{
		private MutableTopInfoModel mTopInfoModel;
		private TopInfoAPICache mTopInfoCache;
		private MessagesController mMessagesController;

		private MovieClip mTopView_mc;
		private UIShiftDownButton mVsCpu_btn;
		private UIShiftDownButton mVsPlayer_btn;
		private UIShiftDownButton mFriend_btn;
		private UIShiftDownButton mNews_btn;
		private UIShiftDownButton mGiftBox_btn;
		private UIShiftDownButton mMission_btn;
		private UIShiftDownButton mOthelloto_btn;
		private UIShiftDownButton mLiliaNav_btn;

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
			DestroyMessagesController();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveViews();
			DestroyMessagesController();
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
			// The checks of the home run only when the home itself is shown, after the first play.
			bool isHome = FirstPlayHelper.Completed && !IsOtherScreen(destinationContent);

			RunAppearTask(
				LoadSwfBundles(LinkageSWF.VS_TOP, LinkageSWF.MAIN_ASSETS),
				isHome ? CheckAssetLastModified() : Routine.Empty(),
				isHome ? CheckLoginBonus() : Routine.Empty(),
				RetrieveTopInfo(),
				isHome ? PresentResultMessagesIfExists() : Routine.Empty(),
				isHome ? CheckNews() : Routine.Empty(),
				isHome ? CheckMessages() : Routine.Empty(),
				isHome ? CheckPushNotifications() : Routine.Empty(),
				Routine.Func(() =>
				{
					MainScene.Instance.Unlock();
					if (StartFirstPlayIfRequired())
					{
						return;
					}
					// The live connection (invitations) once the battle status is known, as each tab's top connects it.
					if (isHome) { BattleStatusHelper.StartPollingUntilNewStatus(status => ConnectPvP()); }
					if (!NavigateIfRequired(destinationContent, navigationOptions))
					{
						AddViews(destinationContent == Content.BATTLE_TOP_WITH_FRIEND_FOCUS);
						PresentMissionIfNotified();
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
		/// Shows the results the server keeps for the player (cup, class match, team match, custom
		/// battle) once; a link chosen in them leads on to its screen.
		/// </summary>
		private IEnumerator PresentResultMessagesIfExists()
		{
			var messageList = mTopInfoModel == null ? null : mTopInfoModel.ResultMessageList;
			if (messageList == null || messageList.IsEmptyMessage)
			{
				yield break;
			}

			bool waiting = true;
			Content toContent = Content.UNKNOWN;
			ResultMessagesViewController.Create(messageList, (Content content) =>
			{
				mTopInfoModel.ClearResultMessageList();
				// The message alerts may have unlocked the screen; the last step unlocks it.
				MainScene.Instance.Lock(true);
				toContent = content;
				waiting = false;
			});
			while (waiting)
			{
				yield return null;
			}

			if (toContent != Content.UNKNOWN)
			{
				MainScene.Instance.Unlock();
				StopAppearTask();
				MainSceneHelper.JumpToTabContent(toContent);
			}
		}

		/// <summary>
		/// Shows the player's pending messages; a message linking into the game leads on to its
		/// screen once they are done.
		/// </summary>
		private IEnumerator CheckMessages()
		{
			bool waiting = true;
			Content toContent = Content.UNKNOWN;
			string link = null;
			DestroyMessagesController();
			mMessagesController = new MessagesController(CameraHelper.AlertLayer, false, (Content content, string linkUrl) =>
			{
				toContent = content;
				link = linkUrl;
				waiting = false;
			});
			mMessagesController.Appear(false);
			while (waiting && !mMessagesController.Completed)
			{
				yield return null;
			}
			DestroyMessagesController();
			MainScene.Instance.Lock(true);

			if (!string.IsNullOrEmpty(link))
			{
				MainScene.Instance.Unlock();
				StopAppearTask();
				MainSceneHelper.JumpToTabContent(link);
			}
			else if (toContent != Content.UNKNOWN)
			{
				MainScene.Instance.Unlock();
				StopAppearTask();
				MainSceneHelper.JumpToTabContent(toContent);
			}
		}

		/// <summary>
		/// Until the first play is completed, the home leads the player through its next step: the
		/// intro, the intro battle, the tribe test, the how-to battles, the first gacha and the
		/// player's name. Returns false once it is completed.
		/// </summary>
		private bool StartFirstPlayIfRequired()
		{
			if (FirstPlayHelper.Completed)
			{
				return false;
			}

			if (FirstPlayHelper.RequiredIntro)
			{
				IntroViewController.Create(CameraHelper.ModalLayer, (skipped) =>
				{
					FirstPlayHelper.Log(skipped ? FirstPlayLogId.OPENING_SKIP : FirstPlayLogId.INTRO_END);
					BattleNavigationHelper.MoveToFirstPlay();
				});
				return true;
			}

			if (FirstPlayHelper.RequiredFirstPlay)
			{
				BattleNavigationHelper.MoveToFirstPlay();
				return true;
			}

			if (FirstPlayHelper.RequiredTribeTest)
			{
				TribeTestNavigationController tribeTest = null;
				tribeTest = new TribeTestNavigationController(CameraHelper.ModalLayer, (ICardDeck deck) =>
				{
					tribeTest.Disappear(false);
					tribeTest.Destroy();
					tribeTest = null;
					BattleNavigationHelper.MoveToHowToBattle(deck);
				});
				tribeTest.Appear(true);
				return true;
			}

			if (FirstPlayHelper.RequiredHowToBattle)
			{
				MoveToHowToBattleWithFirstDeck();
				return true;
			}

			if (FirstPlayHelper.RequiredFirstGacha)
			{
				MainSceneHelper.SelectTab(TabContent.GACHA, Content.GACHA_TOP);
				return true;
			}

			if (FirstPlayHelper.RequiredRegisterUsername)
			{
				InputUsernameController.CreateWithTerms(CameraHelper.ModalLayer, (changed, newUsername) =>
				{
					StartAppearTask();
				});
				return true;
			}

			return false;
		}

		/// <summary>
		/// The how-to battles are played with the player's first deck, fetched in full.
		/// </summary>
		private void MoveToHowToBattleWithFirstDeck()
		{
			MainScene.Instance.Lock(true);
			BattleDeckAPI api = new BattleDeckAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, deckDetail) =>
			{
				BattleNavigationHelper.MoveToHowToBattle(deckDetail);
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
			});
			api.Send(1, DeckType.NORMAL);
		}

		/// <summary>
		/// Shows the push notices received while the game was away, once.
		/// </summary>
		private IEnumerator CheckPushNotifications()
		{
			var pendingQueue = PushNotificationManager.GetPendingPushNotifications();
			if (pendingQueue.Count == 0)
			{
				yield break;
			}
			PushNotificationManager.ClearPendingPushNotifications();

			bool waiting = true;
			PushNotificationController controller = null;
			controller = new PushNotificationController(CameraHelper.AlertLayer, pendingQueue, () =>
			{
				waiting = false;
			});
			// The notices are alerts, which must take taps inside the locked appear task.
			MainScene.Instance.Unlock();
			controller.Appear(false);
			while (waiting)
			{
				yield return null;
			}
			controller.Destroy();
			MainScene.Instance.Lock(true);
		}

		/// <summary>
		/// True for the destinations held by another screen of the tab.
		/// </summary>
		private static bool IsOtherScreen(Content destinationContent)
		{
			switch (destinationContent)
			{
				case Content.UNKNOWN:
				case Content.BATTLE_TOP:
				case Content.BATTLE_TOP_WITH_FRIEND_FOCUS:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Goes on to the screen holding the destination: the single player top for quests and CPU
		/// battles, the player battle top for everything played against others, the menu's modal
		/// screens for missions, the gift box and Othelloto. Returns false when the destination is
		/// this screen.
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

				// Back from a CPU battle: a quest returns to the quest list, an event to its own
				// battle screen, which the single player top opens from the area's id.
				case Content.BASIC_BATTLE_TERM:
					PushVsCpuTopViewController(Content.QUEST_AREA, navigationOptions);
					return true;

				case Content.EVENT_BATTLE_TERM:
				case Content.BATTLE_EVENT_TOP:
					var options = navigationOptions as NavigationOptions;
					if (options != null && options.BattleId == null && options.BattleAreaJustBefore != null)
					{
						options.BattleId = options.BattleAreaJustBefore.Id;
					}
					PushVsCpuTopViewController(Content.UNKNOWN, navigationOptions);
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

				case Content.MISSION:
					AddViews(false);
					PresentMission(false, navigationOptions.MissionTabName);
					return true;

				case Content.GIFTBOX:
					AddViews(false);
					PresentGiftBox();
					return true;

				case Content.OTHELLOTO_TOP:
					PushOthellotoTopViewController();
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
			mNews_btn = new UIShiftDownButton(mTopView_mc.AsMovieClip("news_btn"), (sender) =>
			{
				PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_NEWS, null, null);
			});
			mGiftBox_btn = new UIShiftDownButton(mTopView_mc.AsMovieClip("giftbox_btn"), (sender) =>
			{
				PresentGiftBox();
			});
			mMission_btn = new UIShiftDownButton(mTopView_mc.AsMovieClip("mission_btn"), (sender) =>
			{
				PresentMission(false, null);
			});

			// Opened for the friend battle, a focus mark points the player at its button.
			mTopView_mc.AsMovieClip("friend_focus_mc").visible = focusFriend;

			// Lilia's navigation stands in for the missions until all its steps are done.
			bool liliaNavRequired = FirstPlayHelper.Completed && !LiliaNavHelper.IsAllCompleted;
			MovieClip liliaNav_mc = mTopView_mc.AsMovieClip("lilia_nav_btn");
			liliaNav_mc.visible = liliaNavRequired;
			mTopView_mc.AsMovieClip("mission_btn").visible = !liliaNavRequired;
			if (liliaNavRequired)
			{
				mLiliaNav_btn = new UIShiftDownButton(liliaNav_mc, (sender) =>
				{
					PresentLiliaNavPanel();
				});
			}

			var othelloto = mTopInfoModel == null ? null : mTopInfoModel.OthellotoTicketInfo;
			MovieClip othelloto_mc = mTopView_mc.AsMovieClip("othelloto_btn");
			othelloto_mc.visible = othelloto != null && othelloto.Ticket > 0;
			if (othelloto_mc.visible)
			{
				mOthelloto_btn = new UIShiftDownButton(othelloto_mc, (sender) =>
				{
					PushOthellotoTopViewController();
				});
			}

			UpdateIcons();
		}

		/// <summary>
		/// The "new" marks and the counts of the gift box and the missions, from the top info.
		/// </summary>
		private void UpdateIcons()
		{
			if (mTopView_mc == null || mTopInfoModel == null)
			{
				return;
			}
			var summary = UserManager.Instance.User.Summary;
			mTopView_mc.AsMovieClip("news_btn").AsMovieClip("new_mc").visible = summary.NewsUpdate;
			UpdateBadge(mTopView_mc.AsMovieClip("giftbox_btn"), mTopInfoModel.GiftBoxInfo.IsNew, mTopInfoModel.GiftBoxInfo.Badge);
			UpdateBadge(mTopView_mc.AsMovieClip("mission_btn"), mTopInfoModel.MissionInfo.IsNew, mTopInfoModel.MissionInfo.Badge);
		}

		private static void UpdateBadge(MovieClip button_mc, bool isNew, int count)
		{
			button_mc.AsMovieClip("new_mc").visible = isNew;
			MovieClip badge_mc = button_mc.AsMovieClip("badge_mc");
			badge_mc.visible = count > 0;
			var count_txt = badge_mc.AsTextField("count_txt");
			if (count_txt != null)
			{
				count_txt.text = count.ToString();
			}
		}

		private void RemoveViews()
		{
			DestroyButton(ref mVsCpu_btn);
			DestroyButton(ref mVsPlayer_btn);
			DestroyButton(ref mFriend_btn);
			DestroyButton(ref mNews_btn);
			DestroyButton(ref mGiftBox_btn);
			DestroyButton(ref mMission_btn);
			DestroyButton(ref mOthelloto_btn);
			DestroyButton(ref mLiliaNav_btn);
			if (mTopView_mc != null)
			{
				mView_mc.removeChild(mTopView_mc);
				mTopView_mc = null;
			}
		}

		private static void DestroyButton(ref UIShiftDownButton button)
		{
			if (button != null)
			{
				button.Destroy();
				button = null;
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

		private void DestroyMessagesController()
		{
			if (mMessagesController != null)
			{
				mMessagesController.Destroy();
				mMessagesController = null;
			}
		}

		/// <summary>
		/// The server asks for the missions to be shown when one has been cleared.
		/// </summary>
		private void PresentMissionIfNotified()
		{
			if (mTopInfoModel != null && mTopInfoModel.MissionInfo.IsNotification && !MissionModalNavigationController.Presented)
			{
				PresentMission(false, null);
			}
		}

		private void PresentMission(bool force, string firstMissionTabName)
		{
			if (MissionModalNavigationController.Presented)
			{
				return;
			}
			MissionModalNavigationController.Create(force, firstMissionTabName, (selectedMission, newBadgeCount) =>
			{
				if (mTopInfoModel != null)
				{
					mTopInfoModel.MissionInfo.ChangeBadge(newBadgeCount);
					mTopInfoModel.MissionInfo.ChangeNew(false);
				}
				UpdateIcons();
			});
		}

		private void PresentGiftBox()
		{
			if (GiftBoxModalNavigationController.Presented)
			{
				return;
			}
			GiftBoxModalNavigationController.Create((newBadgeCount) =>
			{
				if (mTopInfoModel != null)
				{
					mTopInfoModel.GiftBoxInfo.ChangeBadge(newBadgeCount);
					mTopInfoModel.GiftBoxInfo.ChangeNew(false);
				}
				UpdateIcons();
			});
		}

		private void PresentLiliaNavPanel()
		{
			LiliaNavMainPanelViewController controller = null;
			controller = LiliaNavMainPanelViewController.Create(CameraHelper.ModalLayer, (Content toContent) =>
			{
				MainSceneHelper.JumpToTabContent(toContent);
			});
			controller.ShowNormal();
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

		private void PushOthellotoTopViewController()
		{
			var controller = new OthellotoTopViewController(NavigationController.ContentView);
			NavigationController.PushViewController(controller);
		}
	}
}
