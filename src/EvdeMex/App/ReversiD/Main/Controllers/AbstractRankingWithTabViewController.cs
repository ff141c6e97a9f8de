/*
 * Adds a tab strip to the ranking base, scaled by mResizedScale, and moves the status bar below
 * the tabs. Tab selection changes are passed to the subclass through OnSelectTab.
 */
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers {
	/// <summary>
	/// タブ付きランキング画面の共通処理を管理する。
	/// </summary>
	public abstract class AbstractRankingWithTabViewController : AbstractRankingViewController {
		
		protected TabView mTab_mc;
		
		public AbstractRankingWithTabViewController(pumpkin.display.DisplayObjectContainer container) : base(container) {
		}

		protected override bool ContentNavigationBarShadowRequired() {
			return true;
		}
		
		/// <summary>
		/// タブを表示を処理をする。
		/// </summary>
		/// <param name="totalTab">タブ総数</param>
		protected void AddTabView(int totalTab) {
			var tabContent = CreateRankingTabBase();
			tabContent.stopAll();
			mTab_mc = new TabView(tabContent, totalTab, OnSelectTab);
			mTab_mc.UpdateBaseLayerToTop();
			mTab_mc.Update(0);
			this.mView_mc.addChild(mTab_mc);
			mTab_mc.scaleY = mTab_mc.scaleX = mResizedScale;
			mTab_mc.x = (LayoutUtils.STAGE_W - mTab_mc.width) * 0.5f;
			// With a 0.75 scale, the centered strip sits 13.5 units below the top of the content
			// rect.
			mTab_mc.y = mContentRect.y + 18f * mResizedScale;
		}

		/// <summary>
		/// タブが存在する場合はランキングのステータスバー位置を調整する。
		/// </summary>
		protected override void LayoutStatusBar() {
			// Without both views nothing is positioned, so AddTabView must run before AddStatusBar
			// for the bar to be laid out. The bar then sits 110 scaled units below the top of the
			// tabs.
			if (mStatusBar_mc == null || mTab_mc == null) {
				return;
			}
			mStatusBar_mc.scaleY = mStatusBar_mc.scaleX = mResizedScale;
			mStatusBar_mc.x = (LayoutUtils.STAGE_W - mStatusBar_mc.width) * 0.5f;
			mStatusBar_mc.y = mTab_mc.y + 110f * mResizedScale;
		}

		protected override void RemoveViews() {
			// Tabs are removed first, then the base removes the ranking view and the status bar.
			RemoveTab();
			base.RemoveViews();
		}

		/// <summary>
		/// タブを返す。
		/// </summary>
		/// <returns>タブ</returns>
		protected abstract pumpkin.display.MovieClip CreateRankingTabBase();
		
		/// <summary>
		/// タブ表示処理を実装する。
		/// </summary>
		/// <param name="tabView"></param>
		/// <param name="newIndex"></param>
		protected abstract void OnSelectTab(TabView tabView, int newIndex);

		private void RemoveTab() {
			if (mTab_mc == null) {
				return;
			}
			
			mTab_mc.Destroy();
			this.mView_mc.removeChild(mTab_mc);
			mTab_mc = null;
		}
	}
}
