/*
 * Builds a structure-color pack row of the shop list from the SHOP "StructureSetView" clip. The
 * constructor adds a frame, a hidden "new" mark and a shift-down button that calls the stored
 * callback. Update shows or hides the mark and, for a non-empty asset bundle name, puts a fresh
 * pack banner inside the button's asset. Destroy releases the button and the banner before the
 * base teardown.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// 構造色パック一覧ビュークラス.
	/// </summary>
	public class ShopTopViewStructureSet : ReversiD.Views.AppDisplayObjectContainer
	{
		#region インスタンスフィールド.

		private System.Action mSelectCallback;
		private UIControls.UIButton mButton;
		private MovieClip mNew_mc;
		private PackBanner mIcon_mc;
		#endregion

		#region Publicメソッド.

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="selectCallback"></param>
		public ShopTopViewStructureSet(System.Action selectCallback)
		{
			mSelectCallback = selectCallback;
			AddChildren();
		}

		/// <summary>
		/// 破棄.
		/// </summary>
		public override void Destroy()
		{
			if (mButton != null)
			{
				mButton.Destroy();
				mButton = null;
			}
			RemoveIcon();
			base.Destroy();
		}

		public void Update(bool isNew, string assetBundleName)
		{
			mNew_mc.visible = isNew;
			// A null or empty bundle name leaves any banner from an earlier call as it is.
			if (!string.IsNullOrEmpty(assetBundleName))
			{
				// AddIcon removes the previous banner first, so repeated Update calls replace the
				// banner instead of stacking copies.
				AddIcon();
				mIcon_mc.Update(assetBundleName);
			}
		}
		#endregion

		#region protectedメソッド.

		/// <summary>
		/// 配置.
		/// </summary>
		protected override void Layout()
		{
			base.Layout();
		}

		/// <summary>
		/// 子を追加.
		/// </summary>
		protected void AddChildren()
		{
			AddAsset(Assets.LinkageSWF.CreateMovieClip(Assets.LinkageSWF.SHOP, "StructureSetView"));

			StitchedFrameView.AddStitchedFrameViewWithGuide(
				"plate",
				mAsset_mc,
				ReversiD.Common.Views.ColorUtils.HexToColor(0x2E457B),
				StitchedFrameView.WidthType.FULL,
				false);

			mNew_mc = AsMovieClip(mAsset_mc, "new_mc");
			mNew_mc.visible = false;
			
			// 押せるボタン.
			mButton = new UIControls.UIShiftDownButton(
				AsMovieClip(mAsset_mc, "btn"),
				sender => { if (mSelectCallback != null) mSelectCallback(); },
				null);

		}

		/// <summary>
		/// パック絵を追加.
		/// </summary>
		private void AddIcon()
		{
			RemoveIcon();
			// バナー.
			mIcon_mc = new PackBanner();
			mIcon_mc.SetSize(260, 220);
			mIcon_mc.x = 2;
			mIcon_mc.y = -23;
			// The banner is attached to the button's asset rather than to mAsset_mc.
			mButton.Asset.addChild(mIcon_mc);
		}

		/// <summary>
		/// アイコンを除去.
		/// </summary>
		private void RemoveIcon()
		{
			if (mIcon_mc != null)
			{
				mIcon_mc.Destroy();
				// The banner is destroyed and then detached only if it still has a parent, so this
				// works whether or not it was attached.
				if (mIcon_mc.parent != null)
				{
					mIcon_mc.parent.removeChild(mIcon_mc);
				}
				mIcon_mc = null;
			}

		}
		#endregion
	}
}
