/*
 * Fixed header of the ranking list: a status bar clip inside the asset, plus a ranking number
 * drawn twice in bitmap font. A BLACK100 copy sits lower as a shadow beneath a BEIGE100 copy.
 * SetRanking writes the same string to both copies.
 */
namespace EvdeMex.App.ReversiD.Views {
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.UIControls;
	using pumpkin.display;

	/// <summary>
	/// ランキングリストの固定部分
	/// </summary>
	public class RankingStatusBarView : AppDisplayObjectContainer {
		/// <summary>文字の影をずらす</summary>
		private const float TEXT_SHADOW_OFFSET_Y = 4f;

		/// <summary>ヘッダテキスト</summary>
		private BitmapFontDisplay mText_txt = null;
		/// <summary>ヘッダテキストの影</summary>
		private BitmapFontDisplay mTextShadow_txt = null;

		/// <summary>見た目用</summary>
		private MovieClip mStatusBar_mc = null;
		/// <summary>この背景はスクロールしない分、伸ばせないので自分で計算</summary>
		private float mShadowHeight = 25;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RankingStatusBarView() {
			AddAsset(null);
			AddHeader();
			AddRankingText();
		}

		/// <summary>
		/// Subtracts the scaled shadow allowance from the total height; at height 150 and scaleY 1
		/// it returns 125.
		/// </summary>
		public float BaseHeight { get { return this.height - mShadowHeight * this.scaleY; } }

		/// <summary>
		/// 破棄時に呼び出す
		/// </summary>
		public override void Destroy() {
			// Both text fields are set together in AddRankingText, so one check covers both.
			if (mText_txt != null) {
				mText_txt.Destroy();
				mTextShadow_txt.Destroy();

				mText_txt = null;
				mTextShadow_txt = null;
			}
			base.Destroy();
		}

		/// <summary>
		/// ランキングテキストを更新する
		/// </summary>
		public void SetRanking(int ranking) {
			// After Destroy the text fields are null, so later calls do nothing.
			if (mText_txt == null) {
				return;
			}
			// A rank of 12 shows "12R", while zero or a negative rank shows "- R".
			string rankStr = ((ranking > 0) ? ranking.ToString() : "- ") + "R";
			mText_txt.String = rankStr;
			mTextShadow_txt.String = rankStr;
		}

		//-----------------------------------------------------------------------
		// 以下 プライベート
		//-----------------------------------------------------------------------

		/// <summary>
		/// 左下数値
		/// </summary>
		private void AddRankingText() {
			// 影は先に作る
			mTextShadow_txt
				= CreateBitmapFontDisplay(NumberStyle.BLACK100, Align.LEFT, 42f, 42.0f + 203.0f, 32.0f + TEXT_SHADOW_OFFSET_Y);
			// Added first so the text added next draws on top of it; the shadow sits 4 lower, at y
			// 36 against the text's 32, both at x 245 and size 42.
			addChild(mTextShadow_txt);

			mText_txt = CreateBitmapFontDisplay(NumberStyle.BEIGE100, Align.LEFT, 42f, 42.0f + 203.0f, 32.0f);
			addChild(mText_txt);
		}

		/// <summary>
		/// 作る
		/// </summary>
		private BitmapFontDisplay CreateBitmapFontDisplay(NumberStyle style, Align align, float size, float x, float y) {
			BitmapFontDisplay instance = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, align);
			instance.x = x;
			instance.y = y;
			instance.Size = size;
			return instance;
		}

		/// <summary>
		/// 見た目
		/// </summary>
		private void AddHeader() {
			mStatusBar_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "RankingTabStatusBar");
			mAsset_mc.addChild(mStatusBar_mc);
			mStatusBar_mc.x = 0;
			mStatusBar_mc.y = 0;
		}
	}
}
