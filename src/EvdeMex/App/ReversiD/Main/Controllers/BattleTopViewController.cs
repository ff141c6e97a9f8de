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
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.UGUI;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// Root of the battle tab and the home of the game: on each Appear it checks the assets, the
	/// login bonus, the top information (/top/info) with its result messages, the news, the
	/// player's messages and the push notices, then shows the battle top's scene (BATTLE_TOP_SCENE)
	/// with its uGUI views: the menu (news, gift box and missions with their badges, playing alone,
	/// playing against players, the Othelloto lottery when a ticket is held, Lilia's navigation), the
	/// banners of the top info, the PvP cool time that BattleStatusHelper knows, and the gift box
	/// button with its badge. A destination content given on Appear goes straight on to the screen
	/// that holds it.
	/// </summary>
	public class BattleTopViewController : AppViewController
	{
		private MutableTopInfoModel mTopInfoModel;
		private TopInfoAPICache mTopInfoCache;
		private MessagesController mMessagesController;

		private const string BATTLE_TOP_SCENE = "BattleTop";
		private const string UGUI_DIRECTORY = "BattleTop";

		private BattleTopScene mScene;
		private BattleTopMenuView mMenuView;
		private BattleTopBannerView mBannerView;
		private BattleTopPenaltyView mPenaltyView;
		private BattleTopBackgroundView mBackgroundView;
		private GiftBoxButton mGiftBox_btn;
		private bool mLiliaNavActivated;
		private bool mOthellotoActivated;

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
			EnableScene(false);
			DestroyMessagesController();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveViews();
			DestroyMessagesController();
			DestroyTopInfoCache();
			if (mBannerView != null)
			{
				mBannerView.Destroy();
			}
			if (mBackgroundView != null)
			{
				mBackgroundView.Destroy();
			}
			if (mScene != null)
			{
				mScene = null;
				AssetOperationManager.UnloadSceneAsync(BATTLE_TOP_SCENE);
			}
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
				LoadUGUIBundles(UGUI_DIRECTORY),
				isHome ? CheckAssetLastModified() : Routine.Empty(),
				isHome ? CheckLoginBonus() : Routine.Empty(),
				RetrieveTopInfo(),
				isHome ? PresentResultMessagesIfExists() : Routine.Empty(),
				isHome ? CheckNews() : Routine.Empty(),
				isHome ? CheckMessages() : Routine.Empty(),
				isHome ? CheckPushNotifications() : Routine.Empty(),
				LoadBattleTop(),
				Routine.Func(() =>
				{
					MainScene.Instance.Unlock();
					if (StartFirstPlayIfRequired())
					{
						return;
					}
					if (!NavigateIfRequired(destinationContent, navigationOptions))
					{
						AddViews();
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
					AddViews();
					PresentMission(false, navigationOptions.MissionTabName);
					return true;

				case Content.GIFTBOX:
					AddViews();
					PresentGiftBox();
					return true;

				case Content.OTHELLOTO_TOP:
					PushOthellotoTopViewController();
					return true;
			}
			return false;
		}

		/// <summary>
		/// The battle top's scene, loaded once over Main, and its menu and banner views made from
		/// their uGUI assets; they stay hidden until AddViews.
		/// </summary>
		private IEnumerator LoadBattleTop()
		{
			if (mScene != null)
			{
				yield break;
			}
			var loading = AssetOperationManager.LoadSceneAsync(BATTLE_TOP_SCENE, LoadSceneMode.Additive);
			while (loading.keepWaiting)
			{
				yield return null;
			}
			mScene = SceneManager.GetSceneByName(BATTLE_TOP_SCENE).GetRootGameObjects()[0].GetComponent<BattleTopScene>();
			EnableScene(false);

			var menu = UGUIView.Create(UGUI_DIRECTORY, "BattleTopMenuView", mScene.Content2D);
			while (menu.keepWaiting)
			{
				yield return null;
			}
			mMenuView = menu.GetView<BattleTopMenuView>();
			mMenuView.Setup(
				() => PresentModal((close) => PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_NEWS, null, (param) => close())),
				null,
				PresentGiftBox,
				() => PresentMission(false, null),
				() => PushVsCpuTopViewController(Content.UNKNOWN, null),
				() => PushVsPlayerTopViewController(Content.UNKNOWN, null));

			var banner = UGUIView.Create(UGUI_DIRECTORY, "BattleTopBannerView", mScene.Content2D);
			while (banner.keepWaiting)
			{
				yield return null;
			}
			mBannerView = banner.GetView<BattleTopBannerView>();
			mBannerView.Setup(SelectBanner);

			// Behind them, the player's favourite cards' characters; a long press edits the favourites.
			mBackgroundView = mScene.Content3D.gameObject.AddComponent<BattleTopBackgroundView>();
			yield return mBackgroundView.StartCoroutine(mBackgroundView.Setup(mScene.CenterArea, mScene.Camera3D, PresentFavorite));
		}

		private void PresentFavorite()
		{
			PresentModal((close) => FavoriteModalNavigationController.Create((isUpdated) =>
			{
				close();
				if (isUpdated)
				{
					UserPrefs.SaveFavoriteCardUqId(string.Empty);
					mBackgroundView.StartCoroutine(mBackgroundView.UpdateCards(UserManager.Instance.User.Favorite.ToList()));
				}
			}));
		}

		/// <summary>
		/// The scene's cameras and its input, on while the home is the screen shown.
		/// </summary>
		private void EnableScene(bool enabled)
		{
			if (mScene != null)
			{
				mScene.EnableCameras(enabled);
				mScene.RaycastEnabled = enabled;
			}
		}

		/// <summary>
		/// A modal screen over the home takes the input from the battle top's scene until it closes.
		/// </summary>
		private void PresentModal(Action<Action> present)
		{
			if (mScene != null)
			{
				mScene.RaycastEnabled = false;
			}
			present(() =>
			{
				if (mScene != null && mView_mc.visible)
				{
					mScene.RaycastEnabled = true;
				}
			});
		}

		private void AddViews()
		{
			RemoveViews();
			EnableScene(true);

			// Lilia's navigation stands in for the missions until all its steps are done.
			if (FirstPlayHelper.Completed && !LiliaNavHelper.IsAllCompleted && !mLiliaNavActivated)
			{
				mLiliaNavActivated = true;
				mMenuView.ActivateLiliaNavButton(PresentLiliaNavPanel);
			}

			var othelloto = mTopInfoModel == null ? null : mTopInfoModel.OthellotoTicketInfo;
			if (othelloto != null && othelloto.Ticket > 0)
			{
				mMenuView.UpdateOthellotoButton(othelloto, APIClock.Instance.Now, mOthellotoActivated ? null : (UnityEngine.Events.UnityAction)PushOthellotoTopViewController);
				mOthellotoActivated = true;
			}

			mMenuView.UpdateFavoriteTutorial(TutorialHelper.RequiredFavoriteNavigation);
			mBackgroundView.StartCoroutine(mBackgroundView.UpdateCards(UserManager.Instance.User.Favorite.ToList()));

			if (mTopInfoModel != null)
			{
				mBannerView.UpdateBanners(mTopInfoModel.GetBannerList(APIClock.Instance.Now));
			}

			mGiftBox_btn = new GiftBoxButton(PresentGiftBox);
			mView_mc.addChild(mGiftBox_btn);
			mGiftBox_btn.y = LayoutUtils.NAV_BAR_H + LayoutUtils.PROFILE_HEADER_H;

			// The cool time of a PvP battle left unfinished, and the live connection (invitations), once the battle status is known.
			if (FirstPlayHelper.Completed)
			{
				BattleStatusHelper.RegisterEvent(OnBattleStatus);
				BattleStatusHelper.StartPollingUntilNewStatus(status => ConnectPvP());
			}

			UpdateIcons();
		}

		/// <summary>
		/// Shows the penalty view while a PvP cool time runs (counted down to the battle's estimated
		/// end) or its result waits to be received.
		/// </summary>
		private void OnBattleStatus(object sender, BattleStatusEventArgs e)
		{
			if (mPenaltyView != null && BattleStatusHelper.StatusToPvP)
			{
				mPenaltyView.EndPanalty();
			}
			if (mPenaltyView != null || mScene == null || !(BattleStatusHelper.IsPvPPenalty || BattleStatusHelper.StatusToPvP))
			{
				return;
			}
			UnityUtils.StartCoroutine(AddPenaltyView());
		}

		private IEnumerator AddPenaltyView()
		{
			var penalty = UGUIView.Create(UGUI_DIRECTORY, "BattleTopPenaltyView", mScene.Content2D);
			while (penalty.keepWaiting)
			{
				yield return null;
			}
			mPenaltyView = penalty.GetView<BattleTopPenaltyView>();
			var restTime = (int)Math.Max(0, BattleStatusHelper.BattleEndTime - APIClock.Instance.Now);
			mPenaltyView.Setup(BattleStatusHelper.IsPvPPenalty, restTime, () =>
			{
				BattleNavigationHelper.ResumePvPBattle();
			}, () =>
			{
				AlertsFactory.CreatePvPPenaltyNow(CameraHelper.AlertLayer);
			});
		}

		/// <summary>
		/// A banner opens what its data names: a web page in the game or the browser, or the screen
		/// it leads to (the gacha, or the player battles of a cup).
		/// </summary>
		private void SelectBanner(ITopBanner banner)
		{
			switch (banner.TransitionType)
			{
				case TopBannerTransitionType.WEBVIEW:
					PresentModal((close) => PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, banner.ContentUrl, (param) => close()));
					break;
				case TopBannerTransitionType.BROWSER:
					Application.OpenURL(banner.ContentUrl);
					break;
				case TopBannerTransitionType.TRANSITION:
					if (banner.Type == TopBannerType.CUP)
					{
						PushVsPlayerTopViewController(Content.UNKNOWN, null);
					}
					else
					{
						MainSceneHelper.SelectTab(TabContent.GACHA, Content.GACHA_TOP);
					}
					break;
			}
		}

		/// <summary>
		/// The "new" marks and the counts of the gift box and the missions, from the top info.
		/// </summary>
		private void UpdateIcons()
		{
			if (mMenuView == null || mTopInfoModel == null)
			{
				return;
			}
			mMenuView.UpdateIcons(mTopInfoModel);
			if (mGiftBox_btn != null)
			{
				mGiftBox_btn.Update(mTopInfoModel.GiftBoxInfo);
			}
		}

		private void RemoveViews()
		{
			BattleStatusHelper.UnregisterEvent(OnBattleStatus);
			if (mGiftBox_btn != null)
			{
				mView_mc.removeChild(mGiftBox_btn);
				mGiftBox_btn.Destroy();
				mGiftBox_btn = null;
			}
			if (mPenaltyView != null)
			{
				UnityEngine.Object.Destroy(mPenaltyView.gameObject);
				mPenaltyView = null;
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
			PresentModal((close) => MissionModalNavigationController.Create(force, firstMissionTabName, (selectedMission, newBadgeCount) =>
			{
				close();
				if (mTopInfoModel != null)
				{
					mTopInfoModel.MissionInfo.ChangeBadge(newBadgeCount);
					mTopInfoModel.MissionInfo.ChangeNew(false);
				}
				UpdateIcons();
			}));
		}

		private void PresentGiftBox()
		{
			if (GiftBoxModalNavigationController.Presented)
			{
				return;
			}
			PresentModal((close) => GiftBoxModalNavigationController.Create((newBadgeCount) =>
			{
				close();
				if (mTopInfoModel != null)
				{
					mTopInfoModel.GiftBoxInfo.ChangeBadge(newBadgeCount);
					mTopInfoModel.GiftBoxInfo.ChangeNew(false);
				}
				UpdateIcons();
			}));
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

		private void PushOthellotoTopViewController()
		{
			var controller = new OthellotoTopViewController(NavigationController.ContentView);
			NavigationController.PushViewController(controller);
		}
	}
}
