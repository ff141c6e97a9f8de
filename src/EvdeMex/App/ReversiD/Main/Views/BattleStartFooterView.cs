/*
 * Builds the footer under the battle start area: a start button with a stamina display, an
 * optional deck button, and a battle count for tower decks. Deck mode is on when a deck callback
 * is given; it picks the asset variant and the x positions of the numbers and icons. After
 * construction, callers push values with Update and then call UpdateStaminaZeroBalloon, which
 * reads the stamina that Update stored. Whether the balloon is present decides where the Lilia
 * icon sits. Layout scales the asset to the usable width and pins its bottom to that area with
 * BaseHeight.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;
using Color = UnityEngine.Color;
using Rect = UnityEngine.Rect;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/**
	 * バトルスタート付近の下地
	 */
	public class BattleStartFooterView : AppDisplayObjectContainer
	{
		/// <summary>
		/// Footer height and stamina text height in unscaled asset units; BaseHeight subtracts the
		/// second when the stamina text is hidden.
		/// </summary>
		private const float PSD_FOOTER_HEIGHT = 281f;
		private const float PSD_STAMINA_TEXT_HEIGHT = 54f;
		private int mRequiredStamina;							// 必要スタミナ
		private System.Action mDeckCallback;					// デッキボタンコールバック
		private System.Action mStartCallback;					// スタートボタンコールバック
		private UIShiftDownButton mDeckButton;					// デッキボタン
		private UIShiftDownButton mStartButton;					// スタートボタン
		private MovieClip mStart_btn;
		private MovieClip mBase_mc;
		private MovieClip mContent_mc;
		private LiliaIcon mLiliaIcon_mc;
		private BitmapFontDisplay mStamina_mc;					// スタミナ
		private BitmapFontDisplay mBattleCount_mc;				// バトル回数
		private MovieClip mStaminaZeroBalloon_mc;				// スタミナ回復を促すバルーン
		private DeckType mDeckType;								// デッキの種類

		private MovieClip mStaminaLabel_mc;


		/*
		 * コンストラクタ
		 */
		public BattleStartFooterView(System.Action startCallback, bool isStaminaTextVisible = true)
		{
			// This constructor leaves mDeckType at the enum's default value, and with no deck
			// callback it stays out of deck mode.
			this.mStartCallback = startCallback;
			this.mIsStaminaTextVisible = isStaminaTextVisible;
			AddChildren();
			Layout();
		}

		public BattleStartFooterView(DeckType deckType, System.Action deckCallback, System.Action startCallback, bool isStaminaTextVisible = true)
		{
			this.mDeckType = deckType;
			this.mDeckCallback = deckCallback;
			this.mStartCallback = startCallback;
			this.mIsStaminaTextVisible = isStaminaTextVisible;
			AddChildren();
			Layout();
		}

		private bool mIsStaminaTextVisible = true;		// スタミナのテキスト表記を表示するかどうか

		/*
		 * バトルスタートフッターを構成する複合アセットの高さを算出する
		 * 
		 * Returns Float 複合アセットの高さ
		 */
		public float BaseHeight {
			get {
				float heightPsd = mIsStaminaTextVisible ? 0 : PSD_STAMINA_TEXT_HEIGHT;

				// Example: at scale 0.75 the height is 281 × 0.75 = 210.75 with stamina text, or
				// (281 − 54) × 0.75 = 170.25 without it.
				return (PSD_FOOTER_HEIGHT - heightPsd) * mAsset_mc.scaleX;
			}
		}

		public string SeClickEnabled {
			get {
				return mStartButton == null ? null : mStartButton.SeClickEnabled;
			}
			set {
				if (mStartButton != null) {
					mStartButton.SeClickEnabled = value;
				}
			}
		}

		/*
		 * バトル回数の表記が必要かどうか
		 */
		public bool BattleCountRequired {
			get {
				return mDeckType == DeckType.TOWER;
			}
		}

		/*
		 * 破棄
		 */
		public override void Destroy()
		{
			if (mStartButton != null) {
				mStartButton.Destroy();
				mStartButton = null;
			}

			if (mDeckButton != null) {
				mDeckButton.Destroy();
				mDeckButton = null;
			}

			RemoveStamina();
			RemoveBattleCount();

			base.Destroy();
		}

		/*
		* スタートボタンを暗転する
		* 
		*/
		public void ChangeDarkStartButton(bool toDark = true)
		{
			if (mStartButton == null)
			{
				return;
			}
			
			// Darkening only swaps colours; Enabled stays true in both branches, so the start
			// callback still fires on a press.
			if (toDark) {
				mStartButton.DefaultColor = mStartButton.DisabledColor;
				mStartButton.PressedColor = mStartButton.DisabledColor;
			} else {
				mStartButton.DefaultColor = Color.white;
				mStartButton.PressedColor = UIButton.PRESSED_COLOR;
			}
			mStartButton.Enabled = true;
		}

		public void ChangeDarkDeckButton()
		{
			if (mDeckButton != null)
			{
				mDeckButton.DefaultColor = mDeckButton.DisabledColor;
				mDeckButton.PressedColor = mDeckButton.DisabledColor;
				mDeckButton.Enabled = true;
			}
		}

		/*
		 * フッターを更新します
		 * 
		 * Parameters: stamina スタミナ
		 */
		public void Update(int stamina, int battleCount = 0)
		{
			mRequiredStamina = stamina;

			// Zero stamina selects the SUNRISE57 style and label frame 2; any other value uses
			// GOLD75 and frame 1.
			bool requiredStaminaIsZero = mRequiredStamina == 0;
			var numberStyle = requiredStaminaIsZero ? NumberStyle.SUNRISE57 : NumberStyle.GOLD75;

			// AddStamina rebuilds the number display only when the style changes, so repeated
			// updates in the same style just set Num.
			AddStamina(numberStyle);
			mStamina_mc.Num = mRequiredStamina;
			mStaminaLabel_mc.gotoAndStop(requiredStaminaIsZero ? 2 : 1);

			if (BattleCountRequired)
			{
				AddBattleCount();
				mBattleCount_mc.Num = battleCount;
			}
		}

		/*
		 * スタミナが0であることを促す表示の更新
		 * 
		 */
		public void UpdateStaminaZeroBalloon()
		{
			// Uses the stamina from the last Update; before any Update it is 0, so the balloon
			// would show.
			bool requiredStaminaIsZero = mRequiredStamina == 0;
			
			if (requiredStaminaIsZero) {
				AddStaminaZeroBalloon();
			} else {
				RemoveStaminaZeroBalloon();
			}
		}

		public void ShowLiliaIcon()
		{
			AddLiliaIcon();
		}

		/**
		 * 残日数と残回数のバロンを表示します
		 * 
		 * Parameters:
		 * dayIndex:   日付インデックス
		 * battleCount: バトル回数(0～99に丸める)
		 * term: BattleScheduleの期間
		 * 
		 * Return:
		 * なし
		 */
		public void ShowBattleCountBaloon(int dayIndex, int battleCount, BattleScheduleTerm term)
		{
			// Clamped to 0..99: 150 becomes 99 and -4 becomes 0.
			if (battleCount > 99) {
				battleCount = 99;
			} else if (battleCount < 0) {
				battleCount = 0;
			}
			
			// The start button darkens when no battles remain or when the term is not BATTLE.
			ChangeDarkStartButton(battleCount <= 0 || !(term == BattleScheduleTerm.BATTLE));
			
			var balloon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "BattleCountBaloon");
			balloon_mc.mouseEnabled = false;
			balloon_mc.x = 614;
			balloon_mc.y = 43;
			mContent_mc.addChild(balloon_mc);
			
			// Frames are 1-based, so day index 0 shows frame 1.
			balloon_mc.gotoAndStop(dayIndex + 1);
			
			BitmapFontDisplay battleCountText_mc = BitmapFontDisplay.Create(LinkageSWF.BATTLE_COMMON, NumberStyle.SUNRISE54, Align.CENTER, 1f);
			battleCountText_mc.Num = battleCount;
			battleCountText_mc.Size = 60;
			battleCountText_mc.x = 0;
			battleCountText_mc.y = -73;
			balloon_mc.addChild(battleCountText_mc);
		}

		/*
		 * リサイズ
		 */
		override protected void Layout()
		{
			base.Layout();

			Rect rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
			// The design width is 1024, so a 768-wide area gives a scale of 0.75.
			float rate = rect.width / 1024f;
			Scale(mAsset_mc, rate);
			// The content is centred within the base clip, and then the whole asset is centred on
			// the stage.
			mContent_mc.x = (mBase_mc.width - mContent_mc.width) * 0.5F;
			mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5F;
			mAsset_mc.y = rect.yMax + 1 - BaseHeight; // うっすい隙間ができるので1pixel足している 
		}

		/*
		 * デッキ表記モードかどうか
		 */
		protected bool IsDeckMode {
			get { return !(mDeckCallback == null); }
		}

		/*
		 * 子アセット配置
		 */
		private void AddChildren()
		{
			if ( IsDeckMode ) {
				AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "BattleStartFooterView_WithDeck"));
			} else {
				AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "BattleStartFooterView"));
			}
			// content_mc must be found before the buttons and stamina text, since all of them are
			// looked up inside it; frame 2 is the battle-count layout.
			mContent_mc = AsMovieClip(mAsset_mc, "content_mc");
			mContent_mc.gotoAndStop(BattleCountRequired ? 2 : 1);
			mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
			InitStartButton();
			InitDeckButtonIfRequired();
			InitStaminaText();
		}

		/*
		 * スタートボタンを初期化する
		 */
		private void InitStartButton()
		{
			mStart_btn = AsMovieClip(mContent_mc, "start_btn");
			mStaminaLabel_mc = AsMovieClip(mStart_btn, "staminaLabel_mc");
			mStaminaLabel_mc.stop();
			// mStartCallback is invoked without a null check, so a non-null start callback is
			// required.
			mStartButton = new UIShiftDownButton(mStart_btn, delegate (UIButton sender) {
				mStartCallback();
			});
		}

		
		
		/*
		 * スタミナ表記を初期化する
		 */
		private void InitStaminaText()
		{
			MovieClip staminaText_mc = AsMovieClip(mContent_mc, "staminaText_mc");
			staminaText_mc.visible = mIsStaminaTextVisible;
		}
		
		/*
		 * スタミナを追加する
		 */
		private void AddStamina(NumberStyle style)
		{
			// A display already in the requested style is kept as it is.
			if (mStamina_mc != null && mStamina_mc.Style == style) return;
			
			RemoveStamina();
			mStamina_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.CENTER, 1.2f);
			mStamina_mc.Size = 40;
			mStamina_mc.x = IsDeckMode ? 625 : 905;
			// With a battle count, the stamina moves up to y 40, leaving y 97 for the count.
			mStamina_mc.y = BattleCountRequired ? 40f : 65.7f;
			mStart_btn.addChild(mStamina_mc);
		}
		
		/*
		 * スタミナを削除する
		 */
		private void RemoveStamina()
		{
			if (mStamina_mc != null) {
				mStamina_mc.Destroy();
				mStart_btn.removeChild(mStamina_mc);
				mStamina_mc = null;
			}
		}
		
		/*
		 * バトル回数の追加
		 */
		private void AddBattleCount()
		{
			// Created once; later Updates only change its number.
			if (mBattleCount_mc != null) return;
			mBattleCount_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.CENTER, 1.2f);
			mBattleCount_mc.Size = 40;
			mBattleCount_mc.x = IsDeckMode ? 625 : 905;
			mBattleCount_mc.y = 97f;
			mStart_btn.addChild(mBattleCount_mc);
		}
		
		/*
		 * バトル回数の削除
		 */
		private void RemoveBattleCount()
		{
			if (mBattleCount_mc != null) {
				mBattleCount_mc.Destroy();
				mStart_btn.removeChild(mBattleCount_mc);
				mBattleCount_mc = null;
			}
		}

		/**
		 * 必要な場合にデッキボタンを初期化する
		 */
		private void InitDeckButtonIfRequired()
		{
			if ( !IsDeckMode ) return;
			MovieClip deck_btn = AsMovieClip(mContent_mc, "deck_btn");
			// The deck button's frame is the deck type's integer value.
			deck_btn.gotoAndStop((int)mDeckType);
			mDeckButton = new UIShiftDownButton(deck_btn, delegate (UIButton sender) {
				mDeckCallback();
			});
		}

		/*
		 * リリアアイコンを追加する
		 */
		private void AddLiliaIcon()
		{
			// An existing icon is made visible again and re-added to the start button rather than
			// created anew.
			if (mLiliaIcon_mc != null)
			{
				mLiliaIcon_mc.visible = true;
			}
			else
			{
				mLiliaIcon_mc = new LiliaIcon();
			}
			
			mStartButton.Asset.addChild(mLiliaIcon_mc);
			UpdateLiliaIconPosition();
		}

		/*
		 * リリアアイコンの位置を更新する
		 */
		private void UpdateLiliaIconPosition()
		{
			if (mLiliaIcon_mc == null) return;
			var basePosX = IsDeckMode ? 450 : 700;
			var basePosY = 10;
			
			// スタミナバルーンが表示されているときはアイコンをバルーン位置に合わせる
			if (mStaminaZeroBalloon_mc != null)
			{
				// When the zero-stamina balloon exists, the icon moves right to 617 or 870 so it
				// sits on the balloon.
				basePosX = IsDeckMode ? 617 : 870;
			}

			mLiliaIcon_mc.x = basePosX;
			mLiliaIcon_mc.y = basePosY;
		}

		/*
		 * スタミナが0の時のバルーンを表示する
		 */
		private void AddStaminaZeroBalloon()
		{
			if (mStaminaZeroBalloon_mc == null)
			{
				mStaminaZeroBalloon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "StaminaZeroBalloon");
				mStaminaZeroBalloon_mc.mouseEnabled = false;
				mContent_mc.addChild(mStaminaZeroBalloon_mc);
				
				// NOTE デッキ表示モードだと吹き出しが押下ボタンより前面に出てきてしまいボタンを押せなくなるため
				mStaminaZeroBalloon_mc.x = IsDeckMode ? 614 : 494;
				mStaminaZeroBalloon_mc.y = 43;
			}
			
			// Runs on every add and remove, so the icon always follows whether the balloon is
			// present.
			UpdateLiliaIconPosition();
		}

		/*
		 * スタミナが0の時のバルーンを非表示にする
		 */
		private void RemoveStaminaZeroBalloon()
		{
			if (mStaminaZeroBalloon_mc != null)
			{
				mContent_mc.removeChild(mStaminaZeroBalloon_mc);
				mStaminaZeroBalloon_mc = null;
			}
			
			UpdateLiliaIconPosition();
		}
	}
}
