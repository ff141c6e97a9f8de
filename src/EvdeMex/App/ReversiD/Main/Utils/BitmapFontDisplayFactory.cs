using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Utils
{
    /// <summary>
    /// Builds bitmap-number displays from the main numbers asset, always left-aligned when created.
    /// A display can stand alone or be placed inside a container, centred in a rectangle and shrunk
    /// to fit. It can also get dark drop shadows. The cup-title helpers pick a number style from
    /// the title and add a one-letter suffix: R for ranking, P for points, W for wins.
    /// </summary>
    public static class BitmapFontDisplayFactory
    {
        /// <summary>
        /// 単独生成タイプ
        /// </summary>
        public static BitmapFontDisplay Create(NumberStyle style, string value, float letterSpace = 1f)
        {
            var mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.LEFT, letterSpace);
            mc.String = value;
            return mc;
        }

        /// <summary>
        /// 親に追加するタイプ
        /// </summary>
        public static BitmapFontDisplay Create(pumpkin.display.DisplayObjectContainer container_mc, NumberStyle style, string value, float maxSize, Rect rect)
        {
            // The container version fixes the size first, so the fitting in UpdateValue uses the
            // final glyph size.
            var mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.LEFT, 1f);
            mc.Size = maxSize;
            container_mc.addChild(mc);

            UpdateValue(mc, value, rect);

            return mc;
        }

        /// <summary> MC位置を用意して値だけ更新する </summary>
        public static BitmapFontDisplay UpdateValue(BitmapFontDisplay mc, string value, Rect rect)
        {
            mc.String = value;

            // Only text that is too wide is shrunk. The width is set to the rectangle's width and
            // scaleY copies scaleX, so the proportions stay the same. Text that is narrower or
            // shorter than the rectangle keeps its size.
            if (mc.width > rect.width)
            {
                mc.width = rect.width;
                mc.scaleY = mc.scaleX;
            }

            // Centres the text in the rectangle. For example, a rectangle at x 10 with width 100
            // and text 60 wide gives x = 20 + 10 = 30.
            mc.x = (rect.width - mc.width) * 0.5f + rect.x;
            mc.y = (rect.height - mc.height) * 0.5f + rect.y;

            return mc;
        }

        /// <summary> 黒い影をつける </summary>
        public static void AddShadow(BitmapFontDisplay target_mc, string val, float xShadowPercent, float yShadowPercent)
        {
            // Adds two shadow copies, for i = 1 and i = 2. Each one goes in at child index 0, so
            // it draws behind the target's own content. The offset is Size × percent × i / 200, so
            // size 40 at 10% gives offsets of 2 and 4.
            for (var i = 1; i < 3; i++)
            {
                var shadow_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, target_mc.Style, target_mc.Align, 1f);
                shadow_mc.String = val;
                shadow_mc.Size = target_mc.Size;
                // Black at 0.6 alpha, in the target's style and alignment, with a fixed letter
                // spacing of 1.
                shadow_mc.colorTransform = new Color(0.0f, 0.0f, 0.0f, 0.6f);
                target_mc.addChildAt(shadow_mc, 0);

                shadow_mc.x = target_mc.Size * xShadowPercent * i / 200;
                shadow_mc.y = target_mc.Size * yShadowPercent * i / 200;
            }
        }

        /// <summary> 階級表示（CUPなど） </summary>
        public static BitmapFontDisplay CreateRanking(CupTitleId titleId, string ranking)
        {
            var style = GetRankingStyle(titleId);
            return Create(style, ranking + "R");
        }

        public static BitmapFontDisplay CreatePoint(CupTitleId titleId, string point)
        {
            var style = GetRankingStyle(titleId);
            return Create(style, point + "P");
        }

        /// <summary> クラスマッチランクによる </summary>
        public static BitmapFontDisplay CreateWinCount(CupTitleId titleId, string winCount)
        {
            var style = NumberStyle.UNKNOWN;

            // Win counts use the 100i styles: gold for LEGEND, silver for SUPERSTAR and CHARISMA,
            // bronze for VETERAN and ROOKIE, and chromium for AMATEUR and any other title.
            switch (titleId)
            {
                case CupTitleId.LEGEND:
                    style = NumberStyle.GOLD100i;
                    break;
                case CupTitleId.SUPERSTAR:
                    style = NumberStyle.SILVER100i;
                    break;
                case CupTitleId.CHARISMA:
                    style = NumberStyle.SILVER100i;
                    break;
                case CupTitleId.VETERAN:
                    style = NumberStyle.BRONZE100i;
                    break;
                case CupTitleId.ROOKIE:
                    style = NumberStyle.BRONZE100i;
                    break;
                case CupTitleId.AMATEUR:
                    style = NumberStyle.CHROMIUM100i;
                    break;
                default:
                    style = NumberStyle.CHROMIUM100i;
                    break;
            }

            return Create(style, winCount + "W");
        }

        // 連勝数表示
        public static BitmapFontDisplay CreateSilverWinCount(pumpkin.display.DisplayObjectContainer container_mc, int winCount, float maxSize, Rect rect)
        {
            // Always silver at the 164 style, inside the given container and fitted to the
            // rectangle, whatever the cup title.
            return Create(container_mc, NumberStyle.SILVER164, winCount + "W", maxSize, rect);
        }

        public static NumberStyle GetRankingStyle(CupTitleId titleId)
        {
            NumberStyle style = NumberStyle.UNKNOWN;
            // Ranks and points use the 164 styles with the same title tiers as win counts. Any
            // unlisted title falls back to chromium.
            switch (titleId)
            {
                case CupTitleId.LEGEND:
                    style = NumberStyle.GOLD164;
                    break;
                case CupTitleId.SUPERSTAR:
                    style = NumberStyle.SILVER164;
                    break;
                case CupTitleId.CHARISMA:
                    style = NumberStyle.SILVER164;
                    break;
                case CupTitleId.VETERAN:
                    style = NumberStyle.BRONZE164;
                    break;
                case CupTitleId.ROOKIE:
                    style = NumberStyle.BRONZE164;
                    break;
                case CupTitleId.AMATEUR:
                    style = NumberStyle.CHROMIUM164;
                    break;
                default:
                    style = NumberStyle.CHROMIUM164;
                    break;
            }
            return style;
        }
    }
}
