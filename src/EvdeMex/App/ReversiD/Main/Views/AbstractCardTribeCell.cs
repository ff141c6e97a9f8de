/*
 * Builds a card cell from the asset's "body_mc" clip. It holds a thumbnail, HP and ATK numbers
 * with optional "(+n)" bonus labels, two skill titles and an optional button, each placed at a
 * named layout clip inside the body. Subclasses must call AddBody first, because it sets mBody_mc
 * and creates the labels that AddButton, SetBodyParamaters, SetBodyParametersVisibility and
 * Destroy use without null checks. A thumbnail tap goes to the card callback with a long-touch
 * flag, and a button tap goes to SelectPositive.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public abstract class AbstractCardTribeCell : AbstractCell
    {
        /// <summary>
        /// Parent of every child this class adds, and the source of the layout clips that give
        /// their positions.
        /// </summary>
        private MovieClip mBody_mc;
        //基底アセット
        protected MovieClip mBodyBase_mc { get; private set; }
        private CardThumbnail mThumb_mc;
        //HP
        private BitmapFontDisplay mHP_txt;
        //攻撃力
        private BitmapFontDisplay mATK_txt;
        //HP加算値
        private BitmapFontDisplay mHPPlus_txt;
        //攻撃力加算値
        private BitmapFontDisplay mATKPlus_txt;
        //スキル
        private SkillTitleView mSkill_1_mc;
        private SkillTitleView mSkill_2_mc;

        //選択ボタン
        protected UIShiftDownButton mButton;
        /// <summary>
        /// Receives this cell and whether the thumbnail tap was a long touch. The thumbnail handler
        /// checks it for null, so clearing it in Destroy makes later taps do nothing.
        /// </summary>
        private System.Action<ITableCell, bool> mCardCallback;

        public AbstractCardTribeCell(Action<ITableCell, bool> cardCallback, Action<ITableCell> selectCallback)
            : base(selectCallback)
        {
            mCardCallback = cardCallback;
        }

        #region Destroy
        public override void Destroy()
        {
            // Cleared before the thumbnail is destroyed, so a pending tap cannot call back into a
            // cell that is being torn down.
            mCardCallback = null;
            DestroyThumbnail();
            mHP_txt.Destroy();
            mATK_txt.Destroy();
            mHPPlus_txt.Destroy();
            mATKPlus_txt.Destroy();
            mSkill_1_mc.Destroy();
            mSkill_2_mc.Destroy();
            // The button exists only if the subclass called AddButton.
            if (mButton != null)
            {
                mButton.Destroy();
            }
            mBody_mc = null;
            mBodyBase_mc = null;
            base.Destroy();
        }
        #endregion

        #region Public
        /// <summary>
        /// Passes the value to the button's SeClickEnabled. Does nothing when the cell has no
        /// button.
        /// </summary>
        public void SetSelectionSe(string value)
        {
            if (mButton != null)
            {
                mButton.SeClickEnabled = value;
            }
        }

        /// <summary>
        /// Keeps the base rect's position and height but uses the width of the body's base clip
        /// once AddBody has run.
        /// </summary>
        public override UnityEngine.Rect GetRect()
        {
            var rect = base.GetRect();
            if (mBodyBase_mc != null)
            {
                rect.width = mBodyBase_mc.width;
            }
            return rect;
        }

        /// <summary>
        /// Safe to call before AddBody or after Destroy, since both leave the thumbnail null.
        /// </summary>
        public void SetVisibleThumb(bool state)
        {
            if (mThumb_mc == null)
            {
                return;
            }
            mThumb_mc.visible = state;
        }

        public void ReloadThumb()
        {
            if (mThumb_mc == null)
            {
                return;
            }
            mThumb_mc.Reload();
        }
        #endregion

        #region Layouts
        /// <summary>
        /// NONE, and any value not listed in AddButton's switch, shows frame 1 of the button clip.
        /// </summary>
        protected enum ButtonType
        {
            NONE,
            SELECT,
            CHANGE,
            REGISTER_NOTIFICATION,
            UNREGISTER_NOTIFICATION,
        }

        /// <summary>
        /// Each bonus label shares a layout clip with its main label but uses a 36 font size and
        /// sits 5 lower. LayoutPosition later moves the main label to the left of a visible bonus
        /// label.
        /// </summary>
        protected void AddBody()
        {
            var fontStyle = NumberStyle.CREAM100;
            var plusFontStyle = NumberStyle.YELLOW100;
            float fontSize = 44f;
            float plusFontSize = 36f;
            float offsetPlusY = 5f;
            string layoutNameH = "hp_layout";
            string layoutNameA = "atk_layout";

            // mBody_mc has to be set here, before the helpers below, because each of them adds its
            // child to it and reads a layout clip from it.
            mBody_mc = AsMovieClip(mAsset_mc, "body_mc");
            mBodyBase_mc = AsMovieClip(mBody_mc, "base_mc");
            AddThumbnail();
            mHPPlus_txt = AddNumberLabel(plusFontStyle, plusFontSize, layoutNameH, offsetPlusY);
            mATKPlus_txt = AddNumberLabel(plusFontStyle, plusFontSize, layoutNameA, offsetPlusY);
            mHP_txt = AddNumberLabel(fontStyle, fontSize, layoutNameH);
            mATK_txt = AddNumberLabel(fontStyle, fontSize, layoutNameA);
            mSkill_1_mc = AddSkillTitle("skill1_layout");
            mSkill_2_mc = AddSkillTitle("skill2_layout");
        }

        /// <summary>
        /// Chooses the frame of "btn_mc" and of its inner "base_mc" by type. CHANGE, SELECT and
        /// REGISTER_NOTIFICATION use frames 2, 3 and 4 with inner frame 1, and
        /// UNREGISTER_NOTIFICATION uses frame 5 with inner frame 2. Requires AddBody to have run.
        /// </summary>
        protected void AddButton(ButtonType type)
        {
            var btnMc = AsMovieClip(mBody_mc, "btn_mc");
            switch (type)
            {
                case ButtonType.CHANGE:
                    btnMc.gotoAndStop(2);
                    AsMovieClip(btnMc, "base_mc").gotoAndStop(1);
                    break;
                case ButtonType.SELECT:
                    btnMc.gotoAndStop(3);
                    AsMovieClip(btnMc, "base_mc").gotoAndStop(1);
                    break;
                case ButtonType.REGISTER_NOTIFICATION:
                    btnMc.gotoAndStop(4);
                    AsMovieClip(btnMc, "base_mc").gotoAndStop(1);
                    break;
                case ButtonType.UNREGISTER_NOTIFICATION:
                    btnMc.gotoAndStop(5);
                    AsMovieClip(btnMc, "base_mc").gotoAndStop(2);
                    break;

                default:
                    btnMc.gotoAndStop(1);
                    break;
            }

            mButton = new UIShiftDownButton(btnMc,
                (UIButton sender) =>
                {
                    SelectPositive();
                });
        }

        /// <summary>
        /// Uses the tribe's enum value as the frame of the base clip. A guest always shows frame 4,
        /// whatever the tribe.
        /// </summary>
        protected void SetBodyColor(Tribe tribe, bool enabledGuest = false)
        {
            if (enabledGuest)
            {
                mBodyBase_mc.gotoAndStop(4);
            }
            else
            {
                mBodyBase_mc.gotoAndStop((int)tribe);
            }

        }

        /// <summary>
        /// A null card leaves the shown values as they are. A bonus label is visible only when its
        /// value is above zero, so an HPPlus of 0 hides "(+0)". LayoutPosition runs last because it
        /// reads that visibility and the label widths.
        /// </summary>
        protected void SetBodyParamaters(ImmutableCardModel card)
        {
            if (card == null)
            {
                return;
            }

            mThumb_mc.Update(card, CardSort.RARITY, 0);
            mHP_txt.String = string.Format("{0}", card.HP);
            mATK_txt.String = string.Format("{0}", card.ATK);
            mHPPlus_txt.String = string.Format("(+{0})", card.HPPlus);
            mATKPlus_txt.String = string.Format("(+{0})", card.AttackPlus);
            mSkill_1_mc.Update(card.Skill_Primary);
            mSkill_2_mc.Update(card.Skill_Secondary);

            mHPPlus_txt.visible = 0 < card.HPPlus;
            mATKPlus_txt.visible = 0 < card.AttackPlus;
            LayoutPosition();
        }

        /// <summary>
        /// Showing everything also shows zero bonus labels. A later SetBodyParamaters call
        /// recomputes their visibility.
        /// </summary>
        protected void SetBodyParametersVisibility(bool value)
        {
            mThumb_mc.visible = value;
            mHP_txt.visible = value;
            mATK_txt.visible = value;
            mHPPlus_txt.visible = value;
            mATKPlus_txt.visible = value;
            mSkill_1_mc.visible = value;
            mSkill_2_mc.visible = value;
        }

        /// <summary>
        /// The thumbnail is positioned at the "thumb_layout" clip, and its tap handler forwards
        /// sender.IsLongTouch.
        /// </summary>
        private void AddThumbnail()
        {
            mThumb_mc = CardThumbnail.Create((CardThumbnail sender) =>
                                             {
                                                 if (mCardCallback != null)
                                                 {
                                                     mCardCallback(this, sender.IsLongTouch);
                                                 }
                                             }, true);

            mBody_mc.addChild(mThumb_mc);
            MovieClip layout = AsMovieClip(mBody_mc, "thumb_layout");
            mThumb_mc.x = layout.x;
            mThumb_mc.y = layout.y;
        }

        private void DestroyThumbnail()
        {
            if (mThumb_mc != null)
            {
                mThumb_mc.Destroy();
                mBody_mc.removeChild(mThumb_mc);
                mThumb_mc = null;
            }
        }

        /// <summary>
        /// Creates a right-aligned bitmap number label, adds it to the body and places it at the
        /// named layout clip, shifted down by offsetY.
        /// </summary>
        private BitmapFontDisplay AddNumberLabel(NumberStyle style, float fontSize, string layoutName, float offsetY = 0)
        {
            BitmapFontDisplay cell = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT);
            cell.Size = fontSize;
            mBody_mc.addChild(cell);
            MovieClip layout = AsMovieClip(mBody_mc, layoutName);
            cell.x = layout.x;
            cell.y = layout.y + offsetY;
            return cell;
        }

        private SkillTitleView AddSkillTitle(string layoutName)
        {
            var mc = new SkillTitleView(SkillTitleView.Style.HELPER);
            mBody_mc.addChild(mc);
            MovieClip layout = AsMovieClip(mBody_mc, layoutName);
            mc.x = layout.x;
            mc.y = layout.y;
            return mc;
        }

        /// <summary>
        /// Example: if the HP bonus label is at x 300 with width 60 and is visible, the HP label
        /// goes to 300 − 60 − 8 = 232. If the bonus label is hidden, the HP label takes x 300.
        /// </summary>
        private void LayoutPosition()
        {
            var padding = 8f;

            mHP_txt.x = mHPPlus_txt.visible ? mHPPlus_txt.x - mHPPlus_txt.width - padding : mHPPlus_txt.x;
            mATK_txt.x = mATKPlus_txt.visible ? mATKPlus_txt.x - mATKPlus_txt.width - padding : mATKPlus_txt.x;
        }
        #endregion
    }
}
