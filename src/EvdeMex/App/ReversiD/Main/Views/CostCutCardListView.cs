/*
 * Shows cost changes card by card. Entries without a card are dropped, positive CostCut values
 * fill the down section and negative ones the up section. Each entry becomes a CostCutCardView
 * stacked under the ones before it, and the up section is moved below the filled down section.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
	using System.Collections.Generic;
	using System.Linq;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Main.Models;
	using pumpkin.display;

	/// <summary>
	/// 更新時にどこでも使えそうなのでカード単位で出してみる
	/// </summary>
	public class CostCutCardListView : AbstractCostCutListView {
		#region コンストラクタ
		public CostCutCardListView(MovieClip asset) : base(asset) {
			AddChildren();
		}
		#endregion

		public override void Destroy() {
			base.Destroy();
		}

		public override bool Update(List<IDeckCostCut> costCutList) {
			if (!base.Update(costCutList)) {
				return false;
			}

			List<IDeckCostCut> cardList = costCutList.Where(costCut => costCut.Card != null).ToList();
			if (cardList.Count == 0) {
				Hide();
				return false;
			}
			// A CostCut of zero lands in neither list; if every entry is zero, both sections are
			// hidden, yet the panel is still shown and true is returned.
			List<IDeckCostCut> downList = cardList.Where(costCut => costCut.CostCut > 0).ToList();
			List<IDeckCostCut> upList = cardList.Where(costCut => costCut.CostCut < 0).ToList();

			mDown_mc.visible = downList.Count > 0;
			mUp_mc.visible = upList.Count > 0;
			float offsetY = mDown_mc.y;
			if (mDown_mc.visible) {
				downList.ForEach(costCut => {
					AddCard(mDown_mc, costCut);
				});
				// With the down clip at y 100 and 200 tall after its cards are added, the up clip
				// moves to y 315.
				offsetY += mDown_mc.height + DOWN_UP_MARGIN;
			}
			if (mUp_mc.visible) {
				mUp_mc.y = offsetY;
				upList.ForEach(costCut => {
					AddCard(mUp_mc, costCut);
				});
			}

			Show();
			return true;
		}

		private void AddCard(MovieClip target_mc, IDeckCostCut costCut) {
			// Placing the view at the clip's current height appends it below everything already
			// inside.
			float offsetY = target_mc.height;
			CostCutCardView view = new CostCutCardView();
			view.Update(costCut.Card, costCut.CostCut);
			target_mc.addChild(view);
			view.y = offsetY;
			mCostCutViewList.Add(view);
		}
	}
}
