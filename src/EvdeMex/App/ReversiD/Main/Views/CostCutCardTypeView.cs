/*
 * Builds one row for a card type: an icon-and-name label plus three cost labels for rarity tiers,
 * all placed on a clip loaded from the TOWER library. The constructor creates the asset, then the
 * type label, then the three cost labels, because the cost labels copy the type label's y. Update
 * fills every label, looking up each tier's value among the given entries. Entries whose rarity is
 * not one of the three looked up are not shown.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
	using System.Collections.Generic;
	using System.Linq;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Main.Models;
	using EvdeMex.App.ReversiD.Views;
	using pumpkin.display;

	public class CostCutCardTypeView : AppDisplayObjectContainer {
		#region フィールド
		private CardTypeIconNameLabel mCardTypeLabel_mc = null;
		/// <summary>
		/// Holds three labels after construction, indexed left to right; Update writes to indexes 0
		/// to 2 and needs the constructor to have run first.
		/// </summary>
		private List<IconCostCutLabel> mCostCutLabelList = new List<IconCostCutLabel>();
		#endregion

		#region コンストラクタ
		public CostCutCardTypeView() {
			AddChildren();
		}
		#endregion

		#region パブリックメソッド
		public override void Destroy() {
			RemoveTypeLabel();
			// Cost labels are removed from the asset clip, which is where AddRarityCostCutLabel
			// added them.
			mCostCutLabelList.ForEach(mc => {
				mc.Destroy();
				mAsset_mc.removeChild(mc);
			});
			mCostCutLabelList.Clear();
			base.Destroy();
		}

		public void Update(int cardType, string cardTypeName, List<IDeckCostCut> costCutList) {
			// タイプ
			mCardTypeLabel_mc.Update(cardType, cardTypeName);

			// Sプラス
			int sPlusCostCut = GetCostCutValue(costCutList, RarityType.S_plus);
			DisplayObject icon = CreateRarityIcons(new RarityType[] { RarityType.S_plus, RarityType.S });
			// The value comes from the S_plus entry alone while the icon pairs the S_plus and S
			// badges; the next two labels follow the same pattern.
			mCostCutLabelList[0].Update(icon, sPlusCostCut);

			// Aプラス
			int aPlusCostCut = GetCostCutValue(costCutList, RarityType.A_plus);
			icon = CreateRarityIcons(new RarityType[] { RarityType.A_plus, RarityType.A });
			mCostCutLabelList[1].Update(icon, aPlusCostCut);

			// B
			int bCostCut = GetCostCutValue(costCutList, RarityType.B);
			icon = CreateRarityIcons(new RarityType[] { RarityType.B, RarityType.C });
			mCostCutLabelList[2].Update(icon, bCostCut);
		}
		#endregion

		#region プライベートメソッド
		private void AddChildren() {
			MovieClip mc = LinkageSWF.CreateMovieClip(LinkageSWF.TOWER, "CostCutCardTypeView");
			AddAsset(mc);
			AddTypeLabel();
			AddRarityCostCutLabel();

		}

		private void AddTypeLabel() {
			mCardTypeLabel_mc = new CardTypeIconNameLabel();
			mAsset_mc.addChild(mCardTypeLabel_mc);
			mCardTypeLabel_mc.x = 15;
			mCardTypeLabel_mc.y = 6;
		}

		private void RemoveTypeLabel() {
			if (mCardTypeLabel_mc != null) {
				mCardTypeLabel_mc.Destroy();
				mAsset_mc.removeChild(mCardTypeLabel_mc);
				mCardTypeLabel_mc = null;
			}
		}

		private void AddRarityCostCutLabel() {
			IconCostCutLabel label = new IconCostCutLabel(180);
			mAsset_mc.addChild(label);
			// The three columns start at x 283, 500 and 715 and share the type label's y of 6.
			label.x = 283;
			label.y = mCardTypeLabel_mc.y;
			mCostCutLabelList.Add(label);

			label = new IconCostCutLabel(180);
			mAsset_mc.addChild(label);
			label.x = 500;
			label.y = mCardTypeLabel_mc.y;
			mCostCutLabelList.Add(label);

			label = new IconCostCutLabel(180);
			mAsset_mc.addChild(label);
			label.x = 715;
			label.y = mCardTypeLabel_mc.y;
			mCostCutLabelList.Add(label);
		}

		private DisplayObject CreateRarityIcons(params RarityType[] rarityTypes) {
			MovieClip mc = new MovieClip();
			// Each badge shows the frame numbered by its rarity value, is scaled evenly to 43 wide
			// and spaced 3 apart, so the second badge sits at x 46.
			for (int i = 0; i < rarityTypes.Length; i++) {
				RarityType rank = rarityTypes[i];
				MovieClip icon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceRarityBadge");
				icon_mc.width = 43;
				icon_mc.scaleY = icon_mc.scaleX;
				icon_mc.gotoAndStop((int)rank);

				// 下地消す
				icon_mc.AsMovieClip("base_mc").stop();
				mc.addChild(icon_mc);
				icon_mc.x = i * (icon_mc.width + 3);
			}
			return mc;
		}

		private int GetCostCutValue(List<IDeckCostCut> costCutList, RarityType rarityType) {
			// The first entry whose rarity maps to the tier wins, later duplicates are ignored,
			// and no match yields 0.
			IDeckCostCut costCut = costCutList.FirstOrDefault(cut => {
				return CommonDefinition.GetRarityType(cut.Rarity) == rarityType;
			});
			return (costCut == null) ? 0 : costCut.CostCut;
		}
		#endregion
	}
}
