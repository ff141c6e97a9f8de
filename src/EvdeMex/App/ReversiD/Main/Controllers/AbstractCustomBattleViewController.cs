/*
 * Shared base for custom battle screens. It lays out a scrolling content area under the navigation
 * bar, can show a battle summary cell as the navigation bar's header frame, and offers helpers
 * that push or present related screens. Layout comes from overridable hooks that build on each
 * other: GetContentRect uses the top and bottom margins, GetResizedScale derives a scale from that
 * rect's width, and AddScrollView uses both to size and scale the content from
 * CreateScrollContentView. Disappear removes both views; the scroll offset is kept in
 * mScrollHistroy and restored when the scroll view is built again. Errors go through OnAPIError,
 * which unlocks MainScene before showing an alert.
 */
using UnityEngine;
using System;
using pumpkin.display;
using SimpleJSON;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public abstract class AbstractCustomBattleViewController : AppViewController
	{
		/// <summary>
		/// Last ScrollY saved by RemoveScrollView; null until the first removal.
		/// </summary>
		private float? mScrollHistroy;
		private ScrollView mScrollView_mc;
		private DisplayObjectContainer mScrollContent_mc;

		private CustomBattleCell mHeaderCell_mc;

		public AbstractCustomBattleViewController(DisplayObjectContainer container)
			: base(container)
		{
			Title = "自訂大會β";
		}

		/// <summary>
		/// Null until AddHeaderView runs and again after RemoveHeaderView, so callers such as the
		/// entry-term polling read it only while the header exists.
		/// </summary>
		protected CustomBattleCell HeaderCell
		{
			get { return mHeaderCell_mc; }
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}

		public override void Disappear(bool animated)
		{
			StopAppearTask();
			RemoveViews();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.CUSTOM_BATTLE;
		}

		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			return NavigationBarStyle.THICK_ORANGE;
		}

		public override bool ProfileHeaderHidden()
		{
			return false;
		}

		protected virtual bool HeaderBannerRequred()
		{
			return true;
		}

		protected virtual float GetContentTopMargin()
		{
			// With the profile header shown, the top margin is PROFILE_HEADER_H plus the
			// navigation bar's base height; when it is hidden, only the bar height counts.
			float profileHeaderH = ProfileHeaderHidden() ? 0 : LayoutUtils.PROFILE_HEADER_H;
			return profileHeaderH + NavigationController.NavigationBar.BaseHeight;
		}

		protected virtual float GetContentBottomMargin()
		{
			return LayoutUtils.TAB_BAR_H;
		}

		protected virtual Rect GetContentRect()
		{
			return LayoutUtils.CalculateContentRect(GetContentTopMargin(), GetContentBottomMargin());
		}

		protected virtual float GetResizedScale()
		{
			// Scale relative to a 1024-unit design width: a content rect 768 wide gives 0.75, one
			// 2048 wide gives 2.
			return GetContentRect().width / 1024;
		}

		protected virtual float GetScrollTopPadding()
		{
			// 20 design units scaled to the screen, e.g. 15 at scale 0.75; the bottom padding
			// below is a fixed 80 and is not scaled.
			return 20f * GetResizedScale();
		}

		protected virtual float GetScrollBottomPadding()
		{
			return 80f;
		}

		protected virtual DisplayObjectContainer CreateScrollContentView()
		{
			return new DisplayObjectContainer();
		}

		protected virtual void OnScroll(float scrollY)
		{
		}

		protected virtual void RemoveViews()
		{
			RemoveHeaderView();
			RemoveScrollView();
		}

		protected void AddHeaderView(ICustomBattleArea battleArea)
		{
			// Removing first keeps only one header cell attached to the navigation bar.
			RemoveHeaderView();
			mHeaderCell_mc = new CustomBattleCell();
			// The header shows the time and area as of this call; later changes need explicit
			// updates such as UpdateEntryNum.
			mHeaderCell_mc.Update(APIClock.Instance.Now, battleArea, true);
			NavigationController.NavigationBar.SetHeaderFrame(mHeaderCell_mc);
		}

		protected void RemoveHeaderView()
		{
			if (mHeaderCell_mc != null)
			{
				// The navigation bar's header frame is cleared before the cell is destroyed.
				NavigationController.NavigationBar.SetHeaderFrame(null);
				mHeaderCell_mc.Destroy();
				mHeaderCell_mc = null;
			}
		}

		protected void AddScrollView()
		{
			RemoveScrollView();

			Rect scrollRect = GetContentRect();
			float resizedScale = GetResizedScale();

			mScrollView_mc = new ScrollView(scrollRect.width, scrollRect.height, GetScrollTopPadding(), GetScrollBottomPadding());
			// Index 0 places the scroll view beneath the other children of mView_mc.
			mView_mc.addChildAt(mScrollView_mc, 0);
			mScrollView_mc.x = scrollRect.x;
			mScrollView_mc.y = scrollRect.y;

			mScrollContent_mc = CreateScrollContentView();
			// Scaling comes before the measurements below, so the centring and content height use
			// the scaled size.
			mScrollContent_mc.scaleX = mScrollContent_mc.scaleY = resizedScale;
			mScrollView_mc.AddItem(mScrollContent_mc);
			// Centres the content horizontally: a rect 768 wide with scaled content 700 wide gives
			// x = 34.
			mScrollContent_mc.x = (scrollRect.width - mScrollContent_mc.width) * 0.5f;
			// Only the content height is set here, to the content's bottom edge; the width the
			// scroll view already had is kept.
			mScrollView_mc.ContentSize = new Vector2(mScrollView_mc.ContentSize.x, mScrollContent_mc.y + mScrollContent_mc.height);
			mScrollView_mc.ScrollBarHidden = true;
			mScrollView_mc.ScrollCallback = OnScroll;

			if (mScrollHistroy.HasValue)
			{
				mScrollView_mc.ScrollY = mScrollHistroy.Value;
			}
		}

		protected void RemoveScrollView()
		{
			if (mScrollView_mc != null)
			{
				// The offset is saved before Destroy so the next AddScrollView can restore it.
				mScrollHistroy = mScrollView_mc.ScrollY;
				mScrollView_mc.Destroy();
				mView_mc.removeChild(mScrollView_mc);
				mScrollView_mc = null;
			}
		}

		/// <summary>
		/// When isPop is true, closing the alert pops this controller and closeCallback is ignored;
		/// otherwise closeCallback, if given, runs instead.
		/// </summary>
		protected void OnAPIError(APIError apiError, bool isPop = true, Action closeCallback = null)
		{
			StopAppearTask();
			MainScene.Instance.Unlock();
			AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate (IAlert alert, int index)
			{
				if (isPop)
				{
					NavigationController.PopViewController();
				}
				else if (closeCallback != null)
				{
					closeCallback();
				}
			}, "關閉");
		}

		protected void PresentShareModalViewController(CustomBattleAreaModel customBattle)
		{
			// The variable is declared first so the close delegate can refer to the controller and
			// destroy it.
			ModalWebViewController controller = null;
			controller = new ModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, StaticData.Instance.CustomBattleShareURL, delegate (object param)
			{
				controller.Destroy();
			});

			// Context handed to the share web view, with a fixed key, the promoter name, the
			// battle id and name, and the entry term's end time and capacity.
			var data = new JSONClass();
			data["key"] = "custom_battle";
			data["promoter_name"] = customBattle.Promoter.Username;
			data["battle_id"] = customBattle.Id;
			data["battle_name"] = customBattle.Name;
			// The password key is included only when the battle has a password.
			if (customBattle.Password != null)
			{
				data["password"] = customBattle.Password;
			}
			data["entry_to_time"].AsDouble = customBattle.ScheduleList.GetSchedule(BattleScheduleTerm.ENTRY).ToTime;
			data["capacity_user_num"].AsInt = customBattle.CapacityUserNum;
			controller.Context = data;
			controller.Appear();
		}

		protected void PushMemberListViewController(CustomBattleAreaModel customBattle)
		{
			var controller = new CustomBattleMemberListViewController(mContainer_mc, customBattle);
			NavigationController.PushViewController(controller);
		}

		protected void PushReportListViewController()
		{
			var controller = new CustomBattleReportListViewController(mContainer_mc);
			NavigationController.PushViewController(controller);
		}

		protected void PushRaningViewController(string battleId)
		{
			var controller = new CustomBattleRankingViewController(mContainer_mc, battleId);
			NavigationController.PushViewController(controller);
		}

		protected void PresentDeckListViewController(CustomBattleAreaModel battleArea, Action dismissCallback = null)
		{
			PresentEventDeckModalNavigationController(DeckType.NORMAL, 0, PvPReadyType.CB, battleArea, true, false, delegate (EventDeckModalNavigationController sender)
			{
				if (dismissCallback != null)
				{
					dismissCallback();
				}
			});
		}

		protected void AddDummyButtons(DisplayObjectContainer container, params AlertButton[] buttons)
		{
			// Stacks the buttons vertically 170 units apart, e.g. the third button sits at y =
			// 340.
			for (int i = 0; i < buttons.Length; i++)
			{
				AlertButton button = buttons[i];
				container.addChild(button);
				button.Button.SetY(170 * i);
			}
		}

		protected AlertButton CreateDummyButton(string label, Action callback)
		{
			// The sender and index from the alert button are dropped; only the given callback
			// runs.
			var button = new AlertButton(0, label, delegate(AlertButton sender, int index)
											 {
												 callback();
											 }, AlertButtonStyle.DARK_BROWN_1);
			return button;
		}
	}
}
