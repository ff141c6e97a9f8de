/*
 * Shows an entry count row in a 450-wide area as "current/capacity" followed by "(最低 need)".
 * AddChildren builds the left text field and a container holding three fields for the bracket, the
 * middle word and the number with its closing bracket. Update writes the numbers, colours the
 * current count by whether it reaches the required count, resizes the right number field to fit
 * the digits, sums the right widths and calls Layout. Layout aligns the row to the right edge: the
 * right part sits 10 in from AREA_WIDTH, and the left part sits 10 to its left.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using Caches;
    using ReversiD.Common.Views;
	using pumpkin.display;
    using pumpkin.events;
    using pumpkin.swf;
    using pumpkin.text;
    using Assets;
    using UnityEngine;
    using ReversiD.Views;

    public class CustomBattleEntryTextView : AppDisplayObjectContainer
	{
        // 定数
        private readonly float AREA_WIDTH = 450f;


        // フィールド
        private UnityTTFBitmapTextField mLeftPart_txt;
        private UnityTTFBitmapTextField mRightPart_txt;

        private UnityTTFBitmapTextField mRightPartLeft_txt;
        private UnityTTFBitmapTextField mRightPartCenter_txt;
        private UnityTTFBitmapTextField mRightPartRight_txt;

        private TextFormat mFormatRightNumber;


        //
        // 初期化・破棄
        //

        public CustomBattleEntryTextView( )
		{
            AddChildren();
		}

		override public void Destroy()
		{
            TTFCache.Cache( mLeftPart_txt );
            TTFCache.Cache( mRightPartLeft_txt );
            TTFCache.Cache( mRightPartCenter_txt );
            TTFCache.Cache( mRightPartRight_txt );

            base.Destroy();
		}

        /// <summary>
        /// 現在参加人数 / 参加必要人数 / 募集可能人数 を表示し 参加可能か不可能かの判断を伝えます
        /// </summary>
        /// <param name="currentUserNum">現在の募集参加者数</param>
        /// <param name="needUserNum">最低限必要な参加者数 これに満たなければ参加不可能</param>
        /// <param name="capacityUserNum">募集可能最大人数</param>
        public void Update( int currentUserNum, int needUserNum, int capacityUserNum )
        {
            // The first colour is used once the current count reaches the required count, and the
            // second colour while it is below.
            Color colorLeftPart = currentUserNum >= needUserNum ? ColorUtils.HexToColor( 0xFFFF00 ) : ColorUtils.HexToColor( 0x00A0E9 );

            // ちゃんとした位になるように調整 : 通常計算では「１／１０」になってしまう
            int countLeftNumZeroFil = currentUserNum.ToString( "D" ).Length;
            int needLeftNumZeroFil = needUserNum.ToString( "D" ).Length;
            mLeftPart_txt.text = string.Format( "{0}/{1}", currentUserNum, capacityUserNum );
            // Only the characters of the current count are coloured. For current 12 and capacity
            // 30 the text is "12/30", and characters 0 to 1 get the colour.
            mLeftPart_txt.addCharColor( 0, countLeftNumZeroFil - 1, colorLeftPart );

            // The right number is given half the font size per character, counting the closing
            // bracket. For a required count of 10, that is 36 × 3 × 0.5 = 54.
            mRightPartRight_txt.width = mFormatRightNumber.size * ( needLeftNumZeroFil + 1 ) * 0.5f;
            mRightPartRight_txt.text = string.Format( "{0})", needUserNum );

            // 幅の確定
            mRightPart_txt.width	= mRightPartLeft_txt.width + mRightPartCenter_txt.width + mRightPartRight_txt.width;

            Layout();
        }


        //
        // Override
        //
        override protected void Layout()
        {
			base.Layout();
            // Example: 18 + 61 + 54 = 133 gives a right x of 450 - 133 - 10 = 307, and the
            // 270-wide left part then goes to 307 - 270 - 10 = 27.
            mRightPart_txt.x  = AREA_WIDTH - mRightPart_txt.width - 10;
            mLeftPart_txt.x   = mRightPart_txt.x - mLeftPart_txt.width - 10f;
        }

        private void AddChildren()
		{
            // No asset clip is used; everything here is built in code.
            AddAsset( null );

            // 左の代物を作り出す
            TextFormat txtFormat = ReversidText.CreateFormat( ReversidText.FONT_NUMBER, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 50, TextFieldAlign.RIGHT, false, 1.2f );
            mLeftPart_txt = TTFCache.Get( TTFCacheKey.COMMON, txtFormat );
            mLeftPart_txt.width = 270f;
            mAsset_mc.addChild( mLeftPart_txt );

            // 右側全体
            mRightPart_txt = new UnityTTFBitmapTextField();
            mAsset_mc.addChild( mRightPart_txt );
            mRightPart_txt.y = 10;

            // 右側の左のカッコ
            mFormatRightNumber = ReversidText.CreateFormat( ReversidText.FONT_NUMBER, ReversidText.COLOR_BROWN_LIGHT, 36, TextFieldAlign.LEFT, false, 1.2f );
            mRightPartLeft_txt = TTFCache.Get( TTFCacheKey.COMMON, mFormatRightNumber );
            mRightPart_txt.addChild( mRightPartLeft_txt );
            mRightPartLeft_txt.text = "(";
            // The bracket is one character, so it is given half the font size: 36 × 0.5 = 18.
            mRightPartLeft_txt.width = mFormatRightNumber.size * 1 * 0.5f;

            // 右側の真ん中の字
            TextFormat middleTextFormat = ReversidText.CreateFormat( ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_LIGHT, 28, TextFieldAlign.LEFT, false, 1.2f );
            mRightPartCenter_txt = TTFCache.Get( TTFCacheKey.COMMON, middleTextFormat );
            mRightPart_txt.addChild( mRightPartCenter_txt );
            mRightPartCenter_txt.x = mRightPartLeft_txt.x + mRightPartLeft_txt.width;
            mRightPartCenter_txt.y = 5;
            // Two characters at the 28 size plus 5 spare gives a width of 61.
            mRightPartCenter_txt.width = middleTextFormat.size * 2 + 5;
            mRightPartCenter_txt.text = "最低";

            // 右側の右カッコ付き
            mRightPartRight_txt = TTFCache.Get( TTFCacheKey.COMMON, mFormatRightNumber );
            mRightPart_txt.addChild( mRightPartRight_txt );
            // Only x is set here. The text and width depend on the required count, so Update
            // supplies them.
            mRightPartRight_txt.x = mRightPartCenter_txt.x + mRightPartCenter_txt.width;
        }
    }
}
