/*
 * Base for panels that list cost changes in a down section and an up section, each a child clip of
 * the asset. Subclass constructors call AddChildren to bind both sections. Their Update overrides
 * call this Update first, which discards the previous run's views and hides the panel on null or
 * empty input. They then build new views, record them in mCostCutViewList and call Show
 * themselves.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
	using System.Collections.Generic;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Common.Models;
	using EvdeMex.App.ReversiD.Main.Models;
	using EvdeMex.App.ReversiD.Views;
	using pumpkin.display;

	public abstract class AbstractCostCutListView : AppDisplayObjectContainer {
		#region 定数
		/// <summary>
		/// Vertical gap left between the bottom of the down section and the top of the up section
		/// when both are shown.
		/// </summary>
		public const float DOWN_UP_MARGIN = 15f;
		#endregion

		#region フィールド
		protected MovieClip mDown_mc = null;
		protected MovieClip mUp_mc = null;
		protected List<AppDisplayObjectContainer> mCostCutViewList = new List<AppDisplayObjectContainer>();
		#endregion

		#region コンストラクタ
		public AbstractCostCutListView(MovieClip asset) : base(asset) {
		}
		#endregion

		#region パブリックメソッド
		public override void Destroy() {
			RemoveViews();
			base.Destroy();
		}

		public virtual bool Update(List<IDeckCostCut> costCutList) {
			RemoveViews();
			if (costCutList == null || costCutList.Count == 0) {
				Hide();
				return false;
			}
			return true;
		}
		#endregion

		#region プロテクテッドメソッド
		protected virtual void AddChildren() {
			mDown_mc = mAsset_mc.AsMovieClip("down_mc");
			mUp_mc = mAsset_mc.AsMovieClip("up_mc");
		}

		protected void Hide() {
			mAsset_mc.visible = false;
		}

		protected void Show() {
			mAsset_mc.visible = true;
		}
		#endregion

		#region プライベートメソッド
		/// <summary>
		/// Destroys each view before detaching it from whichever clip holds it, then clears the
		/// list so a later Update or Destroy finds nothing left to remove.
		/// </summary>
		private void RemoveViews() {
			mCostCutViewList.ForEach(mc => {
				mc.Destroy();
				mc.parent.removeChild(mc);
			});
			mCostCutViewList.Clear();
		}
		#endregion
	}
}
