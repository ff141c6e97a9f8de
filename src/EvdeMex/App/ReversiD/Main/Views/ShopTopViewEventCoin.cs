
/*
 * Builds one event-coin row of the shop list on the MovieClip passed to the constructor. When an
 * event coin is given, the constructor adds a frame, the coin icon, a right-aligned coin count and
 * a banner plate. The plate holds the banner image, the sale-period text, the remaining-time text
 * and a button that calls the stored callback. Update only rewrites the count, and does nothing if
 * the row was built without an event coin. Destroy releases the count, both images and the two
 * text fields before the base teardown.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// イベントコインショップ一覧ビュー.
	/// </summary>
	public class ShopTopViewEventCoin : ReversiD.Views.AppDisplayObjectContainer
	{
		#region インスタンスフィールド.
		/// <summary>
		/// Called by the banner-plate button's handler, which checks it for null, so passing no
		/// callback just makes the press do nothing.
		/// </summary>
		private System.Action mSelectCallback;
		private ReversiD.Views.BitmapFontDisplay mCount_mc;
		private MovieClip mBannerPlate_mc;
		private UnityTTFBitmapTextField mDuration_txt;
		private UnityTTFBitmapTextField mRestTime_txt;
		private EventCoinImageView mBanner_mc;
		private EventCoinImageView mIcon_mc;
		#endregion

		#region Publicメソッド.
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="asset_mc"></param>
		/// <param name="eventCoin"></param>
		/// <param name="selectCallback"></param>
		public ShopTopViewEventCoin(MovieClip asset_mc, Interfaces.IEventCoin eventCoin, System.Action selectCallback) : base(asset_mc)
		{
			// 選択設定.
			mSelectCallback = selectCallback;

			// 各エリアを追加.
			AddChildren(eventCoin);
		}

		/// <summary>
		/// 破棄します.
		/// </summary>
		public override void Destroy()
		{
			// These fields stay null when AddChildren returned early on a null event coin, so each
			// release is guarded.
			if (mCount_mc != null)
			{
				mCount_mc.Destroy();
				mCount_mc = null;
			}
			if (mDuration_txt != null)
			{
				// Both text fields came from TTFCache.Get, so they are handed back to that cache
				// instead of being destroyed.
				Caches.TTFCache.Cache(mDuration_txt);
				mDuration_txt = null;
			}
			if (mRestTime_txt != null)
			{
				Caches.TTFCache.Cache(mRestTime_txt);
				mRestTime_txt = null;
			}
			if (mBanner_mc != null)
			{
				mBanner_mc.Destroy();
				mBanner_mc = null;
			}
			if (mIcon_mc != null)
			{
				mIcon_mc.Destroy();
				mIcon_mc = null;
			}
			base.Destroy();
		}

		/// <summary>
		/// 表示を更新します.
		/// </summary>
		public void Update(long eventCoin)
		{
			// mCount_mc exists only when the constructor received an event coin; otherwise the new
			// value is dropped. For example, 1200 is shown as the string "1200".
			if (mCount_mc == null)
			{
				return;
			}

			// 保有枚数.
			mCount_mc.String = eventCoin.ToString();
		}
		#endregion

		#region Privateメソッド.
		/// <summary>
		///  各エリアを追加.
		/// </summary>
		/// <param name="eventCoin"></param>
		private void AddChildren(Interfaces.IEventCoin eventCoin)
		{
			// With no event coin, no children are built and every field stays null, so Update and
			// Destroy skip their own steps.
			if (eventCoin == null)
			{
				return;
			}

			// 線取り.
			AddStitchedFrame();

			// コインアイコン.
			AddCoinIcon(eventCoin.EventCoinId);

			// コイン数.
			AddCoinCount();

			// バナー.
			AddBannerPlate(eventCoin);
		}

		/// <summary>
		/// 線取りを追加.
		/// </summary>
		private void AddStitchedFrame()
		{
			StitchedFrameView.AddStitchedFrameViewWithGuide(
				"plate",
				mAsset_mc,
				ReversiD.Common.Views.ColorUtils.HexToColor(0x32205A),
				StitchedFrameView.WidthType.FULL,
				false);
		}

		/// <summary>
		/// イベントコインアイコンを追加.
		/// </summary>
		private void AddCoinIcon(string eventCoinId)
		{
			// イベントコインアイコン.
			var icon_mc = IconFactory.EventCoin(eventCoinId, 88, 0, 0);
			// The icon is kept in a local variable, not a field, so Destroy has no step of its own
			// for it.
			mAsset_mc.addChild(icon_mc);

			icon_mc.x = 50;
			icon_mc.y = 10;
		}

		/// <summary>
		/// コイン数を追加.
		/// </summary>
		private void AddCoinCount()
		{
			// Right-aligned, so the count stays anchored at x 935 as the number of digits changes.
			mCount_mc = ReversiD.Views.BitmapFontDisplay.Create(
				Assets.LinkageSWF.MAIN_NUMBERS,
				ReversiD.Common.Essentials.NumberStyle.WHITEPURPLE100,
				ReversiD.Common.Essentials.Align.RIGHT,
				1);
			mAsset_mc.addChild(mCount_mc);

			mCount_mc.x = 935;
			mCount_mc.y = 37;
			mCount_mc.Size = 48;
		}

		/// <summary>
		/// バナーを追加.
		/// </summary>
		/// <param name="eventCoin"></param>
		private void AddBannerPlate(Interfaces.IEventCoin eventCoin)
		{
			// The plate is looked up first because AddBanner, AddDuration, AddRestTime and the
			// button all attach to it.
			mBannerPlate_mc = AsMovieClip(mAsset_mc, "banner_plate");

			AddBanner(eventCoin.EventCoinId);
			AddDuration(eventCoin.ToTime);
			AddRestTime(eventCoin.ToTime);

			// 押せるボタン.
			UIControls.UIShiftDownButton.Create(
				mBannerPlate_mc,
				sender => { if (mSelectCallback != null) mSelectCallback(); },
				null);
		}

		/// <summary>
		/// バナーを追加.
		/// </summary>
		/// <param name="eventCoinId"></param>
		private void AddBanner(string eventCoinId)
		{
			// バナー.
			mBanner_mc = new EventCoinImageView();
			mBanner_mc.Update(eventCoinId, "shop_banner", 936, 216, true);
			mBannerPlate_mc.addChild(mBanner_mc);

			mBanner_mc.x = 4;
			mBanner_mc.y = 19;
		}

		/// <summary>
		/// 販売期間.
		/// </summary>
		/// <param name="toTime"></param>
		private void AddDuration(double toTime)
		{
			var textFormat = ReversiD.Common.Views.ReversidText.CreateFormat(
				ReversiD.Common.Views.ReversidText.FONT_GOTHIC,
				ReversiD.Common.Views.ReversidText.COLOR_BROWN_ULTRA_LIGHT,
				30,
				TextFieldAlign.LEFT,
				false,
				1.2f);
			mDuration_txt = Caches.TTFCache.Get(Caches.TTFCacheKey.COMMON, textFormat);
			// Uses this container's width as measured at this point, after the frame, icon and
			// count were added.
			mDuration_txt.width = this.width;
			mDuration_txt.x = 25;
			mDuration_txt.y = 260;
			mBannerPlate_mc.addChild(mDuration_txt);
			mDuration_txt.text = ReversiD.Utils.DateTimeUtils.CreateDurationText(toTime, "開放時間");
		}
		/// <summary>
		/// 残り時間.
		/// </summary>
		/// <param name="toTime"></param>
		private void AddRestTime(double toTime)
		{
			var textFormat = ReversiD.Common.Views.ReversidText.CreateFormat(
				ReversiD.Common.Views.ReversidText.FONT_GOTHIC,
				ReversiD.Common.Views.ReversidText.COLOR_YELLOW_BASIC,
				30,
				TextFieldAlign.RIGHT,
				false,
				1.2f);
			mRestTime_txt = Caches.TTFCache.Get(Caches.TTFCacheKey.COMMON, textFormat);
			mRestTime_txt.width = 300;
			// Keeps the field's right edge 25 inside the plate; for a plate 944 wide, x = 944 - 25
			// - 300 = 619.
			mRestTime_txt.x = mBannerPlate_mc.width - 25 - mRestTime_txt.width;
			mRestTime_txt.y = 260;
			mBannerPlate_mc.addChild(mRestTime_txt);
			// The remaining time is computed once from APIClock's current time when the row is
			// built; Update does not refresh it.
			mRestTime_txt.text = ReversiD.Utils.DateTimeUtils.RestTime(APIClock.Instance.Now, toTime, false);
		}
		#endregion
	}
}

