/*
 * Panel listing why a deck is incomplete, one clip per distinct reason, with an optional footer
 * that holds edit and rule buttons. The constructor only loads the asset and looks up its clips.
 * Update stores the display flag, deck and reasons, rebuilds the reason list, then runs Layout.
 * Layout stacks the title, reasons and footer and places the container vertically on the base
 * clip. Because Layout reads mReasons_mc, and mDeck when the footer is shown, Update must run
 * before any layout. Both buttons hand the stored deck to callbacks set through SetEditCallback
 * and SetRuleCallback.
 */
using System;
using System.Collections.Generic;

using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class IncompleteDeckReasonView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Optional; button taps are ignored while these are null.
        /// </summary>
        private Action<ICardDeck> mEditDeckCallback;
        private Action<ICardDeck> mRuleCallback;

        // 固定されてるINIT, 不完全でも保存可能のときはfalse
        private bool mDisplayFooter;
        private ICardDeck mDeck;
        private List<IncompleteDeckReason> mReasons;

        //
        // ボタンの登録
        //
        private UIShiftDownButton mEditButton;
        private UIShiftDownButton mRuleButton;
        private UIShiftDownButton mClearDeckButton;

        //
        // 表示オブジェクト
        //
        private MovieClip mContainer_mc;
        private MovieClip mTitle_mc;
        private DisplayObjectContainer mReasons_mc;
        private MovieClip mFooter_mc;
        private MovieClip mBase_mc;

        public IncompleteDeckReasonView()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            base.Destroy();

            mEditButton.Destroy();
            mRuleButton.Destroy();
        }

        public void SetEditCallback(Action<ICardDeck> editDeckCallbac)
        {
            mEditDeckCallback = editDeckCallbac;
        }

        public void SetRuleCallback(Action<ICardDeck> ruleCallback)
        {
            mRuleCallback = ruleCallback;
        }

        /// <summary>
        /// The deck must be non-null when displayFooter is true. Reasons must also be non-null,
        /// because the HashSet built from them throws on null.
        /// </summary>
        public void Update(bool displayFooter, ICardDeck deck, List<IncompleteDeckReason> reasons)
        {
            mDisplayFooter = displayFooter;
            mDeck = deck;
            mReasons = reasons;

            AddReasons();
            Layout();
        }

        protected override void Layout()
        {
            base.Layout();

            // Reasons start 30 below the title's bottom edge.
            mReasons_mc.y = mTitle_mc.y + mTitle_mc.height + 30;

            if(!mDisplayFooter)
            {
                mFooter_mc.visible = false;
                mFooter_mc.x = 0;
                mFooter_mc.y = 0;
            }
            else
            {
                mFooter_mc.visible = true;

                // Without regulation text the rule button is hidden and edit moves to x 0.
                // Otherwise edit sits right of the rule button: a 200-wide rule button puts it at
                // x 220.
                if (String.IsNullOrEmpty(mDeck.Info.RegulationText))
                {
                    mRuleButton.Asset.visible = false;
                    mEditButton.Asset.x = 0;
                }
                else
                {
                    mRuleButton.Asset.visible = true;
                    mEditButton.Asset.x = mRuleButton.Asset.width + 20; // buttonW + margin
                }
                // Zeroes x before measuring so the footer's previous centering offset does not
                // count in the container's width. It then centers the footer and places it 40
                // below the reasons.
                mFooter_mc.x = 0;
                mFooter_mc.x = (mContainer_mc.width - mFooter_mc.width) * .5f;
                mFooter_mc.y = mReasons_mc.y + mReasons_mc.height + 40;
            }
            // Places the container slightly above center on the base: a 1000-high base and a
            // 600-high container give y = 400 * .45 = 180.
            mContainer_mc.y = (mBase_mc.height - mContainer_mc.height) * .45f;
        }

        private void AddChildren()
        {
            // ROOT
            MovieClip view = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "IncompleteDeckReasonView");
            AddAsset(view);

            mContainer_mc = AsMovieClip(mAsset_mc, "container_mc");
            mTitle_mc = AsMovieClip(mContainer_mc, "title_mc");
            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
    
            AddFooter();
        }
    
        private void AddReasons()
        {
            // Rebuilding from scratch keeps repeated Update calls from stacking old reason clips.
            RemoveReasons();
            // Add
            mReasons_mc = new AppDisplayObjectContainer();
            mContainer_mc.addChild(mReasons_mc);
            float py = 0;
            // The set drops duplicate reasons, so each kind is shown once.
            HashSet<IncompleteDeckReason> reasons = new HashSet<IncompleteDeckReason>(mReasons);
            foreach (IncompleteDeckReason reason in reasons)
            {
                MovieClip reasonView = CreateReason(reason);
                // A reason with no clip is skipped and py does not advance.
                if (reasonView != null)
                {
                    reasonView.y = py;
                    mReasons_mc.addChild(reasonView);
                    // The next clip starts 20 below the current bottom: a first clip 50 high puts
                    // the second at y 70.
                    py = mReasons_mc.height + 20;
                }
            }
        }

        private MovieClip CreateReason(IncompleteDeckReason reason)
        {
            string linkageId = null;
            switch (reason)
            {
                case IncompleteDeckReason.SHORT_CARD:
                    linkageId = "IncompleteType_ShortCard";
                    break;
                case IncompleteDeckReason.COST_OVER:
                    linkageId = "IncompleteType_CostOver";
                    break;
                case IncompleteDeckReason.RULE_VIOLATION:
                    linkageId = "IncompleteType_DeckRule";
                    break;
                default:
                    break;
            }
            // Returns null for any reason outside the three mapped kinds.
            return linkageId == null ? null : LinkageSWF.CreateMovieClip(LinkageSWF.DECK, linkageId);
        }

        private void RemoveReasons()
        {
            if (mReasons_mc != null)
            {
                // Detaching the old container before nulling the field lets AddReasons start from
                // an empty list.
                mContainer_mc.removeChild(mReasons_mc);
                mReasons_mc = null;
            }
        }
    
        private void AddFooter()
        {
            mFooter_mc = AsMovieClip(mContainer_mc, "footer_mc");
            InitFooterButtons();
        }
    
        //
        // [編集][ルール]
        //
        private void InitFooterButtons()
        {
            MovieClip button_mc;

            button_mc = AsMovieClip(mFooter_mc, "edit_btn");
            mEditButton = new UIShiftDownButton(button_mc, sender =>
            {
                if (mEditDeckCallback != null)
                {
                    mEditDeckCallback(mDeck);
                }
            });

            button_mc = AsMovieClip(mFooter_mc, "rule_btn");
            mRuleButton = new UIShiftDownButton(button_mc, sender =>
            {
                if (mRuleCallback != null)
                {
                    mRuleCallback(mDeck);
                }
            });
        }

    }
}
