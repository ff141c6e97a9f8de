/*
 * Renders a custom battle area's score plate as bitmap-font numbers: ranking with an "R" suffix,
 * points with "P", win count with "W", and a streak badge only when the area has more than one
 * consecutive win. Each number is placed inside a fixed rectangle. The win count and streak shrink
 * to fit their rectangle with the aspect ratio kept, then are centred vertically in it. Destroy
 * releases every display that was created, and the streak display may never exist.
 */
using pumpkin.swf;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views {
    using ReversiD.Common.Essentials;
    using ReversiD.Common.Views;
    using ReversiD.Common.Essentials;
    using Assets;
    using EvdeMex.App.ReversiD.Views;
    using Interfaces;
    using Utils;
    using ReversiD.Utils;

    public class CustomBattlePlateView : AbstractCustomBattleComponentView {
        //============================================================
        // declaration area.
        //============================================================
        private ICustomBattleArea mArea;
        private  BitmapFontDisplay mRank_mc;
        private  BitmapFontDisplay mPoint_mc;
        private BitmapFontDisplay mWin_mc;
        /// <summary>
        /// Stays null unless ContinuousWinCount is above 1, which is why Destroy checks it before
        /// destroying.
        /// </summary>
        private BitmapFontDisplay mStreak_mc;

        // Size
        private const float RANKING_SIZE = 120.0f;
        private const float POINT_SIZE = 90.0f;
        private const float WIN_SIZE = 47.0f;
        private const float STREAK_SIZE = 37.0f;

        //============================================================
        // setup.
        //============================================================
        public CustomBattlePlateView(ICustomBattleArea area, MovieClip mc) : base(mc) {
            mArea = area;
            AddChildren();
        }

        //============================================================
        // destroy.
        //============================================================
        public override void Destroy() {
            base.Destroy();
            mRank_mc.Destroy();
            mPoint_mc.Destroy();
            mWin_mc.Destroy();
            // AddStreak is skipped for streaks of 0 or 1, so this display can be null here.
            if (mStreak_mc != null) {
                mStreak_mc.Destroy();
            }
        }

        //============================================================
        // private method.
        //============================================================
        private void AddChildren() {
            AddRanking();
            AddPoint();
            AddWinCount();
            // A streak of exactly 1 shows no badge; the icon, label and number appear only from 2
            // wins in a row.
            if (mArea.ContinuousWinCount > 1) {
                AddStreak();
            }
        }

        // 順位.
        private void AddRanking() {
            Rect r = new Rect(30, 77, 466, 185);
            // The string is the ranking plus an "R" suffix, for example ranking 3 gives "3R",
            // fitted by the factory into the 466 by 185 rectangle at (30, 77).
            mRank_mc = BitmapFontDisplayFactory.Create(mAsset_mc, ReversiD.Common.Essentials.NumberStyle.TOWER_GOLD164, mArea.Ranking.ToString() + "R", RANKING_SIZE, r);
            mAsset_mc.addChild(mRank_mc);
        }

        // ポイント.
        private void AddPoint() {
            Rect r = new Rect(600, 74, 340, 116);
            mPoint_mc = BitmapFontDisplayFactory.Create(mAsset_mc, ReversiD.Common.Essentials.NumberStyle.TOWER_GOLD164, mArea.Point.ToString() + "P", POINT_SIZE, r);
            mAsset_mc.addChild(mPoint_mc);
        }

        // 連勝.
        private void AddStreak() {
            Rect r = new Rect(725, -32, 188, 38);

            // The streak icon comes from the common icon SWF and sits just left of the streak
            // rectangle, at x 666 against the rectangle's x of 725.
            MovieClip icon = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Streak");
            mAsset_mc.addChild(icon);
            icon.x = 666;
            icon.y = -34;

            // streak_text is looked up inside the icon and then added to this view itself, so it
            // is positioned in this view's coordinates next to the number.
            MovieClip streak_text = AsMovieClip(icon, "streak_text");
            this.addChild(streak_text);

            // The number, a 2-unit gap and the label must together fit the 188-unit width of r.
            float padding = 2;
            mStreak_mc = CreateBitmapFontDisplay(LinkageSWF.COMMON_NUMBER, NumberStyle.YELLOW84I, Align.LEFT, STREAK_SIZE);
            this.addChild(mStreak_mc);
            mStreak_mc.String = mArea.ContinuousWinCount.ToString();

            // Example: a 150-wide number plus a 60-wide label plus 2 padding gives 212, which
            // exceeds 188, so s = 188 / 212 ≈ 0.887 scales all three parts to fill exactly 188.
            float w = mStreak_mc.width + streak_text.width + padding;
            if (w > r.width) {
                float s = r.width / w;
                mStreak_mc.width *= s;
                streak_text.width *= s;
                padding *= s;
                // Setting width changes only scaleX, so copying it to scaleY keeps the glyphs from
                // being squashed.
                mStreak_mc.scaleY = mStreak_mc.scaleX; // 縦倍率＝横倍率.
                streak_text.scaleY = streak_text.scaleX;
            }

            // レイアウト.
            mStreak_mc.x = r.x;
            // This centres the number vertically in r: with r.y -32 and height 38, a 30-high
            // number gets y = (38 - 30) * 0.5 - 32 = -28.
            mStreak_mc.y = (r.height - mStreak_mc.height) * 0.5f + r.y;

            // The label follows the scaled number plus the scaled padding; its extra 0.5 in y is a
            // fixed offset on top of centring.
            streak_text.x = mStreak_mc.x + mStreak_mc.width + padding;
            streak_text.y = (r.height - streak_text.height) * 0.5f + r.y + 0.5f;
        }

        // 勝利数.
        private void AddWinCount() {
            Rect r = new Rect(760, 204, 175, 56);

            mWin_mc = CreateBitmapFontDisplay(LinkageSWF.MAIN_NUMBERS, NumberStyle.CUSTOM_LIGHT_YELLOW100i, Align.RIGHT, WIN_SIZE);
            mAsset_mc.addChild(mWin_mc);
            mWin_mc.String = mArea.WinCount.ToString() + "W";

            // Win counts wider than 175 are clamped to that width, and the height is scaled by the
            // same factor.
            if (mWin_mc.width > r.width) {
                mWin_mc.width = r.width;
                mWin_mc.scaleY = mWin_mc.scaleX; // 縦倍率＝横倍率.
            }

            // レイアウト.
            mWin_mc.x = r.x + r.width;
            mWin_mc.y = (r.height - mWin_mc.height) * 0.5f + r.y;
        }

        /// <summary>
        /// Creates a display with a fixed line height of 1.0, then applies the requested font size;
        /// callers must still set String, add it to a parent and place it.
        /// </summary>
        private BitmapFontDisplay CreateBitmapFontDisplay(string[] LinkageName, NumberStyle style, Align aligin, float fontSize) {
            const float lineHeight = 1.0f;
            BitmapFontDisplay ret = BitmapFontDisplay.Create(LinkageName, style, aligin, lineHeight);
            ret.Size = fontSize;
            
            return ret;
        }
    }
}
