/*
 * Builds the Lilia icon from a size-72 asset and records its width before any bounce scaling. It
 * then starts BounceScale with a callback that sets the white overlay clip to 0.85 alpha and fades
 * it out.
 */
using UnityEngine;
using DG.Tweening;
using pumpkin.display;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// リリアアイコン
	/// </summary>
	public class LiliaIcon : BlinkView
	{
		/*
		 * Fields
		 */
		MovieClip mWhite_mc;

		/// <summary>
		/// 通常の横幅 (バウンド状態を含まない)
		/// </summary>
		public float NormalWidth { get; private set; }

		/*
		 * Constructor
		 */
		public LiliaIcon()
		{
			AddChildren();
		}

		/*
		 * Public & Override
		 */
		public override void Destroy()
		{
			base.Destroy();
		}

		private void AddChildren()
		{
			AddAsset(IconFactory.Lilia(72.0f));
			// Width is read right after the asset is added and before BounceScale, so it excludes
			// bounce scaling.
			this.NormalWidth = this.width;

			this.mWhite_mc = AppDisplayObjectContainer.AsMovieClip(this.mAsset_mc, "white_mc");
			this.mWhite_mc.alpha = 0;

			this.BounceScale(() => {
				this.mWhite_mc.alpha = 0.85f;
				this.FadeOut(this.mWhite_mc, 0.22f, 0.0f, false, "easeOutBounce");
			}, 0.7f, 3, 2, 1, true);
		}
	}
}
