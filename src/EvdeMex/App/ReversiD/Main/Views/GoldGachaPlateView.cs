/*
 * Plate for gold gachas with one button for a single pull and one for ten. The constructor calls
 * AddChildren, which places the gold asset through the overridden CreateAsset, then InitPlate adds
 * the buttons, a 985x285 slide banner and the daily limit message. The message field is borrowed
 * from TTFCache and handed back in Destroy.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.swf;

namespace EvdeMex.App.ReversiD.Main.Views {

	public class GoldGachaPlateView : AbstractGachaPlateView {
        private const int TIME_1 = 1;
        private const int TIME_2 = 10;

		private UnityTTFBitmapTextField mMessage_txt;

		public GoldGachaPlateView(ImmutableGachaModel gacha, System.Action<int> selectedCallback) : base (gacha, selectedCallback) {
			AddChildren();
            InitPlate();
        }

		public override void Destroy () {
			TTFCache.Cache(mMessage_txt);
			base.Destroy();
        }

		protected override MovieClip CreateAsset() {
			return LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewGold");
		}

        protected virtual void InitPlate() {
			InitButtons();
			LoadSlideBanners(985, 285);
			AddMessage(10, 40);
		}

        protected void InitButtons() {
			var btn1 = AsMovieClip(mFooter_mc, "exec_1_btn");
			var btn2 = AsMovieClip(mFooter_mc, "exec_2_btn");
			// Each button shows the gold required for its pull count and is enabled only when
			// AvailableGacha allows that count.
			InitButtonAt(btn1, TIME_1, mGacha.GetRequiredGold(TIME_1), false, mGacha.AvailableGacha(TIME_1), NumberStyle.GOLD100);
			InitButtonAt(btn2, TIME_2, mGacha.GetRequiredGold(TIME_2), false, mGacha.AvailableGacha(TIME_2), NumberStyle.GOLD100);
		}

		protected void AddMessage(float x, float y) {
			TextFormat format = null;
			// A format is built only when the cache is empty. A cached field keeps the format it
			// already has, so format stays null here.
			if (TTFCache.Empty(TTFCacheKey.GACHA_TOP_LIMIT)) {
				format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 38, TextFieldAlign.CENTER, false, 1.2f);
			}
			mMessage_txt = TTFCache.Get(TTFCacheKey.GACHA_TOP_LIMIT, format);
            mFooter_mc.addChild(mMessage_txt);
            mMessage_txt.width = 970;
            mMessage_txt.x = x;
			mMessage_txt.y = y;

			int times = mGacha.GachaTodayRestTimes;
			// When times is 3, message has 5 characters and num "3回" has 2, so characters 5 to 6
			// turn gold.
			if (times > 0) {
				string message = "今日還剩餘";
				string num = times + "回";
				mMessage_txt.text = message + num + "抽轉蛋次數" + mGacha.ResetTimeDesc;
				mMessage_txt.addCharColor(message.Length, message.Length + num.Length - 1, ReversidText.COLOR_GOLD);
			} else {
				mMessage_txt.text = "今日已無剩餘次數" + mGacha.ResetTimeDesc;
			}
			// The last ResetTimeDesc.Length characters get the muted color in both branches.
			mMessage_txt.addCharColor(mMessage_txt.text.Length - mGacha.ResetTimeDesc.Length, mMessage_txt.text.Length - 1, ColorUtils.HexToColor(0x9B9683));
        }
	}
}
