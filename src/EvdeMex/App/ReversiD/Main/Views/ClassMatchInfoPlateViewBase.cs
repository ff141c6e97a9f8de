/*
 * Builds a class-match status plate by placing bitmap-number text, TrueType text and icons over
 * named child clips of a SWF asset, plus a small view that shows a maximum cost number. Create
 * picks the ranking or the normal plate from the status model's mode, then stores the
 * ranking-button callback on the result. The base constructor caches the named sub-clips and picks
 * colors from the class category, so the color fields are set before the ranking subclass
 * constructor runs AddChildren and Layout. Each Add step reads the immutable status model and
 * attaches its display objects to the root asset clip, mostly at a sub-clip's offset plus a label
 * clip's offset.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views {

    /// <summary>
    /// クラスマッチ情報プレート　基底クラス
    /// </summary>
    public class ClassMatchInfoPlateViewBase : AppDisplayObjectContainer {
        /// <summary>
        /// Read by every Add step; assigned in the constructor before SetColor, which depends on
        /// it.
        /// </summary>
        protected ImmutableClassMatchStatusModel mStatusModel;

        protected MovieClip mTitleView_mc;
        protected MovieClip mStreakView_mc;
        protected MovieClip mTermView_mc;
        protected MovieClip mBestView_mc;
        protected MovieClip mSimbolPointView_mc;

        /// <summary>
        /// These three are filled by SetColor and then used as the number style and dark or light
        /// text color by the Add steps; a category missing from that switch leaves them at their
        /// defaults.
        /// </summary>
        protected NumberStyle mNowClassPointStyle;
        protected Color mTextColorDark;
        protected Color mTextColorLight;

        protected UIButton mRankingButton;
        /// <summary>
        /// Assigned by Create only after the constructor has run, so it is still null while the
        /// button is built; the button's handler reads this field at click time, which is why a
        /// callback set later still works, and a null callback makes the click do nothing.
        /// </summary>
        private Action mRankingButtonCallback;

        /// <summary>
        /// Caches the five sub-clips and sets colors here, so a subclass constructor can call
        /// AddChildren right after this base constructor returns.
        /// </summary>
        public ClassMatchInfoPlateViewBase(MovieClip asset, ImmutableClassMatchStatusModel statusModel) : base(asset) {
            mStatusModel = statusModel;

            mTitleView_mc      = AsMovieClip(mAsset_mc, "title_view_mc");
            mStreakView_mc      = AsMovieClip(mAsset_mc, "streak_view_mc");
            mTermView_mc      = AsMovieClip(mAsset_mc, "term_view_mc");
            mBestView_mc      = AsMovieClip(mAsset_mc, "best_view_mc");
            mSimbolPointView_mc = AsMovieClip(mAsset_mc, "simbol_point_view_mc");
            SetColor();
        }

        /// <summary>
        /// Ranking mode uses the "ClassMatchRankingPlate" linkage with the ranking view; every
        /// other mode uses "ClassMatchInfoPlate" with ClassMatchInfoPlateView.
        /// </summary>
        public static ClassMatchInfoPlateViewBase Create(ImmutableClassMatchStatusModel status, Action rankingButtonCallback = null) {
            ClassMatchInfoPlateViewBase plate;
            if (status.CurrentClassMatchMode == ClassMatchMode.RANKING) {
                var classPlate = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH_INFO_PLATE, "ClassMatchRankingPlate");
                plate = new ClassMatchInfoPlateViewRanking(classPlate, status);
            } else {
                var classPlate = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH_INFO_PLATE, "ClassMatchInfoPlate");
                plate = new ClassMatchInfoPlateView(classPlate, status);
            }

            plate.mRankingButtonCallback = rankingButtonCallback;

            return plate;
        }

        /// <summary>
        /// The ranking button exists only once AddRankingButton has run, hence the null check
        /// before destroying it.
        /// </summary>
        public override void Destroy() {
            if (mRankingButton != null) {
                mRankingButton.Destroy();
            }

            base.Destroy();
        }

        protected override void Layout() {
            base.Layout();
        }

        /// <summary>
        /// Virtual so a subclass can add its own parts after these; the ranking plate appends its
        /// center views and best-class view after this list.
        /// </summary>
        protected virtual void AddChildren() {
            AddClassIcon();
            AddSeasonTitle();
            AddClassName();
            AddStreakPlate();

            AddTerm();
            AddStatusPlate();

            AddRankingButton();
            AddSimbolPoints();
        }

        /// <summary>
        /// UNKNOWN shares the bronze style and colors, so a plate for an unranked player still has
        /// valid colors.
        /// </summary>
        protected virtual void SetColor() {
            switch (mStatusModel.CurrentClassCategory) {
                case ClassCategory.UNKNOWN:
                case ClassCategory.BRONZE:
                    mNowClassPointStyle = NumberStyle.CLASS_BRONZE164;
                    mTextColorDark      = ReversidText.COLOR_CLASS_BRONZE_DARK;
                    mTextColorLight     = ReversidText.COLOR_CLASS_BRONZE_LIGHT;
                    break;

                case ClassCategory.SILVER:
                    mNowClassPointStyle = NumberStyle.CLASS_SILVER164;
                    mTextColorDark      = ReversidText.COLOR_CLASS_SILVER_DARK;
                    mTextColorLight     = ReversidText.COLOR_CLASS_SILVER_LIGHT;
                    break;

                case ClassCategory.GOLD:
                    mNowClassPointStyle = NumberStyle.CLASS_GOLD164;
                    mTextColorDark      = ReversidText.COLOR_CLASS_GOLD_DARK;
                    mTextColorLight     = ReversidText.COLOR_CLASS_GOLD_LIGHT;
                    break;

                case ClassCategory.PLATINUM:
                    mNowClassPointStyle = NumberStyle.CLASS_PLATINUM164;
                    mTextColorDark      = ReversidText.COLOR_CLASS_PLATINUM_DARK;
                    mTextColorLight     = ReversidText.COLOR_CLASS_PLATINUM_LIGHT;
                    break;

                case ClassCategory.DIAMOND:
                    mNowClassPointStyle = NumberStyle.CLASS_DIAMOND164;
                    mTextColorDark      = ReversidText.COLOR_CLASS_DIAMOND_DARK;
                    mTextColorLight     = ReversidText.COLOR_CLASS_DIAMOND_LIGHT;
                    break;
            }
        }

        /// <summary>
        /// The given label clip and the best view are shown or hidden together from
        /// IsNeedDisplayCurrentHighestClass; when hidden, the best class name and icon are not
        /// created at all.
        /// </summary>
        protected void AddLastHighestClassInformation(MovieClip classLabel) {
            classLabel.visible = mStatusModel.IsNeedDisplayCurrentHighestClass;
            mBestView_mc.visible = classLabel.visible;

            if (!classLabel.visible) {
                return;
            }

            AddLastHighestClassName();
            AddCurrentHighestClassIcon();
        }

        //------------------------------------------------------------------------------------
        // MovieClipに重ねるテキストの表示方法の設定

        protected BitmapFontDisplay SetBitmapText(MovieClip mc, string mcName, NumberStyle color, float size, string label, Align align = Align.LEFT) {
            MovieClip labelMc = AsMovieClip(mc, mcName);

            var bmp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, color, align);
            bmp.Size = size;
            bmp.String = label;
            bmp.Align = align;
            bmp.x = mc.x + labelMc.x;
            bmp.y = mc.y + labelMc.y;

            mAsset_mc.addChild(bmp);

            return bmp;
        }

        /// <summary>
        /// Same placement as SetBitmapText, using a TrueType field built from the given font,
        /// color, size and alignment.
        /// </summary>
        protected UnityTTFBitmapTextField SetBasicTTFText(MovieClip mc, string mcName, Color col, int size, string text, int align, string font) {
            MovieClip labelMc = AsMovieClip(mc, mcName);

            var format = ReversidText.CreateFormat(font, col, size, align);
            var field = ReversidText.CreateField(format);
            field.text = text;
            field.x    = mc.x + labelMc.x;
            field.y    = mc.y + labelMc.y;

            mAsset_mc.addChild(field);

            return field;
        }

        /// <summary>
        /// The streak is shown only for two or more consecutive wins; with 0 or 1 the whole streak
        /// view is hidden.
        /// </summary>
        private void AddStreakPlate() {
            int continuousWinCount = mStatusModel.ContinuousWinCount;

            if (continuousWinCount > 1) {
                var streak = SetBitmapTextCommon(mStreakView_mc, "streak_point", NumberStyle.YELLOW84I, 40f, continuousWinCount.ToString());
                // The streak number is nudged up 2 and scaled to 0.9 before its width is used to
                // place the caption.
                streak.y -= 2;
                Scale(streak, 0.9f);

                var text   = AsMovieClip(mStreakView_mc, "streak_text");
                text.x += mStreakView_mc.x;
                text.y += mStreakView_mc.y + 0.5f;
                // The caption starts at the streak number's right edge, so a wider count such as
                // 12 pushes it further right.
                text.x  = streak.x + streak.width;
                mAsset_mc.addChild(text);
            } else {
                mStreakView_mc.visible = false;
            }
        }

        /// <summary>
        /// The class icon's frame is chosen by the ClassId value cast to int.
        /// </summary>
        private void AddClassIcon() {
            int classLabelId = (int)mStatusModel.ClassId;
            var classIcon = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_CLASSMATCH_PLATE, "ClassPlateM");
            classIcon.gotoAndStop(classLabelId);
            var classIconMc = AsMovieClip(mAsset_mc, "class_icon_mc");
            classIconMc.addChild(classIcon);
            mAsset_mc.addChild(classIconMc);
        }

        private void AddSeasonTitle() {
            var bmp = SetBitmapText(mTitleView_mc, "title_date", NumberStyle.BLACK100i, 54f, mStatusModel.SeasonReport.DisplaySeasonName, Align.RIGHT);
            // The right-aligned season name is pinned at x 560 instead of the label clip's
            // position.
            bmp.x   = 560f;
        }

        private void AddClassName() {
            var label = SetBasicTTFText(mTitleView_mc, "class_name", mTextColorDark, 30, mStatusModel.ClassName, TextFieldAlign.LEFT, ReversidText.FONT_MINCYO);
            label.y += 2f;
        }

        /// <summary>
        /// During totalization the title shows the duration up to SeasonTotalizeToTime and the
        /// right side shows the fixed tallying text; otherwise the title appears only while the
        /// battle end is still ahead, and the remaining time is always shown.
        /// </summary>
        private void AddTerm() {
            var termContainer = new MovieClip();

            if (mStatusModel.SeasonReport.IsTotalization(APIClock.Instance.Now)) {
                string title = DateTimeUtils.CreateDurationText(mStatusModel.SeasonReport.SeasonTotalizeToTime, "集計期間");
                var plate    = SetBasicTTFText(mTermView_mc, "term_title", mTextColorLight, 30, title, TextFieldAlign.LEFT, ReversidText.FONT_GOTHIC);

                string time = "集計中";
                var limit   = SetBasicTTFText(mTermView_mc, "term_limit", ReversidText.COLOR_YELLOW_BASIC, 30, time, TextFieldAlign.RIGHT, ReversidText.FONT_GOTHIC);
                // Moving the field left by its own width makes its right edge sit on the label
                // position; a label at x 600 with width 120 starts the text at x 480.
                limit.x -= limit.width;

                termContainer.addChild(plate);
                termContainer.addChild(limit);
            } else {
                if (mStatusModel.SeasonReport.SeasonBattleToTime - APIClock.Instance.Now > 0) {
                    string title = DateTimeUtils.CreateDurationText(mStatusModel.SeasonReport.SeasonBattleToTime, "開催期間");
                    var plate    = SetBasicTTFText(mTermView_mc, "term_title", mTextColorLight, 30, title, TextFieldAlign.LEFT, ReversidText.FONT_GOTHIC);
                    termContainer.addChild(plate);
                }

                string time = DateTimeUtils.RestTime(APIClock.Instance.Now, mStatusModel.SeasonReport.SeasonBattleToTime, false);
                var limit   = SetBasicTTFText(mTermView_mc, "term_limit", ReversidText.COLOR_YELLOW_BASIC, 30, time, TextFieldAlign.RIGHT, ReversidText.FONT_GOTHIC);
                limit.x -= limit.width;
                termContainer.addChild(limit);
            }

            // The whole term row is shifted up 7 after both cases have filled it.
            termContainer.y -= 7;
            mAsset_mc.addChild(termContainer);
        }

        private void AddStatusPlate() {
            var statusPlate = AsMovieClip(mAsset_mc, "status_plate_mc");
            mAsset_mc.addChild(statusPlate);

            // Frames 3, 2 and 1 match ranking, promotion and normal; any other mode leaves the
            // clip on its current frame.
            switch (mStatusModel.CurrentClassMatchMode) {
                case ClassMatchMode.RANKING:
                    statusPlate.gotoAndStop(3);
                    break;

                case ClassMatchMode.PROMOTION:
                    statusPlate.gotoAndStop(2);
                    break;

                case ClassMatchMode.NORMAL:
                    statusPlate.gotoAndStop(1);
                    break;
            }
        }

        private void AddLastHighestClassName() {
            SetBasicTTFText(mBestView_mc, "class_best_name", mTextColorDark, 30, mStatusModel.DisplayCurrentHighestClassName, TextFieldAlign.LEFT, ReversidText.FONT_MINCYO);
        }

        /// <summary>
        /// The icon is scaled to 0.89 and offset by 4 inside its holder clip, then the best view is
        /// re-added to the root so it is shown with the other plate parts.
        /// </summary>
        private void AddCurrentHighestClassIcon() {
            var currentHighestClassicon = ClassMatchIconView.Create(mStatusModel.CurrentHighestClassId);
            Scale(currentHighestClassicon, 0.89f);
            currentHighestClassicon.x = 4;

            var parent = AsMovieClip(mBestView_mc, "class_best_icon");
            parent.addChild(currentHighestClassicon);
            mBestView_mc.addChild(parent);

            mAsset_mc.addChild(mBestView_mc);
        }

        /// <summary>
        /// stop() halts the clip; for a known category the frame number is the category value,
        /// while UNKNOWN keeps the frame it stopped on.
        /// </summary>
        private void AddRankingButton() {
            var rankingButton = AsMovieClip(mAsset_mc, "ranking_btn");
            rankingButton.stop();
            if (mStatusModel.CurrentClassCategory != ClassCategory.UNKNOWN) {
                rankingButton.gotoAndStop((int)mStatusModel.CurrentClassCategory);
            }
            mRankingButton = new UIButton(rankingButton, (btn) => {
                mRankingButtonCallback?.Invoke();
            });
        }

        /// <summary>
        /// Win counts for the four deck types, each shown right-aligned at its own label clip in
        /// its own color.
        /// </summary>
        private void AddSimbolPoints() {
            var godCount       = mStatusModel.GetWinCountByDeckType(DeckMaster.COMBINATION);
            var evilCount      = mStatusModel.GetWinCountByDeckType(DeckMaster.CONTROL);
            var dragonCount    = mStatusModel.GetWinCountByDeckType(DeckMaster.BEATDOWN);
            var mix            = mStatusModel.GetWinCountByDeckType(DeckMaster.DECK);

            SetSimbolNumber("simbol_point_mix", NumberStyle.CLASS_SIMBOL_SILVER, mix);
            SetSimbolNumber("simbol_point_god", NumberStyle.CLASS_SIMBOL_YELLOW, godCount);
            SetSimbolNumber("simbol_point_evil", NumberStyle.CLASS_SIMBOL_PURPLE, evilCount);
            SetSimbolNumber("simbol_point_dragon", NumberStyle.CLASS_SIMBOL_RED, dragonCount);
        }

        /// <summary>
        /// Same placement as SetBitmapText, but BitmapFontDisplay.Create is called without the
        /// MAIN_NUMBERS linkage.
        /// </summary>
        private BitmapFontDisplay SetBitmapTextCommon(MovieClip mc, string mcName, NumberStyle color, float size, string label, Align align = Align.LEFT) {
            MovieClip labelMc = AsMovieClip(mc, mcName);

            var bmp = BitmapFontDisplay.Create(color, align);
            bmp.Size = size;
            bmp.String = label;
            bmp.Align = align;
            bmp.x = mc.x + labelMc.x;
            bmp.y = mc.y + labelMc.y;

            mAsset_mc.addChild(bmp);

            return bmp;
        }

        /// <summary>
        /// Uses the numeric Num property and a fixed size of 36.8 instead of a string label.
        /// </summary>
        private void SetSimbolNumber(string mcName, NumberStyle color, int num) {
            MovieClip labelMc = AsMovieClip(mSimbolPointView_mc, mcName);

            var bmp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, color, Align.RIGHT);
            bmp.Size = 36.8f;
            bmp.Num = num;
            bmp.x = mSimbolPointView_mc.x + labelMc.x;
            bmp.y = mSimbolPointView_mc.y + labelMc.y;

            mAsset_mc.addChild(bmp);
        }
    }

    public class ClassMatchInfoPlateViewRanking : ClassMatchInfoPlateViewBase {
        /// <summary>
        /// The center band starts at x 67 and is 730 wide; rows are centered in it as 67 + (730 -
        /// width) / 2, so a row 330 wide sits at x 267.
        /// </summary>
        private static readonly float CENTER_VIEW_OFFSET_X = 67f;
        private static readonly float CENTER_VIEW_WIDTH = 730f;
        MovieClip mCenterViewRankingTop_mc;
        MovieClip mCenterViewRankingBottom_mc;

        /// <summary>
        /// The two center clips are cached before AddChildren because the overridden AddChildren
        /// reads them.
        /// </summary>
        public ClassMatchInfoPlateViewRanking(MovieClip asset, ImmutableClassMatchStatusModel statusModel) : base(asset, statusModel) {
            mCenterViewRankingTop_mc    = AsMovieClip(mAsset_mc, "center_view_ranking_top_mc");
            mCenterViewRankingBottom_mc = AsMovieClip(mAsset_mc, "center_view_ranking_bottom_mc");

            AddChildren();
            Layout();
        }


        protected override void AddChildren() {
            base.AddChildren();

            AddCenterViewRankingTop();
            AddCenterViewRankingBottom();
            AddLastHighestClassInforView();
        }

        protected override void Layout() {
            base.Layout();
        }

        /// <summary>
        /// Lays out the rank icon, the rank number and an "R" suffix left to right, then centers
        /// the row in the center band.
        /// </summary>
        private void AddCenterViewRankingTop() {
            var num     = SetBitmapText(mCenterViewRankingTop_mc, "ranking_plate_rank_num", mNowClassPointStyle, 105f, mStatusModel.ClassRank.ToString());
            var rankR   = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, mNowClassPointStyle, Align.LEFT);
            rankR.Size  = 87.75f;
            rankR.String = "R";

            var rankIcon       = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_ClassRanking");
            var maxRank        = 101;
            // The icon frame is capped at 101: rank 7 shows frame 7, while rank 250 shows frame
            // 101.
            int iconRank       = mStatusModel.ClassRank <= maxRank ? mStatusModel.ClassRank : maxRank;
            rankIcon.y         = 16f;
            rankIcon.gotoAndStop(iconRank);

            // The number starts 20 past the icon's right edge and the suffix starts at the
            // number's right edge, so widths must be known before the row is centered.
            num.x              = rankIcon.x + rankIcon.width + 20f;
            num.y              = -3.5f;
            rankR.x            = num.x + num.width;
            rankR.y            = 10f;

            var rankContainer = new MovieClip();
            rankContainer.addChild(rankIcon);
            rankContainer.addChild(num);
            rankContainer.addChild(rankR);

            rankContainer.x = (CENTER_VIEW_OFFSET_X + (CENTER_VIEW_WIDTH - rankContainer.width) * 0.5f);
            rankContainer.y    = 207f;

            mAsset_mc.addChild(rankContainer);
        }

        /// <summary>
        /// Builds the point row: the class point number, the "pt" clip tinted with the dark class
        /// color 5 to its right, then the ranking text 76 further right, centered in the band at
        /// the bottom clip's y.
        /// </summary>
        private void AddCenterViewRankingBottom() {
            var num     = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CLASS_DIAMOND100i, Align.LEFT);
            num.Size    = 55f;
            num.String  = mStatusModel.ClassPoint.ToString();
            num.Align   = Align.LEFT;
            num.x       = 0f;
            num.y       = 0f;

            var ptView      = AsMovieClip(mCenterViewRankingBottom_mc, "ranking_under_pt");
            ptView.x        = num.x + num.width + 5f;
            ptView.y        = num.y;
            ptView.colorTransform = mTextColorDark;

            var ranking     = AsMovieClip(mCenterViewRankingBottom_mc, "ranking_plate_under_text");
            ranking.x       = ptView.x + ptView.width + 76f;
            ranking.y       = ptView.y + 15f;

            var container   = new MovieClip();
            container.addChild(num);
            container.addChild(ptView);
            container.addChild(ranking);

            container.x       = (CENTER_VIEW_OFFSET_X + (CENTER_VIEW_WIDTH - container.width)*0.5f);
            container.y       = mCenterViewRankingBottom_mc.y;

            mAsset_mc.addChild(container);
        }

        /// <summary>
        /// The ranking plate's "ranking_best_label_mc" clip is the label whose visibility decides
        /// whether the best-class block is drawn.
        /// </summary>
        private void AddLastHighestClassInforView() {
            var bestView      = AsMovieClip(mAsset_mc, "ranking_best_label_mc");
            AddLastHighestClassInformation(bestView);
        }
    }

    /// <summary>
    /// Shows a cost number with center alignment inside the asset's "MaxCost" clip.
    /// </summary>
    public class ClassMatchMaxCostView : AppDisplayObjectContainer {
        private int mCost;
        private BitmapFontDisplay mCostBitmap;

        public ClassMatchMaxCostView(MovieClip asset, int cost) : base(asset) {
            mCost = cost;

            AddChildren();
            Layout();
        }

        public override void Destroy() {
            // The cost bitmap is created in the constructor through AddChildren, so it is expected
            // to be set when Destroy runs.
            mCostBitmap.Destroy();
            removeAllChildren();
            base.Destroy();
        }

        protected override void Layout() {
            base.Layout();
        }

        private void AddChildren() {
            AddCost();
        }

        private void AddCost() {
            var costMc  = AsMovieClip(mAsset_mc, "MaxCost");
            mCostBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SILVER100i, Align.CENTER);
            mCostBitmap.Size    = 54f;
            mCostBitmap.String  = mCost.ToString();

            costMc.addChild(mCostBitmap);
        }
    }
}
