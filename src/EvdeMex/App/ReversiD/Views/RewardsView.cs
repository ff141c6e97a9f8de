using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views {
	/// <summary>
	/// The "rewards" part of an event result: the event's win count above the reward plate. Like
	/// WinCountView, it takes over the asset's authored position so scaling happens around it.
	/// </summary>
	public class RewardsView : DisplayObjectContainer {
		private BitmapFontDisplay winDisp;
		private MovieClip Asset;

		public RewardsView(MovieClip asset) {
			Asset = asset;
			Vector2 position = new Vector2(asset.x, asset.y);
			asset.x = 0;
			asset.y = 0;
			addChild(asset);
			this.x = position.x;
			this.y = position.y;
			// The plate added beside it takes the taps, not this view.
			asset.mouseEnabled = asset.mouseChildrenEnabled = false;
		}

		/// <summary>
		/// Writes the win count into the "win" holder of the asset, centred on it. Calling it again
		/// replaces the number.
		/// </summary>
		public void Build(int winCount) {
			var holder = Asset.getChildByName<MovieClip>("win");
			if (winDisp != null) {
				UniSWFUtils.RemoveFromDisplayList(winDisp);
			}
			winDisp = BitmapFontDisplay.Create(NumberStyle.GOLD164, Align.CENTER, 1f);
			winDisp.Num = winCount;
			winDisp.scaleX = winDisp.scaleY = 0.6f;
			holder.addChild(winDisp);
		}
	}
}
