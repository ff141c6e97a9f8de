/*
 * Extends DeckView for the deck list. It adds a footer with an edit-cards button and a
 * change-leader button below the base plate, makes the deck name tappable and enables the deck
 * menu. The plate is taller than the base one, so ContainInRect fits the extra footer. The
 * empty-deck callback is never used here. Every other callback is forwarded with this view as the
 * argument.
 */
using System;

using pumpkin.display;

using UnityEngine;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// Deck plate of the deck list: under the cards, buttons to edit the cards and to change the
    /// leader; the deck menu and a tap on the deck name are enabled.
    /// </summary>
    public class DeckViewEdit : DeckView
    {
        /// <summary>
        /// This hides DeckView.PSD_HEIGHT. Only the copy written into mPSDDeckHeight in the
        /// constructor affects layout.
        /// </summary>
        public const float PSD_HEIGHT = 1225;

        //
        // コールバック
        //
        private Action<DeckView> mEditCardsCallback;
        private Action<DeckView> mChangeLeaderCallback;
        private Action<DeckView> mDeckNameCallback;

        //
        // ボタンの登録
        //
        private UIButton mEditCardsButton;
        private UIButton mChangeLeaderButton;
        private UIButton mDeckNameButton;

        public DeckViewEdit(Action<DeckView, ImmutableCardModel, bool> selectCardCallback,
            Action<DeckView> selectDeckCardSortCallback,
            Action<DeckView> editCardsCallback,
            Action<DeckView> changeLeaderCallback,
            Action<DeckView> deckMenuCallback,
            Action<DeckView> deckNameCallback) : base(selectCardCallback, selectDeckCardSortCallback, null)
        {
            // This must be set before the owner calls ContainInRect. Otherwise the base height of
            // 1052 would be used for fitting.
            mPSDDeckHeight = PSD_HEIGHT;
            mEditCardsCallback = editCardsCallback;
            mChangeLeaderCallback = changeLeaderCallback;
            mDeckMenuCallback = deckMenuCallback;
            mDeckNameCallback = deckNameCallback;

            AddFooter();
        }

        public override void Destroy()
        {
            mEditCardsButton.Destroy();
            mChangeLeaderButton.Destroy();
            mDeckNameButton.Destroy();
            mEditCardsCallback = null;
            mChangeLeaderCallback = null;
            mDeckNameCallback = null;
            base.Destroy();
        }

        private void AddFooter()
        {
            // If the footer clip cannot be created, an empty MovieClip is used, so the assignments
            // below still have a parent to work with.
            var footer_mc = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckEditButtons") ?? new MovieClip();
            // 編成BOXの下について追従するように
            footer_mc.y = 1052f;
            // The value 1052 matches the base plate height, which places the footer directly under
            // the cards plate.
            mAsset_mc.addChild(footer_mc);

            mEditCardsButton = new UIShiftDownButton(AsMovieClip(footer_mc, "editCards_btn"), sender => {
                if (mEditCardsCallback != null) {
                    mEditCardsCallback(this);
                }
            });
            mChangeLeaderButton = new UIShiftDownButton(AsMovieClip(footer_mc, "changeLeader_btn"), sender => {
                if (mChangeLeaderCallback != null) {
                    mChangeLeaderCallback(this);
                }
            });
            // mName_mc is the deck name clip created in DeckView.AddChildren. Here it becomes a
            // plain button.
            mDeckNameButton = new UIButton(mName_mc, sender => {
                if (mDeckNameCallback != null) {
                    mDeckNameCallback(this);
                }
            });
            // This turns on the deck menu that DeckView creates disabled. mDeckMenuCallback was
            // assigned in the constructor.
            mDeckMenuButton.Enabled = true;
        }
    }
}
