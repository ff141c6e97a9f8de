/*
 * Builds the card box header from a SWF clip. It holds a card-possession counter, sort and filter
 * buttons, an optional assist button, and an optional left item with a number label. The
 * constructor subscribes to user-data updates to refresh the possession counts, and Destroy
 * unsubscribes and tears down each child. Setting CardSort relabels the sort button and lines the
 * buttons up leftwards from the right edge. Each button's lambda reads its callback field at click
 * time.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using Debug = UnityEngine.Debug;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CardBoxHeader : AppDisplayObjectContainer
    {
        /// <summary>
        /// Sizes in the header's unscaled design space; button positions are computed against
        /// PSD_WIDTH before the whole header is scaled in Layout.
        /// </summary>
        public const float PSD_HEIGHT = 78.0f;
        public const float PSD_WIDTH = 1024.0f;

        BitmapFontDisplay mLabelNumber_txt;

        CardSort mSort;
        public CardSort CardSort
        {
            get { return mSort; }
            set
            {
                mSort = value;
                mSort_btn.Text = CardSortHelper.GetSortLabel(mSort);
                LayoutPosition();
            }
        }

        /// <summary>
        /// Multiplies the design height by the horizontal scale that Layout applies.
        /// </summary>
        public float HeightExludeShadow { get { return PSD_HEIGHT * scaleX; } }

        /// <summary>
        /// True hides the possession counter.
        /// </summary>
        public bool PossessionCardHidden
        {
            get { return !mCardPossssion_mc.visible; }
            set { mCardPossssion_mc.visible = !value; }
        }

        System.Action mFilterCallback;
        System.Action mSortCallback;
        System.Action mAssistCallback;

        CardBoxHeaderIconButton mFilter_btn;
        CardBoxHeaderIconButton mSort_btn;
        CardBoxHeaderIconButton mAssist_btn;

        CardPossessionView mCardPossssion_mc;

        /// <summary>
        /// No assist button is created here; AddAssistButton adds one later.
        /// </summary>
        public CardBoxHeader(System.Action filterCallback, System.Action sortCallback)
        {
            mFilterCallback = filterCallback;
            mSortCallback = sortCallback;

            // Subscribes to a singleton event. Destroy removes the handler, so the handler is not
            // called after teardown.
            UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;

            AddChildren();
            // Called with nulls to fill the counts at once. It must follow AddChildren because it
            // writes to the possession view created there.
            OnUserDataUpdated(null, null);
            Layout();
        }

        public override void Destroy()
        {
            UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;
            RemoveFilterButton();
            RemoveSortButton();
            RemoveAssistButton();
            RemoveCardsText();
            if (mLabelNumber_txt != null)
            {
                mLabelNumber_txt.Destroy();
            }
            base.Destroy();
        }

        public void HighlightFilter(bool highlight)
        {
            mFilter_btn.Highlight(highlight);
        }

        public void HighlightAssist(bool highlight)
        {
            if (mAssist_btn == null) return;
            mAssist_btn.Highlight(highlight);
        }

        /// <summary>
        /// A null callback removes any assist button. A non-null callback creates the button only
        /// if none exists, and because the button's lambda reads mAssistCallback at click time, an
        /// existing button then invokes the new callback.
        /// </summary>
        public void AddAssistButton(System.Action callback)
        {
            mAssistCallback = callback;
            if (mAssistCallback == null)
            {
                RemoveAssistButton();
                return;
            }
            AddAssistButtonIfRequired();
        }

        /// <summary>
        /// The item sits at (20,20). The number label goes 15 units right of the item's right edge,
        /// and a null txt skips the label.
        /// </summary>
        public void AddLeftItem(DisplayObject item_mc, string txt)
        {
            mAsset_mc.addChild(item_mc);
            item_mc.x = 20.0f;
            item_mc.y = 20.0f;

            if (txt == null) return;

            mLabelNumber_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.BEIGE100, Align.LEFT, 1.0f);
            mAsset_mc.addChild(mLabelNumber_txt);

            mLabelNumber_txt.Size = 36.0f;
            mLabelNumber_txt.x = item_mc.x + item_mc.width + 15.0f;
            mLabelNumber_txt.y = 22.0f;
            mLabelNumber_txt.String = txt;

            BitmapFontDisplayFactory.AddShadow(mLabelNumber_txt, txt, 2.0f, 7.0f);
        }

        protected override void Layout()
        {
            base.Layout();
            Scale(this, LayoutUtils.SCALE_X);
        }

        void AddChildren()
        {
            MovieClip headerMc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "CardBoxHeader");
            // Removes the child named namesearch_btn from the template before it becomes the
            // header asset.
            for (int i = 0; i < headerMc.numChildren; ++i)
            {
                if (headerMc.getChildAt(i).name == "namesearch_btn")
                {
                    headerMc.removeChildAt(i);
                }
            }
            AddAsset(headerMc);

            // The possession view is added to the header itself, not to the asset clip, unlike the
            // buttons.
            AddCardsText();
            AddSortButton();
            AddFilterButton();
        }

        /// <summary>
        /// Right-aligns the buttons with 20-unit gaps. With a sort width of 120, filter width of
        /// 100 and assist width of 150, the x positions are 1024-120-20 = 884, 884-100-20 = 764,
        /// and 764-150-20 = 594. Nothing moves unless both sort and filter exist.
        /// </summary>
        void LayoutPosition()
        {
            if (mSort_btn != null && mFilter_btn != null)
            {
                mSort_btn.x = PSD_WIDTH - mSort_btn.ButtonWidth - 20.0f;
                mFilter_btn.x = mSort_btn.x - mFilter_btn.ButtonWidth - 20.0f;
                if (mAssist_btn != null)
                {
                    mAssist_btn.x = mFilter_btn.x - mAssist_btn.ButtonWidth - 20.0f;
                }
            }
        }

        void AddCardsText()
        {
            mCardPossssion_mc = new CardPossessionView();
            Scale(mCardPossssion_mc, 0.8f);
            mCardPossssion_mc.x = 6;
            mCardPossssion_mc.y = 4;
            base.addChild(mCardPossssion_mc);

        }

        void RemoveCardsText()
        {
            if (mCardPossssion_mc != null)
            {
                mCardPossssion_mc.Destroy();
                base.removeChild(mCardPossssion_mc);
                mCardPossssion_mc = null;
            }
        }

        void AddFilterButton()
        {
            if (mFilter_btn != null) return;

            MovieClip buttonMc = AsMovieClip(mAsset_mc, "filter_btn");
            // The lambda reads mFilterCallback when clicked, so a null callback from the
            // constructor only matters at click time.
            mFilter_btn = new CardBoxHeaderIconButton(buttonMc, _ => mFilterCallback());
            mAsset_mc.addChild(mFilter_btn);

            // The label is set after the button is added to the asset clip.
            mFilter_btn.Text = "過濾";
        }

        void RemoveFilterButton()
        {
            if (mFilter_btn != null)
            {
                mFilter_btn.Destroy();
                mAsset_mc.removeChild(mFilter_btn);
                mFilter_btn = null;
            }
        }


        void AddSortButton()
        {
            MovieClip buttonMc = AsMovieClip(mAsset_mc, "sort_btn");
            mSort_btn = new CardBoxHeaderIconButton(buttonMc, _ => mSortCallback());
            mAsset_mc.addChild(mSort_btn);
        }

        void RemoveSortButton()
        {
            if (mSort_btn != null)
            {
                mSort_btn.Destroy();
                mAsset_mc.removeChild(mSort_btn);
                mSort_btn = null;
            }
        }

        void AddAssistButtonIfRequired()
        {
            if (mAssistCallback == null) return;
            if (mAssist_btn != null) return;

            var buttonMc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "CardBoxHeaderAssistButton");
            mAssist_btn = new CardBoxHeaderIconButton(buttonMc, _ => mAssistCallback());
            mAsset_mc.addChild(mAssist_btn);

            // The initial spot sits directly left of the filter button with no gap and uses the
            // clip width. LayoutPosition re-places the button with a 20-unit gap the next time
            // CardSort is set.
            mAssist_btn.x = mFilter_btn.x - mAssist_btn.width;
            mAssist_btn.y = mFilter_btn.y;
            mAssist_btn.Text = "編組協助";
        }

        void RemoveAssistButton()
        {
            if (mAssist_btn != null)
            {
                mAssist_btn.Destroy();
                mAsset_mc.removeChild(mAssist_btn);
                mAssist_btn = null;
            }
        }

        /// <summary>
        /// The arguments are ignored; the handler always reads the current maximum slots and the
        /// normal and reinforce card counts from the user.
        /// </summary>
        void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args)
        {
            var max = UserManager.Instance.User.MaxBoxSlot;
            var normal = UserManager.Instance.User.CurrentNormalCard;
            var reinfoce = UserManager.Instance.User.CurrentReinforceCard;
            mCardPossssion_mc.Update(normal, reinfoce, max);
        }
    }
}
