/*
 * Wraps one IconLabel, created in the constructor, that shows a card type's icon beside its name;
 * each Update builds a fresh icon for the given type.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
	using pumpkin.display;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Views;

	public class CardTypeIconNameLabel : AppDisplayObjectContainer {
		#region フィールド
		private IconLabel mIconLabel_mc = null;
		#endregion

		#region パブリックメソッド
		public CardTypeIconNameLabel() {
			AddChildren();
		}

		public override void Destroy() {
			// The null check lets a second Destroy pass without touching a label that was already
			// removed.
			if (mIconLabel_mc != null) {
				mIconLabel_mc.Destroy();
				mIconLabel_mc.parent.removeChild(mIconLabel_mc);
				mIconLabel_mc = null;
			}
			base.Destroy();
		}

		/// <summary>
		/// 更新する
		/// </summary>
		public void Update(int cardType, string name) {
			DisplayObject icon = SelectMenuIconFactory.CardTypeAt(cardType);
			// The factory icon is forced to a 51 by 51 square before it reaches the label.
			icon.width = icon.height = 51;

			mIconLabel_mc.Update(icon, name);
		}
		#endregion

		#region プライベートメソッド
		private void AddChildren() {
			mIconLabel_mc = new IconLabel(245);
			addChild(mIconLabel_mc);
		}
		#endregion
	}
}
