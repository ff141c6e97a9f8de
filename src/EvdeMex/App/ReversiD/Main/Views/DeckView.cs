/*
 * Builds a deck plate from the DECK clip and fills it from an ICardDeck on each Update call.
 * Update lays out one thumbnail per non-null card in a four-column grid, marks the leader and
 * writes the HP, cost and ATK totals into the status labels. CheckIncompleteDeck then lays a
 * reasons view over the grid, and it reads the deck stored by the last Update, so it belongs after
 * Update. Taps on cards, the trial help button and the deck menu reach the owner only through
 * callbacks. Destroy drops all of these callbacks. The deck menu stays disabled unless a subclass
 * enables it.
 */
using System;
using System.Collections.Generic;

using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;

using UnityEngine;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// A deck on its plate: the deck name, its cards as thumbnails (four to a row, the leader
    /// marked), the totals of HP, cost and ATK, the deck type label, and over it the reasons why the
    /// deck cannot be used. A tap on a card reports the card (and whether the touch was long).
    /// </summary>
    public class DeckView : AppDisplayObjectContainer
    {
        public const float PSD_HEIGHT = 1052;
        public const float PLATE_WIDTH = 966;
        /// <summary>
        /// Cards per row. Both the grid layout in Update and the width in DeckRect divide by this
        /// value.
        /// </summary>
        private const int COLUMNS = 4;
        /// <summary>
        /// Y of the card grid on the plate. The status labels are placed relative to it as well.
        /// </summary>
        private const float CARDS_TOP = 120;
        private const float CARD_MARGIN = 16;

        //
        // コールバック
        //
        protected Action<DeckView, ImmutableCardModel, bool> mSelectCardCallback;
        protected Action<DeckView> mSelectDeckCardSortCallback;
        protected Action<DeckView> mEmptyDeckCallback;
        protected Action<DeckView> mDeckMenuCallback;

        //
        // 表示オブジェクト
        //
        protected MovieClip mPlate_mc;
        protected MovieClip mName_mc;
        protected UIButton mDeckMenuButton;
        /// <summary>
        /// Plate height used by ContainInRect. Subclasses with a taller plate overwrite it before
        /// they are fitted.
        /// </summary>
        protected float mPSDDeckHeight = PSD_HEIGHT;
        protected ICardDeck mDeck;

        private UnityTTFBitmapTextField mName_txt;
        private DisplayObjectContainer mCards_mc;
        private List<CardThumbnail> mThumbnails = new List<CardThumbnail>();
        private DeckEditStatusLabelsView mStatus_mc;
        private MovieClip mDeckType_mc;
        private MovieClip mTrialHelp_btn;
        private UIButton mTrialHelpButton;

        public DeckView(Action<DeckView, ImmutableCardModel, bool> selectCardCallback,
            Action<DeckView> selectDeckCardSortCallback,
            Action<DeckView> emptyDeckCallback)
        {
            mSelectCardCallback = selectCardCallback;
            mSelectDeckCardSortCallback = selectDeckCardSortCallback;
            mEmptyDeckCallback = emptyDeckCallback;

            AddChildren();
        }

        /// <summary>
        /// Called with the deck when the trial deck's help button is tapped.
        /// </summary>
        public Action<ICardDeck> TrialHelpButtonCallback { get; set; }

        /// <summary>
        /// The reasons the deck cannot be used; null while it can.
        /// </summary>
        public IncompleteDeckReasonView incompleteReasonView { get; private set; }

        /// <summary>
        /// The leader card's thumbnail on the stage.
        /// </summary>
        public Rect LeaderCardRect
        {
            get
            {
                foreach (var thumbnail in mThumbnails) {
                    if (thumbnail.IsLeaderCard) {
                        // The rect covers one thumbnail size measured from the thumbnail's own
                        // origin, converted to stage coordinates.
                        return GlobalRect(thumbnail, CardThumbnail.WIDTH, CardThumbnail.HEIGHT);
                    }
                }
                // When no thumbnail is the leader, for example before Update or on an empty deck,
                // the rect of the first grid slot is returned.
                return GlobalRect(mCards_mc, CardThumbnail.WIDTH, CardThumbnail.HEIGHT);
            }
        }

        /// <summary>
        /// The cards' area on the stage.
        /// </summary>
        public Rect DeckRect
        {
            get
            {
                // Width of all columns minus the gap after the last one. For example, with
                // thumbnails 200 wide: 4 * (200 + 16) - 16 = 848.
                float w = COLUMNS * (CardThumbnail.WIDTH + CARD_MARGIN) - CARD_MARGIN;
                // Rows are rounded up, so a partly filled last row still counts. A capacity of 10
                // gives (10 + 3) / 4 = 3 rows.
                int rows = (CardDeckModel.CAPACITY + COLUMNS - 1) / COLUMNS;
                float h = rows * (CardThumbnail.HEIGHT + CARD_MARGIN) - CARD_MARGIN;
                return GlobalRect(mCards_mc, w, h);
            }
        }

        /// <summary>
        /// When a subclass returns true, Update passes 0 as the max cost to the status labels
        /// instead of the deck's value.
        /// </summary>
        protected virtual bool HideMaxCost
        {
            get { return false; }
        }

        public override void Destroy()
        {
            RemoveIncompleteReasonView();
            RemoveThumbnails();
            if (mDeckMenuButton != null) {
                mDeckMenuButton.Destroy();
                mDeckMenuButton = null;
            }
            if (mTrialHelpButton != null) {
                mTrialHelpButton.Destroy();
                mTrialHelpButton = null;
            }
            if (mStatus_mc != null) {
                mStatus_mc.Destroy();
                mStatus_mc = null;
            }
            // The callbacks are cleared so that a button event arriving after Destroy reaches no
            // owner.
            mSelectCardCallback = null;
            mSelectDeckCardSortCallback = null;
            mEmptyDeckCallback = null;
            mDeckMenuCallback = null;
            TrialHelpButtonCallback = null;
            base.Destroy();
        }

        /// <summary>
        /// Shows the deck: its name, its cards and its totals.
        /// </summary>
        public virtual void Update(ICardDeck deck)
        {
            mDeck = deck;

            mName_txt.text = deck.DeckName ?? string.Empty;
            // Only trial decks show the help button. Its handler needs mDeck, which is set on the
            // line above.
            mTrialHelp_btn.visible = deck.Type == DeckType.TRIAL_DECK;

            RemoveThumbnails();
            // The leader is matched against the deck slot index i. The grid position uses the
            // count of thumbnails placed so far.
            int leaderIndex = deck.GetLeaderCardIndex();
            for (int i = 0; i < deck.Count; i++) {
                var card = deck[i];
                if (card == null) {
                    continue;
                }
                var thumbnail = CardThumbnail.Create(OnSelectCard, true);
                thumbnail.Update(card);
                thumbnail.IsLeaderCard = i == leaderIndex;
                // Because n counts only the thumbnails created, empty slots leave no gap. If slot
                // 2 is null, slot 5 goes to n = 4, which is column 0 of row 1.
                int n = mThumbnails.Count;
                thumbnail.x = (n % COLUMNS) * (CardThumbnail.WIDTH + CARD_MARGIN);
                thumbnail.y = (n / COLUMNS) * (CardThumbnail.HEIGHT + CARD_MARGIN);
                mCards_mc.addChild(thumbnail);
                mThumbnails.Add(thumbnail);
            }

            // The totals are refreshed on every Update, even when the deck has no cards.
            mStatus_mc.Update(deck.GetHPTotal(), deck.GetCostTotal(), deck.GetAttackTotal(), HideMaxCost ? 0 : deck.GetMaxCost());

            // This runs after the deck has been drawn, so the callback sees a fully updated view.
            // DeckViewEdit passes null here, so it never fires there.
            if (deck.IsEmpty() && mEmptyDeckCallback != null) {
                mEmptyDeckCallback(this);
            }
        }

        /// <summary>
        /// Scales the view to fit in the rect (keeping bottomMargin free under it) and centres it there.
        /// </summary>
        public void ContainInRect(Rect rect, float bottomMargin = 0)
        {
            // Only the space above bottomMargin is used for fitting. The plate is scaled by the
            // smaller ratio, which keeps its aspect, and is then centred.
            float height = rect.height - bottomMargin;
            // For a 483 x 600 rect with a bottomMargin of 74, height is 526 and scale is min(483 /
            // 966, 526 / 1052) = 0.5.
            float scale = Mathf.Min(rect.width / PLATE_WIDTH, height / mPSDDeckHeight);
            scaleX = scaleY = scale;
            // Continuing the example, the scaled plate is 483 wide, so x equals rect.x and y
            // equals rect.y.
            x = rect.x + (rect.width - PLATE_WIDTH * scale) * 0.5f;
            y = rect.y + (height - mPSDDeckHeight * scale) * 0.5f;
        }

        /// <summary>
        /// Shows the label of the deck type (its frame is the type's name in lower case).
        /// </summary>
        public void ShowDeckTypeLabel(DeckType deckType)
        {
            mDeckType_mc.visible = deckType != DeckType.UNKNOWN;
            // The frame label is the enum name in lower case, so TRIAL_DECK selects "trial_deck".
            // The clip moves to its frame even when UNKNOWN keeps it hidden.
            mDeckType_mc.gotoAndStop(deckType.ToString().ToLowerInvariant());
        }

        /// <summary>
        /// Lays the reasons the deck cannot be used over the cards; none removes them.
        /// </summary>
        public void CheckIncompleteDeck(List<IncompleteDeckReason> reasons, bool editable = true)
        {
            // Any previous reasons view is always removed first. A null or empty list therefore
            // clears the overlay.
            RemoveIncompleteReasonView();
            if (reasons == null || reasons.Count == 0) {
                return;
            }
            // The view is built from mDeck, so Update must have run before this call.
            incompleteReasonView = new IncompleteDeckReasonView();
            incompleteReasonView.Update(editable, mDeck, reasons);
            incompleteReasonView.x = mCards_mc.x;
            incompleteReasonView.y = mCards_mc.y;
            // The view is added after the cards container and the status labels, so it draws above
            // them at the grid's origin.
            mAsset_mc.addChild(incompleteReasonView);
        }

        public override void Lock(bool isLock)
        {
            base.Lock(isLock);
            // Locking also stops taps on the card thumbnails, on top of whatever base.Lock
            // disables.
            mCards_mc.mouseChildrenEnabled = !isLock;
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckView"));

            mPlate_mc = AsMovieClip(mAsset_mc, "plate_mc");

            // デッキ名
            mName_mc = AsMovieClip(mAsset_mc, "name_mc");
            var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 40, TextFieldAlign.LEFT, false, 1.2f);
            mName_txt = ReversidText.CreateField(format);
            mName_txt.width = 600;
            mName_txt.height = 56;
            mName_mc.addChild(mName_txt);

            // デッキメニュー（使う画面だけが有効にする）
            var menu_btn = AsMovieClip(mAsset_mc, "menu_btn");
            mDeckMenuButton = new UIShiftDownButton(menu_btn, sender => {
                if (mDeckMenuCallback != null) {
                    mDeckMenuCallback(this);
                }
            });
            // The menu button starts disabled and does nothing until a subclass sets Enabled and
            // mDeckMenuCallback.
            mDeckMenuButton.Enabled = false;

            // 試用デッキのヘルプ
            mTrialHelp_btn = AsMovieClip(mAsset_mc, "trialHelp_btn");
            mTrialHelp_btn.visible = false;
            mTrialHelpButton = new UIButton(mTrialHelp_btn, sender => {
                // A tap before the first Update is ignored, because no deck has been stored yet.
                if (TrialHelpButtonCallback != null && mDeck != null) {
                    TrialHelpButtonCallback(mDeck);
                }
            });

            mDeckType_mc = AsMovieClip(mAsset_mc, "deckType_mc");
            mDeckType_mc.visible = false;

            mCards_mc = new DisplayObjectContainer();
            // Centres the four-column grid horizontally on the 966-wide plate.
            mCards_mc.x = (PLATE_WIDTH - (COLUMNS * (CardThumbnail.WIDTH + CARD_MARGIN) - CARD_MARGIN)) * 0.5f;
            mCards_mc.y = CARDS_TOP;
            mAsset_mc.addChild(mCards_mc);

            mStatus_mc = new DeckEditStatusLabelsView();
            // The labels sit four thumbnail rows below the top of the grid.
            mStatus_mc.y = CARDS_TOP + 4 * (CardThumbnail.HEIGHT + CARD_MARGIN);
            mAsset_mc.addChild(mStatus_mc);
        }

        private void OnSelectCard(CardThumbnail thumbnail)
        {
            if (mSelectCardCallback != null) {
                mSelectCardCallback(this, thumbnail.Card, thumbnail.IsLongTouch);
            }
        }

        private void RemoveThumbnails()
        {
            foreach (var thumbnail in mThumbnails) {
                // Each thumbnail is taken off the stage before it is destroyed. The list is
                // cleared afterwards, so the next Update restarts the grid at n = 0.
                if (thumbnail.parent != null) {
                    thumbnail.parent.removeChild(thumbnail);
                }
                thumbnail.Destroy();
            }
            mThumbnails.Clear();
        }

        private void RemoveIncompleteReasonView()
        {
            if (incompleteReasonView != null) {
                incompleteReasonView.Destroy();
                if (incompleteReasonView.parent != null) {
                    incompleteReasonView.parent.removeChild(incompleteReasonView);
                }
                incompleteReasonView = null;
            }
        }

        /// <summary>
        /// Both corners are converted separately, so the rect includes the scale and offset of
        /// every ancestor, including the scale set by ContainInRect.
        /// </summary>
        private static Rect GlobalRect(DisplayObject target, float width, float height)
        {
            Vector2 topLeft = target.localToGlobal(new Vector2(0, 0));
            Vector2 bottomRight = target.localToGlobal(new Vector2(width, height));
            return new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
        }
    }
}
