/*
 * Drives the Othelloto top screen, which loads assets and the grade list and then builds its views
 * from them. Appear locks the scene and runs three steps in order: load the SWF bundles, fetch the
 * grade list into mGradeList, then unlock and build the header, footer and scroll view. An API
 * error stops that task, unlocks the scene and pops the screen once its alert closes. The footer's
 * button leads through free-gacha validation and a confirmation alert to a pushed
 * OthellotoViewController. Disappear tears the views down again, so each Appear rebuilds them from
 * fresh data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.tweener;
using UnityEngine;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class OthellotoTopViewController : AppViewController
	{
		private OthellotoGradeListModel mGradeList;
		private OtherAreaHeaderView mHeader_mc;
		private OthellotoFooterView mFooter_mc;
		private ScrollView mScrollView_mc;
		private OthellotoGradeListView mGradeList_mc;
		private string mBGMName;

		public OthellotoTopViewController(DisplayObjectContainer container) : base(container)
		{
			Content = Content.OTHELLOTO_TOP;
			Title = "オセロト";
			// Records the track playing when this screen is built; Appear replays it whenever it
			// is not null, which restores it after the pushed OthellotoViewController has switched
			// to its own track.
			mBGMName = AudioUtils.GetPlayingBGMName();
		}

		public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			NavigationBarRightItemDetail rightItem = new NavigationBarRightItemDetail(PresentDetailWebViewController);
			NavigationController.NavigationBar.SetRightItem(rightItem, 12f);
			if (mBGMName != null)
			{
				AudioUtils.PlayBGM(mBGMName);
			}
			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			StopAppearTask();
			NavigationController.NavigationBar.SetRightItem(null, 12f);
			RemoveViews();
			base.Disappear(animated);
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.OTHELLOTO;
		}

		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			return NavigationBarStyle.OCHER;
		}

		public override bool ProfileHeaderHidden()
		{
			return false;
		}

		public override bool ProfileHeaderShadowHidden()
		{
			return true;
		}

		private void StartAppearTask()
		{
			MainScene.Instance.Lock(true);
			// Stops any earlier run first, so a repeated Appear does not leave two loads feeding
			// the same fields.
			StopAppearTask();
			RunAppearTask(
				LoadSwfBundles(LinkageSWF.OTHELLOTO, LinkageSWF.GACHA, LinkageSWF.BATTLE_COMMON, LinkageSWF.CHARACTER, LinkageSWF.CARD_DETAIL, LinkageSWF.CARD_DETAIL_BG, LinkageSWF.COMMON_SKILL_ICON),
				RetrieveOthellotoList(),
				Routine.Func(() =>
				{
					MainScene.Instance.Unlock();
					ConnectPvP();
					AddViews();
					// Only scrolls when the list has a current grade, animating to that row over
					// 0.5 seconds.
					if (mGradeList.CurrentGrade != null)
					{
						ScrollToCell(0.5f);
					}
				})
			);
		}

		private IEnumerator RetrieveOthellotoList()
		{
			bool waiting = true;
			OthellotoListAPI api = new OthellotoListAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(AppAPI sender, OthellotoGradeListModel gradeList) => {
					mGradeList = gradeList;
					waiting = false;
				},
				(AppAPI sender, APIError apiError) => {
					OnAPIError(apiError);
				}
			);
			api.Send();
			// Only the success callback clears waiting; on an error OnAPIError stops the whole
			// task, which ends this loop.
			while (waiting)
			{
				yield return null;
			}
		}

		private void OnAPIError(APIError apiError)
		{
			StopAppearTask();
			MainScene.Instance.Unlock();
			AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert alert, int index) =>
			{
				NavigationController.PopViewController();
			}, "關閉");
		}

		private void AddViews()
		{
			// Order matters: AddScrollView reads mHeader_mc.ShadowOffset and
			// mFooter_mc.BaseHeight, so both must exist first.
			AddHeader();
			AddFooter();
			AddScrollView();
		}

		private void RemoveViews()
		{
			RemoveHeader();
			RemoveFooter();
			RemoveScrollView();
		}

		private void AddHeader()
		{
			// Removing first keeps a repeated call from stacking a second header on the navigation
			// bar.
			RemoveHeader();
			mHeader_mc = new OtherAreaHeaderView(mGradeList.TicketInfo);
			NavigationController.NavigationBar.addChild(mHeader_mc);
		}

		private void RemoveHeader()
		{
			if (mHeader_mc != null)
			{
				mHeader_mc.Destroy();
				mHeader_mc.parent.removeChild(mHeader_mc);
				mHeader_mc = null;
			}
		}

		private void AddFooter()
		{
			RemoveFooter();
			mFooter_mc = new OthellotoFooterView(ValidateOthellotoGacha);
			mFooter_mc.Update(mGradeList.CurrentGrade);
			mView_mc.addChild(mFooter_mc);
		}

		private void RemoveFooter()
		{
			if (mFooter_mc != null)
			{
				mFooter_mc.Destroy();
				mView_mc.removeChild(mFooter_mc);
				mFooter_mc = null;
			}
		}

		private void AddScrollView()
		{
			RemoveScrollView();
			float topMergin = NavigationController.NavigationBar.height - mHeader_mc.ShadowOffset + LayoutUtils.PROFILE_HEADER_H;
			float bottomMergin = LayoutUtils.TAB_BAR_H + mFooter_mc.BaseHeight;
			Rect rect = LayoutUtils.CalculateContentRect(topMergin, bottomMergin);
			// The list is laid out for a width of 1024 and scaled to fit. For example, a 640-wide
			// rect gives scale 0.625 and 25-unit horizontal padding.
			float scale = rect.width / 1024;
			mScrollView_mc = new ScrollView(rect.width, rect.height, 40 * scale, 40 * scale, 0);
			mGradeList_mc = new OthellotoGradeListView(mGradeList,
				(CardThumbnail sender) =>
				{
					PresentReferenceCardDetail(sender.Card.Id);
				});
			mGradeList_mc.scaleX = mGradeList_mc.scaleY = scale;
			mScrollView_mc.AddItem(mGradeList_mc); // mGradeList_mcのXは、0のままでOK
			mGradeList_mc.x = (rect.width - mGradeList_mc.width) * 0.5f; // mGradeList_mcがscrollView上ど真ん中に来るように設定
			mScrollView_mc.ContentSize = new Vector2(rect.width, mGradeList_mc.height);
			mScrollView_mc.ScrollBarHidden = true;
			// Index 0 places the scroll view beneath the footer and any other children of the
			// view.
			mView_mc.addChildAt(mScrollView_mc, 0);
			mScrollView_mc.x = rect.x;
			mScrollView_mc.y = rect.y;
		}

		private void RemoveScrollView()
		{
			if (mGradeList_mc != null)
			{
				mGradeList_mc.Destroy();
				mGradeList_mc = null;
			}
			if (mScrollView_mc != null)
			{
				mScrollView_mc.Destroy();
				mView_mc.removeChild(mScrollView_mc);
				mScrollView_mc = null;
			}
		}

		private TweenerObj ScrollToCell(float time)
		{
			float contentY = mScrollView_mc.PaddingTop;
			// Moves the current row to the top of the visible area, then adds 20 of margin. With
			// PaddingTop 25, row y 800 and scale 0.625, this gives 25 − 500 + 20 = −455.
			contentY -= mGradeList_mc.GetCurrentY() * mGradeList_mc.scaleX;
			contentY += 20f;
			// Scrolling is blocked while the tween runs and restored in OnComplete.
			mScrollView_mc.ScrollEnabled = false;
			return mScrollView_mc.ScrollTo(contentY, time, "easeOutExpo").OnComplete(() =>
				{
					mScrollView_mc.ScrollEnabled = true;
					mScrollView_mc.ScrollBarHidden = true;
				}
			);
		}

		protected void PresentDetailWebViewController()
		{
			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, mGradeList.URL, null);
		}

		private void ValidateOthellotoGacha()
		{
			GachaDisableReason disableReason = GachaValidator.ValidateFree();
			if (disableReason == GachaDisableReason.MAX_BOX_SLOT)
			{
				// If the box is full, the user is asked to free space, and a successful result
				// reruns the validation. Any other result, including none, goes straight to the
				// price confirmation.
				ConfirmMaxBoxSlot((bool success) =>
				{
					if (success)
					{
						ValidateOthellotoGacha();
					}
				});
				return;
			}
			AlertsFactory.CreateConfirmOthellotoGacha(CameraHelper.AlertLayer, mGradeList.CurrentGrade.Price, (IAlert alert, int index) =>
			{
				if (!alert.IsSelectPositive)
				{
					return;
				}
				PushOthellotoViewController();
			});
		}

		private void PushOthellotoViewController()
		{
			// Passes the current gacha and the ticket season, and pops back to this screen if the
			// spin call reports an error.
			OthellotoViewController controller = new OthellotoViewController(mContainer_mc, mGradeList.CurrentGacha, mGradeList.TicketInfo.Season, (APIError apiError) =>
			{
				NavigationController.PopViewController();
			});
			NavigationController.PushViewController(controller);
		}
	}
}
