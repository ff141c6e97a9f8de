/*
 * Base for ranking screens. Subclasses supply the ranking view through AddRankingView and
 * RemoveRankingView, while this class sets the title and content, hides the nav bar shadow, lays
 * out a status bar, and tears everything down on Disappear and Destroy. Destroy also unloads all
 * materials after removing the views.
 */
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers {
	/// <summary>
	/// ランキング画面の共通処理を管理する。
	/// </summary>
	public abstract class AbstractRankingViewController : AppViewController {
		
		protected float mResizedScale;
		protected UnityEngine.Rect mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
		
		protected RankingStatusBarView mStatusBar_mc;

		public AbstractRankingViewController(pumpkin.display.DisplayObjectContainer container) : base(container) {
			this.Content = Content.EVENT_RANKING;
			this.Title = "排名";
			// The scale maps a 1024-unit design width onto the content rect, so a 768-wide rect
			// gives 0.75.
			mResizedScale = mContentRect.width / 1024f;
		}

		/// <summary>
		/// NavigationBarShadowの制御を行う。
		/// ランキング画面では非表示。
		/// </summary>
		/// <returns>true:非表示/false:表示</returns>
		public override bool PreferredNavigationBarShadowHidden() {
			return true;
		}

		public override void Disappear(bool animated) {
			base.Disappear(animated);
			RemoveViews();
		}
		
		public override void Destroy() {
			RemoveViews();
			MaterialManager.UnloadAllMaterials();
			base.Destroy();
		}

		protected virtual void RemoveViews() {
			RemoveRankingView();
			RemoveStatusBar();
		}

		protected virtual void AddStatusBar() {
			mStatusBar_mc = new RankingStatusBarView();
			// Inserted at index 0 so the bar sits beneath the screen's other children.
			this.mView_mc.addChildAt(mStatusBar_mc, 0);
			LayoutStatusBar();
		}

		protected virtual void LayoutStatusBar() {
			// With SCALE_X at 2 the margin is 20, which places the bar 20 units above the nav bar
			// height, centered horizontally.
			var topMargin = 10f * LayoutUtils.SCALE_X;
			mStatusBar_mc.scaleX = mStatusBar_mc.scaleY = LayoutUtils.SCALE_X;
			mStatusBar_mc.x = (LayoutUtils.STAGE_W - mStatusBar_mc.width) * 0.5f;
			mStatusBar_mc.y = LayoutUtils.NAV_BAR_H - topMargin;
		}

		protected void OnAPIError(APIError apiError) {
			MainScene.Instance.Unlock();
			// Unlocks the scene first; closing the alert then pops this controller off the
			// navigation stack.
			AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
				this.NavigationController.PopViewController();
			}, "關閉");
		}

		/// <summary>
		/// ランキングを更新表示する。
		/// </summary>
		protected void RefreshViews() {
			AddRankingView();
		}
		
		/// <summary>
		/// ランキングViewを表示する。
		/// </summary>
		protected abstract void AddRankingView();

		/// <summary>
		/// ランキングViewを削除する。
		/// </summary>
		protected abstract void RemoveRankingView();
		
		private void RemoveStatusBar() {
			if (mStatusBar_mc == null) {
				return;
			}
			
			mStatusBar_mc.Destroy();
			mStatusBar_mc = null;
		}
	}
}
