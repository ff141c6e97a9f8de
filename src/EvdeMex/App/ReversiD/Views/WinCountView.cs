/*
 * Wraps a win-count clip and writes the count in a gold bitmap font, with the clip's
 * "winCharacter" label beside it. The constructor moves the clip's offset onto this container, so
 * the clip sits at the origin, turns off its mouse input, and starts hidden.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views {
	public class WinCountView : DisplayObjectContainer {
		private BitmapFontDisplay winDisp;
		private MovieClip Asset;
		public WinCountView(MovieClip asset) {
			Asset = asset;
			Vector2 position = new Vector2(asset.x, asset.y);
			asset.x = 0;
			asset.y = 0;
			addChild(asset);
			this.x = position.x;
			this.y = position.y;
			asset.mouseEnabled = asset.mouseChildrenEnabled = false;
			visible = false;
		}

		public IEnumerator Show() {
			// Grows to whatever scaleX holds when Show is called, so a scale of zero stays zero.
			return Routine2.Parallel(
				Tween.Create(0f, scaleX, 0.4f, 0f, Easing.easeOutBack)
				.OnStart(()=> {
					visible = true;
				})
				.OnUpdate((v)=>{
					scaleX = scaleY = v;
				})
				.ToRoutine()
			);
		}


		public IEnumerator Build(int num) {
			// Single digits get a 10-pixel gap before the label; two or more digits get none.
			var margin = ( num >= 10) ? 0 : 10;
			var winCharacter = Asset.getChildByName<MovieClip>("winCharacter");
			winDisp =  BitmapFontDisplay.Create(NumberStyle.GOLD164, Align.CENTER, 1f);
			var winDispContainer = new DisplayObjectContainer();
 			this.winDisp.Num = num;
			winDispContainer.y = 160f;
			// With Width and width both 100 and margin 10, totalWidth is 260. The container x is
			// then -80, and the label x is -80 + 50 + 10 + 75 = 55.
			var totalWidth = winDisp.Width + margin + 150;
			winDispContainer.x = (totalWidth - winDisp.width) / 2f * -1f;
			float charx = winDispContainer.x + winDisp.width / 2 + margin + 75; 
			winCharacter.x = charx;
			winDispContainer.addChild(winDisp);
			base.addChild(winDispContainer);
			// As an iterator, none of this body runs until the routine is first stepped. The
			// single yield makes it one step long.
			yield return null;
		}
	}
}
