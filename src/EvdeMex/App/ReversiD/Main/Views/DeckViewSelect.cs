/*
 * Deck panel for choosing a deck: the base deck view plus a select button placed under the deck
 * box, enabled only while the current deck is usable. The constructor sets the design height,
 * creates the footer clip and then wraps it in a button, so the clip exists before the button
 * does. Update refreshes the base view, sets the button's enabled state and recenters it in a
 * 966-wide row. A tap passes this view to the select-deck callback.
 */
using System;

using pumpkin.display;

using UnityEngine;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class DeckViewSelect : DeckView
    {
        public const float PSD_HEIGHT = 1225;

        //
        // コールバック
        //
        private Action<DeckView> mSelectDeckCallback;

        //
        // ボタンの登録
        //
        private UIButton mSelectButton;

        //
        // 表示オブジェクト
        //
        private MovieClip mSelect_btn;


        public DeckViewSelect(Action<DeckView, ImmutableCardModel, bool> selectCardCallback,
            Action<DeckView> selectDeckCardSortCallback,
            Action<DeckView> selectDeckCallback) : base(selectCardCallback, selectDeckCardSortCallback, null)
        {
            mPSDDeckHeight = PSD_HEIGHT;
            mSelectDeckCallback = selectDeckCallback;

            AddFooter();
            InitSelectButton();
        }

        public override void Destroy()
        {
            mSelectButton.Destroy();
            base.Destroy();
        }

        public override void Update(ICardDeck deck)
        {
            base.Update(deck);
            // Runs after base.Update, so the enabled state reflects mDeck as the base update left
            // it.
            mSelectButton.Enabled = mDeck.Usable();

            //
            // 横幅を共通の966にそろえる
            //
            Scale(mSelect_btn, 1f);
            mSelect_btn.x = (966f - mSelect_btn.width) * .5f;
        }

        public string SeClickEnabled
        {
            get
            {
                // Null-safe in both directions, so reading or setting this never touches a missing
                // button.
                return mSelectButton == null ? null : mSelectButton.SeClickEnabled;
            }
            set
            {
                if (mSelectButton != null)
                {
                    mSelectButton.SeClickEnabled = value;
                }
            }
        }

        private void AddFooter()
        {
            mSelect_btn = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckSelectButton");
            // 編成BOXの下について追従するように
            mSelect_btn.y = 1052f;
            // Stretched to the plate width at creation; Update later rescales it to 1 and
            // recenters it.
            mSelect_btn.width = mPlate_mc.width;
            mAsset_mc.addChild(mSelect_btn);
        }

        private void InitSelectButton()
        {
            mSelectButton = new UIShiftDownButton(mSelect_btn, sender =>
            {
                // Checks the deck again on tap, so a null or unusable deck never reaches the
                // callback whatever the button's enabled state is.
                if (mDeck != null && mDeck.Usable())
                {
                    mSelectDeckCallback(this);
                }
            });
            mSelectButton.EnabledFrame = true;
            mSelectButton.DisabledColor = Color.white;
        }
    }
}
