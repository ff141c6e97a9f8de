/*
 * A menu row built from the "SelectButtonCell" clip: a cached title field, an optional check box
 * or radio button on the left, and an optional title icon. On the right it shows either a grid of
 * icons, a "None" label for an empty list, or one tappable button. The static constructor builds
 * and destroys a throwaway cell to measure the clip's base pieces, which GetHeight,
 * GetBaseBodyHeight and UpdateLayout use to size rows. Each setter rebuilds its part and then
 * calls UpdateLayout, which positions the check, icon and title and stretches the body. The right
 * icons and the right button each clear the other, and a checked cell stays tinted.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views {

    public class SelectMenuCell : AbstractCell {
        public const float ICON_MAX_ROW = 4.0F;
        public const float ICON_SIZE = 66.0F;
        public const float ICON_OFFSET = 2.0F;
        public const float ICON_MARGIN_TOP = 21.0F;
        public const float MARGIN_RIGHT_PER_ICON = 9.0F;
        /// <summary>
        /// This and the next four fields are set once by the static constructor from a measured
        /// default cell.
        /// </summary>
        public static readonly float ICON_Y;
        public static readonly Rect CELL_RECT;
        public static readonly float DEFAULT_BASE_HEIGHT;
        public static readonly float BORDER_TOP_HEIGHT;
        public static readonly float BORDER_BOTTOM_HEIGHT;

        public static readonly Color HIGHLIGHT_COLOR = new Color(1.4F, 1.4F, 1.4F);
        public static readonly Color DISABLE_COLOR = new Color(0.7F, 0.7F, 0.7F);

        /// <summary>
        /// Static field initializers, including HIGHLIGHT_COLOR and DISABLE_COLOR, run before this
        /// body, so the throwaway cell's constructor already sees those colors.
        /// </summary>
        static SelectMenuCell() {

            var defaultCell = new SelectMenuCell(null);
            CELL_RECT = new Rect(0, 0, defaultCell.width, defaultCell.height);
            DEFAULT_BASE_HEIGHT = defaultCell.mBaseBody_mc.height;
            BORDER_TOP_HEIGHT = defaultCell.mBaseTop_mc.height;
            // ICON_Y follows the measured top border: a top of 10 gives 21 + 10 - 2 = 29.
            ICON_Y = ICON_MARGIN_TOP + BORDER_TOP_HEIGHT - 2.0F;
            BORDER_BOTTOM_HEIGHT = defaultCell.mBaseBottom_mc.height;
            // Destroy hands the throwaway cell's title field back to TTFCache.
            defaultCell.Destroy();
        }

        public static float GetHeight(int rightIconCounts) {

            var baseH = GetBaseBodyHeight(rightIconCounts);
            // Full row height is the body plus both measured borders.
            return baseH + BORDER_TOP_HEIGHT + BORDER_BOTTOM_HEIGHT;
        }

        public static float GetBaseBodyHeight(int rightIconCounts) {

            // Rows are the icon count divided by 4, rounded up, so 0 to 4 icons keep the default
            // body. For example, 5 icons give 2 rows, 2 * (66 + 9) - 9 + 42 = 183, and 9 icons
            // give 3 rows, 258.
            var rows = Mathf.CeilToInt(rightIconCounts / ICON_MAX_ROW);
            if (rows <= 1) {
                return DEFAULT_BASE_HEIGHT;
            }
            return ((rows * (ICON_SIZE + MARGIN_RIGHT_PER_ICON)) - MARGIN_RIGHT_PER_ICON) + (ICON_MARGIN_TOP * 2);
        }

        public bool ButtonEnabled {
            get {
                return mButton.Enabled;
            }
            set {
                mButton.Enabled = value;
                // The title fades to 0.25 alpha while disabled, and the right button follows the
                // same enabled state.
                mTitle_txt.alpha = value ? 1.0F : 0.25F;

                if (mRightIconButton != null) {
                    mRightIconButton.Enabled = value;
                }

                if (value) {
                    RemoveButtonDisableBg();
                }
                else {
                    AddButtonDisableBg();
                }
            }
        }

        public CheckableType Type {
            get { return mCheckableType; }
            set {

                // Assigning the current value, including the enum's default before any assignment,
                // leaves the check view and layout untouched.
                if (mCheckableType == value) {
                    return;
                }

                mCheckableType = value;
                AddCheckable();
                UpdateLayout();
            }
        }

        public bool Checked {
            get {
                // Without a check view the cell reports unchecked.
                return mCheck_mc == null ? false : mCheck_mc.Checked;
            }
            set {

                if (mCheck_mc != null) {
                    mCheck_mc.Checked = value;
                }

                // Highlight runs even without a check view, so Checked = true still tints the
                // body. Checked = false resets it to white even when right icons had turned the
                // tint on.
                Highlight(value);
            }
        }

        public string Title {
            get {
                return mTitle_txt == null ? null : mTitle_txt.text;
            }
            set { mTitle_txt.text = value; }
        }

        public DisplayObject TitleIcon {
            get { return mTitleIcon_mc; }
            set {

                AddTitleIcon(value);
                UpdateLayout();
            }
        }

        public SelectMenuCell(Action<ITableCell> positiveCallback) : base(positiveCallback) {

            AddChildren();
            Layout();

            // The whole asset acts as the button and calls SelectPositive on press.
            mButton = new UIButton(mAsset_mc, _ => {
                SelectPositive();
            });

            mButton.PressedColor = HIGHLIGHT_COLOR;
            mButton.DisabledColor = DISABLE_COLOR;
        }

        public override void Destroy() {

            // The title field goes back to TTFCache, the same cache AddTitle draws from, instead
            // of being destroyed.
            TTFCache.Cache(mTitle_txt);
            mTitle_txt = null;

            mButton.Destroy();
            mButton = null;

            // With null, this only clears the right button and returns early.
            SetRightIconButton(null, null);
            RemoveTitleIcon();
            RemoveRightIcons();
            base.Destroy();
        }

        /// <summary>
        /// 縦の長さを返します.
        /// </summary>
        /// <returns></returns>
        public float GetBaseHeight() {
            return mBase_mc.height;
        }

        public void SetRightIconButton(MovieClip btn, Action<SelectMenuCell> callback = null) {

            //外す.
            if (mRightIcon_btn != null) {
                // The right button lives on the cell itself, not on the asset, so it is added and
                // removed here directly.
                removeChild(mRightIcon_btn);
                mRightIcon_btn = null;
            }

            if (mRightIconButton != null) {
                mRightIconButton.Destroy();
                mRightIconButton = null;
            }

            if (btn == null) {
                return;
            }

            // This clears any icon grid or None label. Its nested SetRightIconButton(null) finds
            // both button fields already null and returns, so the two methods do not recurse.
            SetRightIcons(null);

            mRightIcon_btn = btn;
            addChild(mRightIcon_btn);

            mRightIconButton = new UIButton(mRightIcon_btn, _ => {
                if (callback != null) {
                    callback(this);
                }
            });

            UpdateLayout();
        }

        /// <summary>
        /// 右につけるアイコンを装着します.
        /// </summary>
        /// <param name="iconList"></param>
        public void SetRightIcons(List<DisplayObject> iconList) {

            // This resets the tint unless the cell is checked; a non-empty list turns it back on
            // below.
            Highlight(false);
            RemoveRightIcons();
            // Icons and the right button exclude each other, so setting icons drops the button.
            SetRightIconButton(null);

            mRightIconList = iconList;

            if (mRightIconList == null) {
                mRightIconsCount = 0;
                UpdateLayout();
                return;
            }

            mRightIconsCount = mRightIconList.Count;
            // An empty list shows the None label and leaves mRightIcons_mc null, so UpdateLayout
            // keeps the default body height.
            if (mRightIconsCount == 0) {

                mRightNoneLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "Label_None");
                mRightNoneLabel_mc.x = 766F;
                mRightNoneLabel_mc.y = 43F;
                mAsset_mc.addChild(mRightNoneLabel_mc);
            }
            else {

                Highlight(true);

                //アイコンリストを整形.
                mRightIcons_mc = new MovieClip();
                // index
                var ci = 0.0F;
                // The grid pitch of 75 is ICON_SIZE plus MARGIN_RIGHT_PER_ICON. tw tracks the
                // widest row's right edge minus the trailing 9-unit gap, and the grid is then
                // right-aligned 20 units from the base's right edge.
                var w = 75.0F;
                var tw = 0.0F;
                var xi = 0.0F;

                foreach (var icon_mc in mRightIconList) {
                    if (icon_mc == null) {
                        continue;
                    }

                    mRightIcons_mc.addChild(icon_mc);

                    // ci counts only non-null icons, so null entries take no slot, though
                    // mRightIconsCount still includes them. For example, icon index 5 sits at
                    // column 1, row 1, so at x 75 and y 75, and any list with four or more icons
                    // gives tw = 4 * 75 - 9 = 291.
                    xi = ci % ICON_MAX_ROW;
                    icon_mc.x = xi * w;
                    icon_mc.y = Mathf.FloorToInt(ci / ICON_MAX_ROW) * w;
                    tw = Mathf.Max(tw, ((xi + 1) * w) - 9.0F);
                    ci++;
                }

                //位置調整.
                mRightIcons_mc.x = mBase_mc.width - tw - 20.0F;
                mAsset_mc.addChild(mRightIcons_mc);
            }

            UpdateLayout();
        }

        private void AddChildren() {

            var base_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "SelectButtonCell");
            AddAsset(base_mc);

            // AddTitle runs after the asset is added because it sizes the title to the cell's
            // width.
            AddTitle();

            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
            mBaseTop_mc = AsMovieClip(mBase_mc, "top_mc");
            mBaseBody_mc = AsMovieClip(mBase_mc, "body_mc");
            mBaseBottom_mc = AsMovieClip(mBase_mc, "bottom_mc");
        }

        private void AddTitle() {

            TextFormat format = null;
            // A format is built only when the cache holds nothing for this key; otherwise null is
            // passed.
            if (TTFCache.Empty(TTFCacheKey.SELECT_MENU_CELL)) {
                format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 38);
            }

            mTitle_txt = TTFCache.Get(TTFCacheKey.SELECT_MENU_CELL, format);
            mTitle_txt.width = width;

            mTitle_txt.x = 17.0F;
            mTitle_txt.y = 33.0F;
            mAsset_mc.addChild(mTitle_txt);
        }

        private void RemoveCheckable() {

            if (mCheck_mc != null) {
                mAsset_mc.removeChild(mCheck_mc);
                mCheck_mc.Destroy();
                mCheck_mc = null;
                mCheck_mc = null;
            }
        }

        private void AddCheckable() {

            // Removing first makes a type change replace the old view; a type other than CHECKBOX
            // or RADIO leaves no check view.
            RemoveCheckable();

            switch (mCheckableType) {
                case CheckableType.CHECKBOX:
                    mCheck_mc = new CheckBox();
                    break;
                case CheckableType.RADIO:
                    mCheck_mc = new RadioButton();
                    break;
            }

            if (mCheck_mc == null) {
                return;
            }

            mAsset_mc.addChild(mCheck_mc);
            //なぜか隠れる。
            mCheck_mc.Checked = Checked;
        }

        private void UpdateLayout() {

            // titleX_i is the title icon's x and titleX_v the text's x. A check view moves them to
            // 120 and 125, and a title icon pushes the text 80 further. So a check box plus an
            // icon puts the text at 205, and an icon alone puts it at 97.
            var titleX_i = 17;
            var titleX_v = titleX_i;

            switch (Type) {
                case CheckableType.RADIO:
                case CheckableType.CHECKBOX:
                    titleX_i = 120;
                    titleX_v = 125;
                    break;
            }

            if (mTitleIcon_mc != null) {
                //アイコンはオンオフ関わらず、常に横には挿す.
                mTitleIcon_mc.x = titleX_i;
                mTitleIcon_mc.y = ICON_Y;
                titleX_v += 80;
            }

            mTitle_txt.x = titleX_v;

            if (mRightIcons_mc != null) {
                mRightIcons_mc.y = ICON_Y;
            }

            var h = DEFAULT_BASE_HEIGHT;
            if (mRightIcons_mc != null) {
                // The body grows only when an icon grid exists, using the count stored by
                // SetRightIcons.
                h = GetBaseBodyHeight(mRightIconsCount);
            }

            mBaseBody_mc.height = h;
            // Unlike the check view's layout, the bottom border here sits right at the body's end
            // with no overlap.
            mBaseBottom_mc.y = mBaseBody_mc.y + mBaseBody_mc.height;

            if (mCheck_mc != null) {
                // The check view's base is stretched to the same body height so both stay level.
                mCheck_mc.UpdateLayout(h);
            }

            if (mRightIcon_btn != null) {
                //右上配置.
                mRightIcon_btn.x = mBase_mc.width - mRightIcon_btn.width - 23.0F;
                mRightIcon_btn.y = ICON_Y - 3.0F;
            }
        }

        private void Highlight(bool isHighlight) {

            // A checked cell stays highlighted whatever is requested.
            if (Checked) {
                isHighlight = true;
            }
            mBaseBody_mc.colorTransform = isHighlight ? HIGHLIGHT_COLOR : Color.white;
        }

        private void RemoveTitleIcon() {

            if (mTitleIcon_mc == null) {
                return;
            }

            // Only AppDisplayObjectContainer icons get Destroy; other display objects are just
            // removed.
            var ado = mTitleIcon_mc as AppDisplayObjectContainer;
            if (ado != null) {
                ado.Destroy();
            }

            mAsset_mc.removeChild(mTitleIcon_mc);
        }

        private void AddTitleIcon(DisplayObject icon_mc) {

            RemoveTitleIcon();
            mTitleIcon_mc = icon_mc;
            if (mTitleIcon_mc != null) {
                mAsset_mc.addChild(mTitleIcon_mc);
            }
        }

        private void RemoveRightIcons() {

            //テキスト消す.
            if (mRightNoneLabel_mc != null) {
                mAsset_mc.removeChild(mRightNoneLabel_mc);
                mRightNoneLabel_mc = null;
            }

            //アイコンリストは、上で消してるのでリストのみ.
            if (mRightIcons_mc != null) {

                mAsset_mc.removeChild(mRightIcons_mc);
                mRightIcons_mc = null;
            }

            if (mRightIconList == null) {
                return;
            }

            // Icons in the list are destroyed here, so a list handed to SetRightIcons belongs to
            // the cell until it is replaced.
            mRightIconList.ForEach(icon_mc => {
                var ado = icon_mc as AppDisplayObjectContainer;
                if (ado != null) {
                    ado.Destroy();
                }
            });
        }

        #region DISABLE
        private void AddButtonDisableBg() {

            // Repeat calls while disabled keep a single background.
            if (mButtonDisableBg_mc != null) {
                return;
            }

            mButtonDisableBg_mc = LinkageSWF.CreateMovieClip(
                LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
            // The background goes in at index 0, below the asset, sized to the base and fully
            // transparent.
            addChildAt(mButtonDisableBg_mc, 0);
            mButtonDisableBg_mc.width = mBase_mc.width;
            mButtonDisableBg_mc.height = mBase_mc.height;
            mButtonDisableBg_mc.alpha = 0.0F;
        }

        private void RemoveButtonDisableBg() {

            if (mButtonDisableBg_mc == null) {
                return;
            }

            removeChild(mButtonDisableBg_mc);
            mButtonDisableBg_mc = null;
        }
        #endregion

        private CheckableType mCheckableType;

        private UIButton mButton;

        private UIButton mRightIconButton;

        /// <summary>
        /// This counts every entry of the last icon list, null entries included, and is 0 for a
        /// null list.
        /// </summary>
        private int mRightIconsCount;

        private List<DisplayObject> mRightIconList;

        private DisplayObject mTitleIcon_mc;

        private UnityTTFBitmapTextField mTitle_txt;

        /// <summary>
        /// Null unless Type is CHECKBOX or RADIO.
        /// </summary>
        private AbstractCheckableView mCheck_mc;

        private MovieClip mRightIcon_btn;

        private MovieClip mRightIcons_mc;

        private MovieClip mRightNoneLabel_mc;

        private MovieClip mBase_mc;

        private MovieClip mBaseBody_mc;

        private MovieClip mBaseTop_mc;

        private MovieClip mBaseBottom_mc;

        /// <summary>
        /// This exists only while the button is disabled.
        /// </summary>
        private MovieClip mButtonDisableBg_mc;
    }
}
