/*
 * Shows cost changes grouped by card type. Only entries with a Type above zero count; they are
 * split into down (positive CostCut) and up (negative) sections. For each section it walks the
 * type order from StaticData and adds one CostCutCardTypeView per type that has entries, stacked
 * downward. The up section is then moved below the down section plus DOWN_UP_MARGIN.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
	using System.Collections.Generic;
	using System.Linq;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Common.Models;
	using EvdeMex.App.ReversiD.Main.Models;
	using pumpkin.display;

	/// <summary>
	/// 更新時にどこでも使えそうなのでカード単位で出してみる
	/// </summary>
	public class CostCutCardTypeListView : AbstractCostCutListView {
		#region コンストラクタ
		public CostCutCardTypeListView(MovieClip asset) : base(asset) {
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
			List<IDeckCostCut> categoryList = costCutList.Where(costCut => costCut.Type > 0).ToList();
			if (categoryList.Count == 0) {
				Hide();
				return false;
			}
			List<IDeckCostCut> downList = categoryList.Where(costCut => costCut.CostCut > 0).ToList();
			List<IDeckCostCut> upList = categoryList.Where(costCut => costCut.CostCut < 0).ToList();

			mDown_mc.visible = downList.Count > 0;
			mUp_mc.visible = upList.Count > 0;
			float offsetY = mDown_mc.y;

			// Types absent from this list get no row even when entries carry them, and rows follow
			// this list's order rather than the input's.
			List<int> cardTypeList = StaticData.Instance.GetCardTypeList();
			if (mDown_mc.visible) {
				cardTypeList.ForEach(cardType => {
					// All entries of one type and direction go to a single row, which then picks
					// values out by rarity.
					var list = downList.Where(costCut => costCut.Type == cardType).ToList();
					if (list.Count > 0) {
						AddCardType(mDown_mc, cardType, list);
					}
				});
				offsetY += mDown_mc.height + DOWN_UP_MARGIN;
			}

			if (mUp_mc.visible) {
				mUp_mc.y = offsetY;
				cardTypeList.ForEach(cardType => {
					var list = upList.Where(costCut => costCut.Type == cardType).ToList();
					if (list.Count > 0) {
						AddCardType(mUp_mc, cardType, list);
					}
				});
			}

			Show();
			return true;
		}

		private void AddCardType(MovieClip target_mc, int cardType, List<IDeckCostCut> costCutList) {
			// Each row is placed at the section's current height, so it lands below the rows added
			// before it.
			float offsetY = target_mc.height;
			CostCutCardTypeView view = new CostCutCardTypeView();
			string typeName = StaticData.Instance.GetCardTypeName(cardType);
			view.Update(cardType, typeName, costCutList);
			target_mc.addChild(view);
			view.y = offsetY;
			mCostCutViewList.Add(view);
		}
	}
}
