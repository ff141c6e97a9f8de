/*
 * Shows a card-sale footer panel with the selected cards in a slot view and the total gold and
 * reverse coin those cards would sell for. It also holds complete and clear buttons. AddCard and
 * RemoveCard pass the card to the slot view, then Update recomputes both totals from every card
 * the slot view still holds. Each button only hands this view to the callback given in the
 * constructor; the panel does not clear itself on either button. ClearAll empties the slots and
 * zeros the totals without calling Update. Destroy clears first, then destroys the slot view, the
 * buttons and the two number displays.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// カード売却状態画面
    /// </summary>
    public class SaleStatusView : AppDisplayObjectContainer
    {
        /// <summary>完了ボタン</summary>
        private UIButton mCompleteButton;
        private UIButton mClearButton;
        private CardBoxFooterSlotView mCards_mc;
        private BitmapFontDisplay mGold_txt;
        private BitmapFontDisplay mReverseCoin_txt;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SaleStatusView(Action<SaleStatusView> completeCallback, Action<SaleStatusView> clearCallback)
        {
            // Every field is created in AddChildren, so AddCard, RemoveCard, Count and ClearAll
            // all rely on the constructor having finished.
            AddChildren(completeCallback, clearCallback);
            Layout();
        }

        public override void Destroy()
        {
            // ClearAll runs before the slot view is destroyed, because it calls into mCards_mc.
            ClearAll();
            mCards_mc.Destroy();
            mCompleteButton.Destroy();
            mClearButton.Destroy();
            mGold_txt.Destroy();
            mReverseCoin_txt.Destroy();
            base.Destroy();
        }

        public void ClearAll()
        {
            mCards_mc.ClearAll();
            // ClearAll writes Num directly while Update writes String; both paths set the same
            // displays.
            mGold_txt.Num = 0;
            mReverseCoin_txt.Num = 0;
        }

        public void AddCard(ReversiD.Common.Essentials.ImmutableCardModel card)
        {
            mCards_mc.AddCard(card);
            // Totals are rebuilt from the whole slot view after each change rather than adjusted
            // by the one card.
            Update();
        }

        public void RemoveCard(ReversiD.Common.Essentials.ImmutableCardModel card)
        {
            mCards_mc.RemoveCard(card);
            Update();
        }

        /// <summary>
        /// Count is the number of entries in the slot view's Cards collection, the same collection
        /// Update sums.
        /// </summary>
        public int Count { get { return mCards_mc.Cards.Count; } }

        /// <summary>
        /// 表示オブジェクトの追加
        /// </summary>
        private void AddChildren(Action<SaleStatusView> completeCallback, Action<SaleStatusView> clearCallback)
        {
            // AddAsset must come first, because the button lookups and the addChild calls below go
            // through mAsset_mc.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "SaleViewStatus"));
            InitCompleteButton(completeCallback);
            InitClearButton(clearCallback);
            AddCardsView();
            AddGold();
            AddReverseCoin();
        }

        /// <summary>
        /// カード表示一覧を追加
        /// </summary>
        private void AddCardsView()
        {
            mCards_mc = new CardBoxFooterSlotView(CardSlotStyle.CARD_BOX_SALE_SLOT);
            mAsset_mc.addChild(mCards_mc);
            // The slot view is placed at 180, 127 inside the asset.
            mCards_mc.x = 180;
            mCards_mc.y = 127;
        }

        /// <summary>
        /// 表示オブジェクトの初期化を行う
        /// </summary>
        private void AddGold()
        {
            mGold_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT);
            mGold_txt.Size = 44;
            mAsset_mc.addChild(mGold_txt);
            // Both totals are right-aligned at x 960, with gold at y 24 and reverse coin below it
            // at y 62.
            mGold_txt.x = 960;
            mGold_txt.y = 24;
            // Starting at 0 means the panel shows zero totals before any card is added.
            mGold_txt.Num = 0;
        }

        /// <summary>
        /// 表示オブジェクトの初期化を行う
        /// </summary>
        private void AddReverseCoin()
        {
            mReverseCoin_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.EMERALD100, Align.RIGHT);
            mReverseCoin_txt.Size = 44;
            mAsset_mc.addChild(mReverseCoin_txt);
            mReverseCoin_txt.x = 960;
            mReverseCoin_txt.y = 62;
            mReverseCoin_txt.Num = 0;
        }

        /// <summary>
        /// 完了ボタンの初期化を行う
        /// </summary>
        private void InitCompleteButton(Action<SaleStatusView> callback)
        {
            var btn = AsMovieClip(mAsset_mc, "complete_btn");
            mCompleteButton = new UIShiftDownButton(btn, _ =>
            {
                // The handler ignores its own argument and passes this view, so one callback can
                // tell several SaleStatusView instances apart.
                callback(this);
            });
        }

        /// <summary>
        /// クリアボタンの初期化を行う
        /// </summary>
        private void InitClearButton(Action<SaleStatusView> callback)
        {
            var btn = AsMovieClip(mAsset_mc, "clear_btn");
            mClearButton = new UIShiftDownButton(btn, _ =>
            {
                // The clear callback is responsible for any clearing, since this handler does
                // nothing besides calling it.
                callback(this);
            });
        }
        
        /// <summary> 表示を更新する。ゴールド </summary>
        private void Update()
        {
            long gold = 0;
            long reverseCoin = 0;
            // Totals accumulate in long; for example, two cards with SalePrice 300 and 450 and
            // SaleReverseCoin 0 and 5 show 750 and 5.
            foreach (KeyValuePair<string, CardThumbnail> keyValuePair in mCards_mc.Cards)
            {
                gold += keyValuePair.Value.Card.SalePrice;
                reverseCoin += keyValuePair.Value.Card.SaleReverseCoin;
            }

            // Adding string.Empty turns the long into its decimal text for the display.
            mGold_txt.String = gold + string.Empty;
            mReverseCoin_txt.String = reverseCoin + string.Empty;
        }
    }
}
