/*
 * Screen shown when class-match schedule info cannot be fetched. It shows a centred title, a
 * message and an information button, stacked in one asset inside a vertical scroll view. The
 * scroll view fills the area below the profile header and above the nav bar. The constructor
 * builds everything and then runs Layout. Layout stacks the parts by their measured text heights
 * and sizes the scroll content to the asset. When nothing needs scrolling, it centres the asset
 * vertically. The button runs the callback given to the constructor.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Common.Views;
    using EvdeMex.App.ReversiD.UIControls;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;
    using pumpkin.swf;
    using pumpkin.text;
    using UnityEngine;
    using UI = EvdeMex.App.ReversiD.Common.Views.ReversidText;

    /// <summary>
    /// クラスマッチの開催情報が取得できない場合の表示
    /// </summary>
    public class ClassMatchClosedView : AppDisplayObjectContainer
    {
        /// <summary>
        /// マージン
        /// </summary>
        private const float SCROLL_PADDING = 70;

        /// <summary>
        /// 表示範囲
        /// </summary>
        private Rect mContentRect;

        /// <summary>
        /// タイトル
        /// </summary>
        private string mTitle;

        /// <summary>
        /// メッセージ
        /// </summary>
        private string mMessage;

        /// <summary>
        /// インフォメーションボタン
        /// </summary>
        private UIShiftDownButton mInfoButton;

        /// <summary>
        /// インフォメーションボタンのコールバック
        /// </summary>
        private System.Action mCloseInfoButtonCallback;

        /// <summary>
        /// スクロールビュー
        /// </summary>
        private ScrollView mScrollView_mc;

        /// <summary>
        /// タイトルのテキスト
        /// </summary>
        private UnityTTFBitmapTextField mTitle_txt;

        /// <summary>
        /// メッセージのテキスト
        /// </summary>
        private UnityTTFBitmapTextField mMessage_txt;
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ClassMatchClosedView(string title, string message, System.Action closeInfoButtonCallback)
        {
            // The content area is fixed, so the view always fills the region excluding the profile
            // header and nav bar.
            mContentRect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            mTitle = title;
            mMessage = message;
            mCloseInfoButtonCallback = closeInfoButtonCallback;
            // AddChildren must precede Layout, which positions the scroll view, text fields and
            // button it creates.
            AddChildren();
            Layout();
        }

        /// <summary>
        /// 削除
        /// </summary>
        public override void Destroy()
        {
            if (mInfoButton != null)
            {
                mInfoButton.Destroy();
                mInfoButton = null;
            }

            base.Destroy();
        }

        /// <summary>
        /// レイアウトする
        /// </summary>
        protected override void Layout()
        {
            base.Layout();

            // Scale relative to a 1024-wide design; for example, a 768-wide rect gives 0.75.
            var resize = mContentRect.width / 1024.0f;

            mScrollView_mc.x = (LayoutUtils.STAGE_W - mContentRect.width) * 0.5f;
            mScrollView_mc.y = mContentRect.y;
            
            // The asset's origin sits at the horizontal centre, so each child below is centred by
            // shifting it left by half its own width.
            mAsset_mc.x = mContentRect.width * 0.5f;
            Scale(mAsset_mc, resize);

            mTitle_txt.x = -mTitle_txt.width * 0.5f;
            mMessage_txt.x = -mMessage_txt.width * 0.5f;
            // Stacking uses the laid-out text height rather than the field height, leaving a
            // 60-unit gap after the title and after the message.
            mMessage_txt.y = mTitle_txt.y + mTitle_txt.getTextContainer().height + 60;
            mInfoButton.Asset.y = mMessage_txt.y + mMessage_txt.getTextContainer().height + 60;
            mInfoButton.Asset.x = -mInfoButton.Asset.width * 0.5f;

            mInfoButton.Update(6);

            // ContentSize is a Vector2, so the copy is edited and then assigned back for the
            // change to take effect.
            var size = mScrollView_mc.ContentSize;
            size.y = mAsset_mc.height;
            mScrollView_mc.ContentSize = size;

            // Tall content is pinned to the top so it can scroll.
            if (mScrollView_mc.ScrollRequired)
            {
                mAsset_mc.y = 0;
            }
            else
            {
                // Otherwise the asset is centred in the rect minus 140, which is twice
                // SCROLL_PADDING; for example, a height of 1000 and an asset of 500 give y 180.
                mAsset_mc.y = (mContentRect.height - 140 - mAsset_mc.height) * 0.5f;
            }
        }

        /// <summary>
        /// 子を追加する
        /// </summary>
        private void AddChildren()
        {
            AddAsset();

            // SCROLL_PADDING leaves 70 units above and below the scrolled content.
            mScrollView_mc = new ScrollView(
                    width: mContentRect.width, 
                    height: mContentRect.height,
                    topMargin: SCROLL_PADDING,
                    bottomMargin: SCROLL_PADDING);

            AddTitle();
            AddMessage();
            AddInformationButton();

            // The asset is put into the scroll view only after all its children exist.
            mScrollView_mc.AddItem(mAsset_mc);
            addChild(mScrollView_mc);
        }

        /// <summary>
        /// タイトルの追加
        /// </summary>
        private void AddTitle()
        {
            var format = UI.CreateFormat(UI.FONT_MINCYO, UI.COLOR_YELLOW_BASIC, 42, TextFieldAlign.CENTER, true, 1.5f);

            mTitle_txt = UI.CreateField(format);
            mTitle_txt.width = 850;
            // The field is made very tall so text is not clipped; Layout measures the real height
            // through getTextContainer.
            mTitle_txt.height = LayoutUtils.STAGE_H;
            mTitle_txt.text = mTitle;

            mAsset_mc.addChild(mTitle_txt);
        }

        /// <summary>
        /// メッセージの追加
        /// </summary>
        private void AddMessage()
        {
            var format = UI.CreateFormat(UI.FONT_MINCYO, UI.COLOR_YELLOW_BASIC, 36, TextFieldAlign.CENTER, true, 1.5f);
            
            mMessage_txt = UI.CreateField(format);
            mMessage_txt.width = 850;
            mMessage_txt.height = LayoutUtils.STAGE_H * 2;
            mMessage_txt.text = mMessage;

            mAsset_mc.addChild(mMessage_txt);
        }

        /// <summary>
        /// インフォメーションボタンの追加
        /// </summary>
        private void AddInformationButton()
        {
            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH, "InformationButton");
            mAsset_mc.addChild(mc);

            // Tapping invokes the constructor's callback if one was given.
            mInfoButton = new UIShiftDownButton(mc, (sender) =>
            {
                if (mCloseInfoButtonCallback != null)
                {
                    mCloseInfoButtonCallback();
                }
            });
        }
    }
}
