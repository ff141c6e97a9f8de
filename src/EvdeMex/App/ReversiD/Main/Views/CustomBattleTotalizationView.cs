/*
 * Builds the totalization screen as a centred label over an invisible white background that is
 * sized around it.
 */
using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// カスタムバトル集計中画面のView.
    /// </summary>
    public class CustomBattleTotalizationView : AppDisplayObjectContainer
    {
        private const float LAYOUT_BG_WIDTH = 1012;
        private const float LAYOUT_LABEL_MARGIN_TOP = 190;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public CustomBattleTotalizationView()
        {
            AddChildren();

            Layout();
        }

        /// <summary>
        /// レイアウト.
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            var asset_mc = new MovieClip();

            var bg = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
            asset_mc.addChild(bg);
            // The width is fixed first because the label is centred against it below.
            bg.width = LAYOUT_BG_WIDTH;

            var label = LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "CustomBattleTotalizationView");
            label.y = LAYOUT_LABEL_MARGIN_TOP;
            // Centres the label horizontally, e.g. a label 412 wide gets x = (1012 - 412) * 0.5 =
            // 300.
            label.x = (bg.width - label.width) * 0.5f;
            asset_mc.addChild(label);

            // The height covers 2.2 times the label's top offset plus the label, e.g. a label 100
            // high gives 190 * 2.2 + 100 = 518; alpha 0 then hides the background while it keeps
            // this size.
            bg.height = label.y * 2.2f + label.height;
            bg.alpha = 0f;

            AddAsset(asset_mc);
        }
    }
}
