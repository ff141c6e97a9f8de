using System;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// Bar over the gift list while gifts are unopened: how many there are, and the button that
	/// receives them all.
	/// </summary>
	public class GiftBoxStatusBar : AppDisplayObjectContainer
	{
		/// <summary>Height of the bar in the layout's units.</summary>
		public const float PSD_BAR_HEIGHT = 110f;
		/// <summary>How far the bar reaches above its clip's y.</summary>
		public const float PSD_NEGATIVE_MARGIN_TOP = -10f;

		private Action<UIButton> mReceiveAllCallback;
		private UIShiftDownButton mReceiveAllButton;
		private UnityTTFBitmapTextField mNumber_txt;

		public GiftBoxStatusBar(MovieClip asset, Action<UIButton> receiveAllCallback) : base(asset)
		{
			mReceiveAllCallback = receiveAllCallback;
			AddChildren();
		}

		public override void Destroy()
		{
			mReceiveAllButton.Destroy();
			mReceiveAllCallback = null;
			base.Destroy();
		}

		/// <summary>
		/// Shows the number of unopened gifts.
		/// </summary>
		public void SetNumber(int number)
		{
			mNumber_txt.text = string.Format("未受取のプレゼント：{0}件", number);
		}

		private void AddChildren()
		{
			var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 32, TextFieldAlign.LEFT, false, 1.2f);
			mNumber_txt = ReversidText.CreateField(format);
			mNumber_txt.width = 600;
			mNumber_txt.height = 44;
			mNumber_txt.x = 30;
			mNumber_txt.y = 30;
			mAsset_mc.addChild(mNumber_txt);

			mReceiveAllButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "receiveAll_btn"), sender => {
				if (mReceiveAllCallback != null) {
					mReceiveAllCallback(sender);
				}
			});
		}
	}
}
