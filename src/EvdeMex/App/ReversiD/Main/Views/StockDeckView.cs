/*
 * Deck panel for the saved deck list: the base deck view with a tappable deck name, an
 * always-enabled deck menu button and the max cost hidden. A tap on the name passes this view to
 * the name callback. The menu callback is stored in the base class's mDeckMenuCallback field.
 */
using System;

using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 編成一覧用 StockDeckView
    /// </summary>
    public class StockDeckView : DeckView
    {
        private UIButton mDeckNameButton;
        private Action<DeckView> mDeckNameCallback;

        /// <summary>
        /// emptyDeckCallback is optional and goes to the base view along with the card callbacks.
        /// </summary>
        public StockDeckView(Action<DeckView> nameCallback, Action<DeckView> menuCallback, Action<DeckView, ImmutableCardModel, bool> selectCardCallback, Action <DeckView> selectDeckCardSortCallback, Action<DeckView> emptyDeckCallback = null) : base(selectCardCallback, selectDeckCardSortCallback, emptyDeckCallback)
        {
            mDeckNameCallback = nameCallback;
            mDeckMenuCallback = menuCallback;
            InitButtons();
        }

        public override void Destroy()
        {
            base.Destroy();
            mDeckNameButton.Destroy();
        }

        protected override bool HideMaxCost
        {
            get
            {
                return true;
            }
        }

        private void InitButtons()
        {
            // Turns the existing name clip into a button; taps are ignored when no name callback
            // was given.
            mDeckNameButton = new UIButton(mName_mc, sender =>
            {
                if (mDeckNameCallback != null)
                {
                    mDeckNameCallback(this);
                }
            });
            // 編成管理画面でも依然として「編成メニュー」は表示されている
            mDeckMenuButton.Enabled = true;
        }
    }
}
