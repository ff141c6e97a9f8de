/*
 * Wraps the shared Highlight clip as a BlinkView that starts blinking on creation unless asked not
 * to.
 */
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class NewHighlight : BlinkView
	{
		// 公開メソッド
		//---------------------------------------------
		// コンストラクタ
		public NewHighlight(bool enabledBlink = true)
		{
			AddChildren(enabledBlink);
		}

		// デストラクタ
		public override void Destroy()
		{
			base.Destroy();
		}

		//---------------------------------------------
		// 内部メソッド
		//===============================================
		private void AddChildren(bool enabledBlink)
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_PARTICLES,"Highlight"));

            // Passing false leaves the highlight steady; in both cases mouse input is disabled on
            // the clip below, so it does not take clicks meant for what it covers.
            if (enabledBlink)
            {
                BlinkAlpha(3);
            }
            (mAsset_mc as pumpkin.display.MovieClip).mouseEnabled = false;
        }
    }
}
