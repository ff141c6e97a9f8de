/*
 * Runs the gift box screen. Once its SWF bundle loads, it builds a two-tab list, a status bar and
 * a close button, then fetches gifts for the selected tab in pages of fifty. Tab 0 uses the gift
 * list API and tab 1 the history API. Each result replaces mCurrentGifts, and OnUpdateCurrentGifts
 * then refreshes the badges, layout and rows. Gifts are received one at a time from a cell or a
 * detail alert, or in bulk from the status bar, and a bulk receipt reloads the tab. Closing or an
 * API error runs Dismiss, which reports the first tab's badge to the caller once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Notifications;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// ギフトボックス
	/// </summary>
	public class GiftBoxViewController : AppViewController
	{
		/// <summary>
		/// Page size for each list request; reaching the end of the list asks for the next page of
		/// this many.
		/// </summary>
		private static readonly int RETRIEVE_COUNT = 50;
		/// <summary>
		/// Cap passed both to the receive-all alert and to the receive-all request.
		/// </summary>
		private static readonly int RECEIVEALL_MAX_COUNT = 50;

		// Callback
		//-------------------------------------------------------
		private Action<int> mDismissCallback = null;

		// Resized Scale
		//-------------------------------------------------------
		private Rect mContentRect;
		/// <summary>
		/// Ratio of the content width to a 1024-unit design width, used to scale the tab view; for
		/// example, content 768 wide gives 0.75.
		/// </summary>
		private float mResizedScale;

		// UI Parts
		//-------------------------------------------------------
		private ListView<GiftBoxCell> mGiftBoxView_mc = null;
		private TabView mTab_mc = null;
		private GiftBoxStatusBar mStatus_mc = null;
		private MovieClip mEmpty_mc = null;
		private ModalCloseButton mClose_btn = null;

		// Data
		//---------------------------------------
		private MutableGiftListModel mCurrentGifts = new MutableGiftListModel();
		/// <summary>
		/// The page fetch that is running, or null when idle; while it is set, OnScrollToBottom
		/// will not start another fetch, and Disappear stops it.
		/// </summary>
		private IEnumerator mRetrieveTask = null;
		/// <summary>
		/// Time of the last list refresh, read from APIClock and handed to every cell update.
		/// </summary>
		private double mUpdatedTime = 0.0;


		//=====================================================
		// 初期化関連
		//=====================================================
		public GiftBoxViewController(DisplayObjectContainer container, Action<int> dismissCallback) : base(container)
		{
			this.Content = Content.GIFTBOX;
			Title = "禮物箱";

			mDismissCallback = dismissCallback;
			mContentRect = LayoutUtils.CalculateContentRect(LayoutUtils.NAV_BAR_H, LayoutUtils.FOOTER_CLOSE_H);
			mResizedScale = mContentRect.width / 1024.0f;
		}

		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			return NavigationBarStyle.TEAL;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.GIFTBOX;
		}

		public override Color PreferredNavigationBarTitleColor()
		{
			return ReversidText.COLOR_YELLOW_ULTRA_LIGHT;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			StartAppearTask();
		}

		public override bool PreferredNavigationBarShadowHidden()
		{
			return true;
		}

		public override void Disappear(bool animated)
		{
			// Stops the pending fetch coroutine; an API reply can still arrive afterwards, which
			// is why the fetch callback checks the views for null.
			if (mRetrieveTask != null)
			{
				UnityUtils.StopCoroutine(mRetrieveTask);
				mRetrieveTask = null;
			}
			StopAppearTask();
			RemoveViews();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveViews();
			base.Destroy();
		}


		//=====================================================
		// publicメソッド
		//=====================================================

		public int GetTotalBadge()
		{
			// Reports the first tab's badge, or -1 when the tab view does not exist, as before
			// loading finishes or after RemoveViews.
			return (mTab_mc == null) ? -1 : mTab_mc.GetBadgeNumberAt(0);
		}


		//=====================================================
		// overrideメソッド
		//=====================================================
		protected override bool ContentNavigationBarShadowRequired()
		{
			return true;
		}


		//=====================================================
		// privateメソッド
		//=====================================================

		private void StartAppearTask()
		{
			// Input stays locked while the bundle loads; the final step unlocks input, builds the
			// views and selects tab 0, which starts the first fetch.
			MainScene.Instance.Lock(true);

			StopAppearTask();
			RunAppearTask
			(
				LoadSwfBundles(LinkageSWF.GIFTBOX),

				Routine.Func(() 
					=>
					{
						MainScene.Instance.Unlock();
						AddViews();

						mTab_mc.Update(0);
						OnSelectTab(mTab_mc, 0);
					}
				)
			);
		}

		private void AddViews()
		{
			AddGiftBoxView();
			AddTabView();
			AddCloseButton();
		}

		private void RemoveViews()
		{
			RemoveGiftBoxView();
			RemoveTabView();
			RemoveCloseButton();
		}

		//---------------------------------------
		// GiftBoxView
		//---------------------------------------
		private void AddGiftBoxView()
		{
			// Any previous list is destroyed first, so calling this again leaves one list on
			// screen.
			RemoveGiftBoxView();

			mEmpty_mc = LinkageSWF.CreateMovieClip(LinkageSWF.GIFTBOX, "GiftBoxEmpty");
			mEmpty_mc.stop();

			// The empty-state clip is handed to the list view; rows come from the create and
			// update callbacks, and reaching the end of the scroll calls OnScrollToBottom.
			mGiftBoxView_mc = new ListView<GiftBoxCell>(mEmpty_mc,
				CreateGiftBoxCell,
				UpdateGiftBoxCell,
				OnScrollToBottom);
			mGiftBoxView_mc.MaskEnabled = true;
			mView_mc.addChild(mGiftBoxView_mc);
		}

		private GiftBoxCell CreateGiftBoxCell() 
		{
			// Each handler looks up the gift by the cell's current Index in mCurrentGifts, so a
			// reused cell acts on the row it now shows: the first opens the detail alert, the
			// second receives the gift directly, and the third shows the reward card's detail from
			// a mutable copy.
			GiftBoxCell cell = new GiftBoxCell(
				delegate (ITableCell sender) 
				{
					IGift gift = mCurrentGifts.List[sender.Index];
					OnShowGift(gift);
				},
				delegate (ITableCell sender) 
				{
					IGift gift = mCurrentGifts.List[sender.Index];
					OnSelectGift(gift);
				},
				delegate (ITableCell sender) 
				{
					ImmutableCardModel card = mCurrentGifts.List[sender.Index].Reward.Card;
					PresentOthersCardDetail(card.CopyAsMutableCardModel());
				}
			);

			return cell;
		}

		private void UpdateGiftBoxCell(GiftBoxCell cell) 
		{
			cell.Update
			(
				mUpdatedTime,
				mCurrentGifts.List[cell.Index]
			);
		}

		private void RemoveGiftBoxView()
		{
			mEmpty_mc = null;
			if(mGiftBoxView_mc != null)
			{
				mGiftBoxView_mc.Destroy();
				mView_mc.removeChild(mGiftBoxView_mc);
				mGiftBoxView_mc = null;
			}
		}

		//---------------------------------------
		// TabView
		//---------------------------------------
		private void AddTabView()
		{
			RemoveTabView();

			MovieClip vc = LinkageSWF.CreateMovieClip(LinkageSWF.GIFTBOX, "GiftBoxTab");
			vc.stopAll();

			// The status bar wraps the tab clip's status_mc child and stays hidden until
			// OnUpdateCurrentGifts finds unopened gifts.
			MovieClip mc = vc.getChildByName<MovieClip>("status_mc");
			mStatus_mc = new GiftBoxStatusBar(mc, OnClickReceiveAll);
			vc.addChild(mStatus_mc);
			mStatus_mc.visible = false;

			// Two tabs: RetrieveGifts treats index 0 as the gift list and index 1 as the history
			// list.
			mTab_mc = new TabView(vc, 2, OnSelectTab);
			mView_mc.addChild(mTab_mc);

			mTab_mc.UpdateBaseLayerToTop();
			mTab_mc.scaleX = mTab_mc.scaleY = mResizedScale;
			// Centres the scaled tab view horizontally and places it 18 design units below the
			// content top; at scale 0.5 that is 9 units.
			mTab_mc.x = (LayoutUtils.STAGE_W - mTab_mc.width) * 0.5f;
			mTab_mc.y = mContentRect.y + 18f * mResizedScale;
		}

		private void RemoveTabView()
		{
			if(mTab_mc != null) 
			{
				mTab_mc.Destroy();
				mView_mc.removeChild(mTab_mc);
				mTab_mc = null;
			}

			// The status bar is destroyed on its own, apart from the tab view it sits in.
			if(mStatus_mc != null) 
			{
				mStatus_mc.Destroy();
				mStatus_mc = null;
			}
		}

		//---------------------------------------
		// CloseButton
		//---------------------------------------
		private void AddCloseButton()
		{
			mClose_btn = new ModalCloseButton(OnClickClose);
			mView_mc.addChild(mClose_btn);
		}

		private void RemoveCloseButton()
		{
			if(mClose_btn != null) 
			{
				mClose_btn.Destroy();
				mView_mc.removeChild(mClose_btn);
				mClose_btn = null;
			}
		}


		//=====================================================
		// 通信関連
		//=====================================================

		private void OnSelectTab(TabView tabView, int newIndex)
		{
			// タブ切り替え
			bool hasNew = mCurrentGifts.HasNew();
			// hasNew is read before Clear empties the list.
			mCurrentGifts.Clear();

			// When there are new gifts, the new mark is cleared and a check request goes out
			// first; success and failure both re-enter OnSelectTab with the same arguments, now
			// working on the cleared list.
			if (hasNew)
			{
				mTab_mc.UpdateNewAt(mTab_mc.SelectedIndex, false);
				MainScene.Instance.Lock(true);

				var api = new GiftBoxCheckAPI(UserManager.Instance.Session);
				api.RegisterCallback
				(
					(sender) 
						=> OnSelectTab(tabView, newIndex),
					(sender, apiError) 
						=> OnSelectTab(tabView, newIndex)
				);
				api.Send();
			}
			else 
			{
				// The list for newIndex is fetched from its first entry, since the list was just
				// cleared.
				StartRetrieveGifts(newIndex);
			}
		}

		private void OnScrollToBottom()
		{
			// 取得中
			if (mRetrieveTask != null) return;

			// 全て取得済み
			if (mCurrentGifts.List.Count >= mCurrentGifts.TotalCount) return;

			// For example, with 50 of 120 gifts loaded this fetches from position 51; with 120 of
			// 120 loaded the method has already returned.
			StartRetrieveGifts(mTab_mc.SelectedIndex);
		}

		private void StartRetrieveGifts(int newTabIndex)
		{
			// Only one fetch runs at a time; a new fetch cancels the old one.
			if (mRetrieveTask != null)
			{
				UnityUtils.StopCoroutine(mRetrieveTask);
			}
			mRetrieveTask = RetrieveGifts(newTabIndex);

			// Serial runs the fetch and then clears mRetrieveTask, so the field is null when no
			// fetch is running.
			var routine = Routine.Serial(
				mRetrieveTask,
				Routine.Func(()
					=>
					{
						mRetrieveTask = null;
					}
				)
			);
			UnityUtils.StartCoroutine(routine);
		}

		private IEnumerator RetrieveGifts(int newTabIndex)
		{
			MainScene.Instance.Lock(true);

			bool waiting = true;
			ImmutableSessionModel session = UserManager.Instance.Session;
			// GiftBoxHistoryListAPI is used as a GiftBoxListAPI, so both tabs share one callback
			// shape.
			GiftBoxListAPI api = newTabIndex == 0 ? new GiftBoxListAPI(session, mCurrentGifts) : new GiftBoxHistoryListAPI(session, mCurrentGifts);
			api.RegisterCallback
			(
				(sender, gifts) =>
				{
					MainScene.Instance.Unlock();
					waiting = false;

					mCurrentGifts = gifts;
					// The new list is kept even if the views were removed while the request was in
					// flight; only the screen update is skipped.
					if (mTab_mc == null || mStatus_mc == null || mGiftBoxView_mc == null) return;
					OnUpdateCurrentGifts();
				},
				(sender, apiError) =>
				{
					MainScene.Instance.Unlock();
			
					OnAPIError(apiError);
				}
			);
			// The start position is 1-based: with 50 gifts already loaded, it asks for entries
			// from 51, up to RETRIEVE_COUNT of them.
			api.Send((mCurrentGifts.List.Count + 1), RETRIEVE_COUNT);
			
			// Keeps the coroutine, and so mRetrieveTask, alive until the success callback clears
			// waiting.
			while (waiting)
			{
				yield return null;
			}
		}

		private void OnUpdateCurrentGifts() 
		{
			mUpdatedTime = APIClock.Instance.Now;

			// The status bar with its receive-all button shows only while unopened gifts exist,
			// and then displays TotalCount.
			mStatus_mc.visible = mCurrentGifts.HasUnopened();
			if (mStatus_mc.visible) mStatus_mc.SetNumber(mCurrentGifts.TotalCount);

			// The tab badge is TotalCount when anything is unopened, otherwise 0.
			mTab_mc.UpdateBadgeNumberAt(mTab_mc.SelectedIndex, mCurrentGifts.HasUnopened() ? mCurrentGifts.TotalCount : 0);
			mTab_mc.UpdateNewAt(mTab_mc.SelectedIndex, mCurrentGifts.HasNew());
			mTab_mc.SetNewIconY(-8.0f);

			// The list starts below the tab and, when the status bar is visible, below that bar
			// too; the unscaled offset is converted with mResizedScale, so the list sits lower
			// while the bar is shown.
			float statusBarH = mStatus_mc.y + GiftBoxStatusBar.PSD_NEGATIVE_MARGIN_TOP + (mStatus_mc.visible ? GiftBoxStatusBar.PSD_BAR_HEIGHT : 0f);
			float contentY = mTab_mc.y + statusBarH * mResizedScale;
			Rect contentRect = LayoutUtils.CalculateContentRect(contentY, LayoutUtils.FOOTER_CLOSE_H);

			mGiftBoxView_mc.UpdateTableRect(contentRect, -4.0f, 44.0f, 30.0f, 0.0f);
			mGiftBoxView_mc.UpdateCellCount(mCurrentGifts.List.Count);

			// Empty-state frames are 1-based, one per tab: tab 0 shows frame 1 and tab 1 shows
			// frame 2.
			mEmpty_mc.gotoAndStop(mTab_mc.SelectedIndex + 1);

			if(mTab_mc.SelectedIndex == 0)
			{
				// プレゼントボックスタブの場合、プレゼント通知日時を更新
				LocalNotification<GiftExpiredNotification>.Instance.ClosestExpireTime = mCurrentGifts.GetClosestExpireTime();
			}
		}

		//---------------------------------------
		// 開封
		//---------------------------------------
		private void OnShowGift(IGift gift)
		{
			var alert = new GiftAlert(gift,
				delegate (IAlert sender, int index)
				{
					// 受け取りを押したか判定
					if (sender.IsSelectPositive) OnSelectGift(gift);
				}
			);
			alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
		}

		//---------------------------------------
		// 受け取る
		//--------------------------------------- 
		private void OnSelectGift(IGift gift)
		{
			// A card reward needs room in its own box: reinforce cards check the reinforce box and
			// other cards check the normal box.
			if (UserManager.Instance.User.IsMaxReinforceBoxSlot && gift.Reward.Type == RewardType.CARD &&
				gift.Reward.Card.CardType == StaticData.Instance.ReinforceCardType)
			{
				// After a successful confirm, OnSelectGift runs again so the slot check is
				// repeated; alert buttons 1 and 2 close the gift box.
				ConfirmMaxBoxSlot(
					delegate(bool success)
					{
						if (success)
						{
							OnSelectGift(gift);
						}
					},
					delegate(int selectedAlertButtonIndex)
					{
						switch (selectedAlertButtonIndex)
						{
							case 2:
							case 1:
								OnClickClose();
								break;
						}
					}
				);
			}
			else if (UserManager.Instance.User.IsMaxNormalBoxSlot && gift.Reward.Type == RewardType.CARD &&
			         gift.Reward.Card.CardType != StaticData.Instance.ReinforceCardType)
			{
				ConfirmMaxBoxSlot(
					delegate(bool success)
					{
						if (success)
						{
							OnSelectGift(gift);
						}
					},
					delegate(int selectedAlertButtonIndex)
					{
						switch (selectedAlertButtonIndex)
						{
							case 2:
							case 1:
								OnClickClose();
								break;
						}
					}
				);
			} 
			else
			{
				// Non-card rewards, and cards whose box has room, are received at once.
				UnityUtils.StartCoroutine(ReceiveGift(gift));
			}
		}

		private IEnumerator ReceiveGift(IGift gift)
		{
			MainScene.Instance.Lock(true);	

			bool waiting = false;
			GiftBoxReceiveAPI api = new GiftBoxReceiveAPI(UserManager.Instance.Session);
			api.RegisterCallback
			(
				(sender, result) =>
				{
					MainScene.Instance.Unlock();
					waiting = false;

					OnReceiveSuccess(result);
				},
				(sender, apiError) =>
				{
					MainScene.Instance.Unlock();
			
					OnAPIError(apiError);
				}
			);
			api.Send(gift);
			
			while (waiting)
			{
				yield return null;
			}
		}

		private void OnReceiveSuccess(ImmutableReceiveGiftModel result)
		{
			UserManager.Instance.MergeDistRewards(result.DistRewards, true);
			// The gift is dropped from the list only when rewards were handed out, and the list is
			// redrawn only if the gift was found; the result alert appears in every case.
			if (!result.DistRewards.IsEmpty)
			{
				if (mCurrentGifts.Remove(result.TargetGift))
				{
					OnUpdateCurrentGifts();
				}
			}
			Alert.Create(CameraHelper.AlertLayer,
				result.Title,
				result.Message,
				null,
				"關閉",
				"sfx_sys005"
			);
		}

		private void OnClickReceiveAll(UIButton button)
		{
			// The alert choice sets what is excluded: 0 excludes nothing, 1 excludes card and 2
			// excludes reinforce_card; other indexes do nothing.
			var alert = new GiftReceiveAllAlert(RECEIVEALL_MAX_COUNT,
				delegate (IAlert sender, int index)
				{
					// 受け取りを押したか判定
					switch (index)
					{
					case 0 :
						UnityUtils.StartCoroutine(ReceiveAllGift(null));
						break;
					case 1 :
						UnityUtils.StartCoroutine(ReceiveAllGift("card"));
						break;
					case 2 :
						UnityUtils.StartCoroutine(ReceiveAllGift("reinforce_card"));
						break;
					}
				}
			);

			alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
		}

		private IEnumerator ReceiveAllGift(string excludeType)
		{
			MainScene.Instance.Lock(true);

			bool waiting = false;
			GiftBoxReceiveAllAPI api = new GiftBoxReceiveAllAPI(UserManager.Instance.Session);
			api.RegisterCallback
			(
				(sender, result) =>
				{
					MainScene.Instance.Unlock();
					waiting = false;
				
					UnityUtils.StartCoroutine(OnReceiveAllSuccess(result));
				},
				(sender, apiError) =>
				{
					MainScene.Instance.Unlock();
			
					OnAPIError(apiError);
				}
			);
			api.Send(excludeType, RECEIVEALL_MAX_COUNT);
			
			while (waiting)
			{
				yield return null;
			}
		}

		private IEnumerator OnReceiveAllSuccess(ImmutableReceiveGiftModel result)
		{
			UserManager.Instance.MergeDistRewards(result.DistRewards, true);
			// The message and error alerts are shown one after the other, each waiting until it is
			// closed, so they do not overlap.
			if (!string.IsNullOrEmpty(result.Message))
			{
				bool waitingMessageAlert = true;
				Alert.Create(CameraHelper.AlertLayer,
					result.Title,
					result.Message,
					(IAlert sender, int index) =>
					{
						waitingMessageAlert = false;
					},
					"關閉",
					"sfx_sys005"
				);
				yield return new WaitWhile(() =>
				{
					return waitingMessageAlert;
				});
			}
			if (!string.IsNullOrEmpty(result.ErrorMessage))
			{
				bool waitingErrorMessageAlert = true;
				Alert.Create(CameraHelper.AlertLayer,
					result.Title,
					result.ErrorMessage,
					(IAlert sender, int index) =>
					{
						waitingErrorMessageAlert = false;
					},
					"關閉",
					"sfx_sys005"
				);
				yield return new WaitWhile(() =>
				{
					return waitingErrorMessageAlert;
				});
			}

			// Reloads the current tab from the start, since a bulk receipt changes which gifts
			// remain.
			OnSelectTab(mTab_mc, mTab_mc.SelectedIndex);
		}

		private void OnAPIError(APIError apiError)
		{
			// Any API error stops loading and shows the error; closing that alert leaves the gift
			// box through Dismiss.
			StopAppearTask();
			AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError,
				(alert, index) 
					=> 
					{
						Dismiss();
					}, "關閉");
		}

		//---------------------------------------
		// 閉じる
		//--------------------------------------- 
		private void OnClickClose()
		{
			// The check request is sent without waiting for its reply before the screen closes.
			if (mCurrentGifts.HasNew()) 
			{
				var api = new GiftBoxCheckAPI(UserManager.Instance.Session);
				api.Send();
			}

			Dismiss();
		}

		private void Dismiss()
		{
			// The callback is cleared after its first call, so a close and an error alert cannot
			// both report.
			if (mDismissCallback != null)
			{
				mDismissCallback(GetTotalBadge());
				mDismissCallback = null;
			}
		}
	}
}
