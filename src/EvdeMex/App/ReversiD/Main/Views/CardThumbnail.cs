/*
 * Builds a pooled card tile for card lists. A static queue recycles instances: Create either
 * builds a new tile or takes one from the queue and runs Init again, and Destroy resets the tile's
 * visual state before returning it to the queue. Update and Reload push a card model into the
 * child clips (rarity badge, tribe frame, status label, flag and corner icons). They also start a
 * coroutine that loads the character material and draws it into the character sprite. Overlays for
 * the disable reason, special info and card back are created only when needed. Enabled and Checked
 * both dim the tile by writing the container's color transform.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CardThumbnail : Thumbnail
    {
        public const float WIDTH = 217;
        public const float HEIGHT = 190;

        /// <summary>
        /// Pool shared by every CardThumbnail. Destroy adds to it, Create takes from it, and
        /// ClearCache empties it.
        /// </summary>
        static Queue<CardThumbnail> mCachedQueue = new Queue<CardThumbnail>();

        private CardSort mSortOrder;
        private UIShiftDownButton mButton;
        private MovieClip mContainer_mc;
        private MovieClip mTribe_mc;
        private MovieClip mBase_mc;
        private CardRarityBadge mRarityBadge_mc;
        private MovieClip mPiece_mc;
        private MovieClip mChara_mc;
        private PieceBack mPieceBack_mc;
        private MovieClip mStatuses_mc;
        private CardThumbnailBlinkIcon mLeftIcon_mc;
        private CardThumbnailRightTopIcon mRightIcon_mc;
        private CardThumbnailStatusLabel mStatusLabel_mc;
        private CardThumbnailFlag mFlag_mc;
        private CardThumbnailDisableReason mDisableReason_mc;
        private CardThumbnailSpecialInfo mSpecialInfo_mc;
        private Coroutine mLoadPieceTask;

        private bool mEnabled = true;
        /// <summary>
        /// Set by each Init. When false, UpdateFlag hides the flag and UpdateRightTopIcon never
        /// shows the New marker.
        /// </summary>
        private bool mEnabledFlag = true;
        /// <summary>
        /// Never changed in this class, so every Destroy returns the tile to the pool.
        /// </summary>
        private bool mCached = true;

        /// <summary>
        /// Private, so callers get instances through Create and the pool.
        /// </summary>
        CardThumbnail(Action<CardThumbnail> selectedCallback, bool enabledFlag, bool enabledHole = false)
        {
            this.Init(selectedCallback, enabledFlag, enabledHole);
        }

        public static CardThumbnail Create(Action<CardThumbnail> selectedCallback = null, bool enabledFlag = false, bool enabledHole = false)
        {
            CardThumbnail card = null;
            // With an empty pool, the new tile passes through the queue and straight back out. The
            // caller gets the fresh instance and the pool stays empty.
            if (mCachedQueue.Count == 0) {
                card = new CardThumbnail(selectedCallback, enabledFlag, enabledHole);
                mCachedQueue.Enqueue(card);
                card = mCachedQueue.Dequeue();
            } else {
                card = mCachedQueue.Dequeue();
                // On a recycled tile, AddChildren returns early because mAsset_mc is already set.
                // Only the callback, the flag setting and the hole are applied again.
                card.Init(selectedCallback, enabledFlag, enabledHole);
            }
            // Destroy does not reset the position, so a recycled tile would otherwise keep its
            // last coordinates.
            card.x = 0;
            card.y = 0;
            return card;
        }

        public static void ClearCache()
        {
            // Strips the display children of every pooled tile before dropping them. Later calls
            // to Create build fresh tiles.
            mCachedQueue.ToList().ForEach((CardThumbnail card) => {
                card.removeAllChildren();
            });
            mCachedQueue.Clear();
        }

        static void Cache(CardThumbnail thumbnail)
        {
            // Keeps a tile that is destroyed twice from being queued twice, which would hand one
            // instance to two callers.
            if (mCachedQueue.Contains(thumbnail)) {
                return;
            }
            mCachedQueue.Enqueue(thumbnail);
        }

        /// <summary>
        /// AddChildren runs first so the child clips exist for the steps after it. A null callback
        /// destroys any existing button, so a reused tile that was tappable becomes
        /// non-interactive.
        /// </summary>
        void Init(Action<CardThumbnail> selectedCallback, bool enabledFlag, bool enabledHole = false)
        {
            this.visible = true;
            this.mEnabledFlag = enabledFlag;
            AddChildren();
            Lock(false);
            if (enabledHole) {
                AddHole();
            }
            if (selectedCallback != null) {
                if (mButton == null) {
                    // The lambda captures this tile, so the callback receives the thumbnail rather
                    // than the button.
                    this.mButton = new UIShiftDownButton(this.mAsset_mc, (UIButton sender) =>
                    {
                        if (selectedCallback != null) {
                            selectedCallback(this);
                        }
                    });
                    mButton.EnabledLongTouch = true;
                } else {
                    // On reuse the existing button is rebound with the new callback instead of
                    // being rebuilt. It keeps its long-touch setting.
                    this.mButton.SetUp((UIButton sender) =>
                    {
                        selectedCallback(this);
                    });
                }
            } else {
                DestroyButton();
            }
        }

        public ImmutableCardModel Card { get; private set; }

        public CardSort SortOrder
        {
            get { return mSortOrder; }
            set {
                mSortOrder = value;
                this.UpdateStatusLabel();
            }
        }

        public CardDisableReason DisableReason
        {
            // Reads OK while the overlay has never been created.
            get { return mDisableReason_mc == null ? CardDisableReason.OK : mDisableReason_mc.Reason; }
            // Creates the overlay on first use. Enabled becomes true only for OK, so any other
            // reason darkens the tile and switches the click sound.
            set {
                AddDisableReason();
                mDisableReason_mc.Reason = value;
                this.Enabled = value == CardDisableReason.OK;
            }
        }

        public bool IsLongTouch
        {
            get { return mButton == null ? false : mButton.IsLongTouch; }
        }

        public bool HiddenCharacter
        {
            get { return !mChara_mc.visible; }
            set { this.mChara_mc.visible = !value; }
        }

        public bool StatusHidden
        {
            get { return !this.mStatuses_mc.visible; }
            set { this.mStatuses_mc.visible = !value; }
        }

        public bool StatusLabelHidden
        {
            get { return !this.mStatusLabel_mc.visible; }
            set { this.mStatusLabel_mc.visible = !value; }
        }

        /// <summary>
        /// Only changes the container color and which click sound id the button plays. The button
        /// stays active, so taps on a disabled tile still reach the callback.
        /// </summary>
        public bool Enabled
        {
            get { return mEnabled; }
            set {
                mEnabled = value;
                if (mEnabled) {
                    Normal();
                    if (mButton != null) {
                        mButton.SeClickEnabled = "sfx_sys002";
                    }
                } else {
                    if (mButton != null) {
                        mButton.SeClickEnabled = "sfx_sys003";
                    }
                    Darkness();
                }
            }
        }

        public EvdeMex.App.ReversiD.Common.Essentials.EvolutionType CanEvolutionType
        {
            get { return mRightIcon_mc.CanEvolutionType; }
            set { this.mRightIcon_mc.CanEvolutionType = value; }
        }

        public bool IsLeaderCard
        {
            get { return mLeftIcon_mc.IsLeaderCard; }
            set { this.mLeftIcon_mc.IsLeaderCard = value; }
        }

        public bool IsHelperCard
        {
            get { return mLeftIcon_mc.IsHelperCard; }
            set { this.mLeftIcon_mc.IsHelperCard = value; }
        }

        public bool IsFavoriteCard
        {
            get { return mLeftIcon_mc.IsFavoriteCard; }
            set { this.mLeftIcon_mc.IsFavoriteCard = value; }
        }

        public bool IsNotification
        {
            get { return mRightIcon_mc.IsNotification; }
            set { this.mRightIcon_mc.IsNotification = value; }
        }

        public bool Checked
        {
            get { return mRightIcon_mc.Checked; }
            set {
                // Checking darkens the tile even when it is enabled, and hides the disable-reason
                // overlay.
                if (value) {
                    this.mRightIcon_mc.Checked = true;
                    this.Darkness();
                    if (mDisableReason_mc != null) {
                        mDisableReason_mc.visible = false;
                    }
                    if (mButton != null) {
                        mButton.SeClickEnabled = "sfx_sys002";
                    }
                } else {
                    mRightIcon_mc.Checked = false;
                    // Unchecking restores the normal color only when the tile is enabled, so a
                    // disabled tile stays dark. It also makes the flag and the reason overlay
                    // visible again.
                    if (Enabled) {
                        Normal();
                    }
                    mFlag_mc.visible = true;
                    if (mDisableReason_mc != null) {
                        mDisableReason_mc.visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Resets state in this order so a pooled tile comes back blank. Clearing Card and stopping
        /// the load first means no pending coroutine can draw into the pooled tile. The tile is
        /// detached from its parent before it is cached, so a pooled tile is never left on screen.
        /// </summary>
        public override void Destroy()
        {
            this.Card = null;
            StopLoadTask();
            this.ShowFront();
            this.UpdatePieceColor(false);
            // Goes through the setter, so the status label is refreshed with a null card and
            // reference number 0.
            this.SortOrder = CardSort.GETTIME;
            this.HiddenCharacter = false;
            this.Checked = false;
            this.StatusHidden = false;
            this.StatusLabelHidden = false;
            this.CanEvolutionType = EvdeMex.App.ReversiD.Common.Essentials.EvolutionType.UNKNOWN;
            this.Enabled = true;
            this.mLeftIcon_mc.Reset();
            this.mRightIcon_mc.Reset();
            // With no asset id this clears the character graphics, and the started coroutine ends
            // at once.
            this.SetThumbnail();
            this.RemoveHole();
            // Resetting DisableReason to OK also sets Enabled to true again. The overlay stays
            // attached for the next use.
            this.RemoveDisableReason();
            this.RemoveSpecialInfo();
            if (mButton != null) {
                mButton.Reset();
            }
            this.Scale(this, 1);
            this.alpha = 1;
            this.colorTransform = Color.white;
            if (parent != null) {
                parent.removeChild(this);
            }
            if (mCached) {
                Cache(this);
            }
            base.Destroy();
        }

        public void ToDarken(bool value)
        {
            if (value) {
                Darkness();
            } else {
                Normal();
            }
        }

        public void ShowFront()
        {
            mContainer_mc.visible = true;
            RemoveBack();
        }

        public void ShowBack()
        {
            mContainer_mc.visible = false;
            // Needs a non-null Card. An existing back is kept when its rarity matches and is
            // rebuilt only when the rarity differs.
            if (mPieceBack_mc == null || mPieceBack_mc.RarityType != this.Card.RarityType) {
                RemoveBack();
                mPieceBack_mc = PieceBack.Create(this.Card.RarityType);
                mAsset_mc.addChild(mPieceBack_mc);
            }
        }

        public void UpdatePieceColor(bool toWhite)
        {
            // Frame 2 is used for white and frame 1 otherwise.
            mBase_mc.gotoAndStop(toWhite ? 2 : 1);
        }

        public void Update(ImmutableCardModel card, CardSort sort = CardSort.GETTIME, float pieceLoadDelaySeconds = 0)
        {
            this.Card = card;
            // Writes the field directly instead of using the setter. Reload refreshes the status
            // label anyway, and UpdateRarity reads mSortOrder.
            this.mSortOrder = sort;
            this.Reload(pieceLoadDelaySeconds);
        }

        public void Reload(float pieceLoadDelaySeconds = 0)
        {
            // A card that is null or has no id maps to UNKNOWN rarity and tribe, which hides the
            // badge and the tribe frame. It also passes a null asset, which leaves the character
            // blank.
            this.UpdateRarity(this.InvalidCard ? EvdeMex.App.ReversiD.Common.Essentials.RarityType.UNKNOWN : this.Card.RarityType);
            this.UpdateTribe(this.InvalidCard ? EvdeMex.App.ReversiD.Common.Essentials.Tribe.UNKNOWN : this.Card.Tribe);
            this.SetThumbnail(this.InvalidCard ? null : this.Card.AssetId, pieceLoadDelaySeconds);
            this.UpdateStatusLabel();
            this.UpdateFlag();
            this.mLeftIcon_mc.Update();
            this.UpdateRightTopIcon();
        }

        /// <summary>
        /// Draws an asset and a tribe for a tile with no card model. Card is left unchanged and the
        /// status overlay is hidden.
        /// </summary>
        public void Update(string assetId, EvdeMex.App.ReversiD.Common.Essentials.Tribe tribe)
        {
            this.StatusHidden = true;
            this.SetThumbnail(assetId);
            this.UpdateTribe(tribe);
        }

        public void UpdateSpecialInfo(CardSpecialInfo info)
        {
            // When there is no special info but the overlay exists, the overlay is cleared. Every
            // other case goes to the else branch, which creates the overlay if needed and passes
            // info to it even when info is null.
            bool hasSpecial = info != null && info.HasSpecial;
            if (!hasSpecial && mSpecialInfo_mc != null) {
                mSpecialInfo_mc.Update(null);
            } else {
                AddSpecialInfo();
                mSpecialInfo_mc.Update(info);
            }
        }

        public void UnloadCharaMaterial()
        {
            if (!this.InvalidCard) {
                AssetBundleUtils.UnloadCharaMaterial(Card.AssetId, "Piece");
            }
        }


        void AddChildren()
        {
            // Builds the display tree once per instance. Recycled tiles keep it, and the named
            // child clips must exist in the Piece symbol.
            if (mAsset_mc != null) {
                return;
            }
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "Piece"));
            mContainer_mc = mAsset_mc.AsMovieClip("container_mc");
            mStatuses_mc = mContainer_mc.AsMovieClip("statuses_mc");
            mPiece_mc = mContainer_mc.AsMovieClip("piece_mc");
            mTribe_mc = mPiece_mc.AsMovieClip("tribe_mc");
            mTribe_mc.stop();
            mBase_mc = mPiece_mc.AsMovieClip("bw_mc");
            mBase_mc.stop();
            mLeftIcon_mc = new CardThumbnailBlinkIcon();
            // The left icon sits inside the statuses clip, so StatusHidden hides it too. The right
            // icon is added to the tile itself and stays visible.
            mStatuses_mc.addChild(mLeftIcon_mc);
            mRightIcon_mc = new CardThumbnailRightTopIcon();
            addChild(mRightIcon_mc);
            mChara_mc = new MovieClip();
            // The character sprite is offset, scaled by 1.12 and made mouse-transparent, so taps
            // fall through to the asset clip that the button wraps.
            mChara_mc.x = -60;
            mChara_mc.y = -64;
            Scale(mChara_mc, 1.12f);
            mChara_mc.mouseChildrenEnabled = false;
            mChara_mc.mouseEnabled = false;
            mPiece_mc.addChild(mChara_mc);
            MovieClip statusLabel_mc = mStatuses_mc.AsMovieClip("statusLabel_mc");
            mStatusLabel_mc = new CardThumbnailStatusLabel(statusLabel_mc);
            mStatuses_mc.addChild(mStatusLabel_mc);
            mFlag_mc = new CardThumbnailFlag();
            // Inserted at index 0 so the flag draws beneath the other status elements.
            mStatuses_mc.addChildAt(mFlag_mc, 0);
            MovieClip rarity_mc = mStatuses_mc.AsMovieClip("rarityBadge_mc");
            mRarityBadge_mc = new CardRarityBadge(rarity_mc);
            mStatuses_mc.addChild(mRarityBadge_mc);
        }

        void Darkness()
        {
            mContainer_mc.colorTransform = Thumbnail.DARKNESS_COLOR;
        }

        void Normal()
        {
            mContainer_mc.colorTransform = Thumbnail.NORMAL_COLOR;
        }

        void SetThumbnail(string assetId = null, float pieceLoadDelaySeconds = 0)
        {
            // The previous coroutine is stopped before the new one starts, so only the latest
            // request can draw. This matters when a tile is reused quickly while scrolling.
            mChara_mc.graphics.clear();
            StopLoadTask();
            mLoadPieceTask = UnityUtils.StartCoroutine(this.LoadPieceTextureAndDraw(assetId, mChara_mc, pieceLoadDelaySeconds));
        }

        void StopLoadTask()
        {
            UnityUtils.StopCoroutine(mLoadPieceTask);
            mLoadPieceTask = null;
        }

        IEnumerator LoadPieceTextureAndDraw(string assetId, pumpkin.display.Sprite sprite, float delaySeconds = 0)
        {
            if (string.IsNullOrEmpty(assetId)) {
                yield break;
            }
            // The delay applies only to pieces that are not cached. Cached pieces appear at once
            // while uncached loads are staggered by the caller's delay.
            if (delaySeconds > 0 && !AssetBundleUtils.IsCharaCached(assetId, "Piece")) {
                yield return new WaitForSeconds(delaySeconds);
            }
            LoadMaterialOperation request = AssetBundleUtils.LoadCharaMaterial(assetId, "Piece");
            // Tries to get the material right away. It waits on the request only when the material
            // is not ready yet, and gives up without drawing if the request reports an error.
            Material mat = request.GetMaterial();
            if (mat == null) {
                yield return request;
                if (request.error != null) {
                    yield break;
                }
                mat = request.GetMaterial();
            }
            UniSWFUtils.DrawMaterial(mat, sprite);
        }


        void AddDisableReason()
        {
            // Created once and placed at (85, 85) on the asset clip.
            if (mDisableReason_mc == null) {
                mDisableReason_mc = new CardThumbnailDisableReason();
                mAsset_mc.addChild(mDisableReason_mc);
                mDisableReason_mc.x = 85;
                mDisableReason_mc.y = 85;
            }
        }

        void RemoveDisableReason()
        {
            // Going through the property also sets Enabled back to true.
            if (DisableReason != CardDisableReason.OK) {
                DisableReason = CardDisableReason.OK;
            }
        }

        void AddSpecialInfo()
        {
            if (mSpecialInfo_mc == null) {
                mSpecialInfo_mc = new CardThumbnailSpecialInfo();
                mAsset_mc.addChild(mSpecialInfo_mc);
                mSpecialInfo_mc.x = 85;
                mSpecialInfo_mc.y = 85;
            }
        }

        void RemoveSpecialInfo()
        {
            // Unlike the disable-reason overlay, the special info overlay is destroyed and
            // detached.
            if (mSpecialInfo_mc != null) {
                mSpecialInfo_mc.Destroy();
                mAsset_mc.removeChild(mSpecialInfo_mc);
                mSpecialInfo_mc = null;
            }
        }

        void UpdateStatusLabel()
        {
            // With no card, 0 is passed as the reference number.
            if (Card == null)
            {
                mStatusLabel_mc.Update(Card, mSortOrder, 0);
                return;
            }
            mStatusLabel_mc.Update(Card, mSortOrder, Card.ReferenceNo);
        }

        void UpdateTribe(EvdeMex.App.ReversiD.Common.Essentials.Tribe tribe)
        {
            // An UNKNOWN tribe hides the frame. Otherwise the enum value is used directly as the
            // timeline frame, so the enum order must match the frames.
            mTribe_mc.visible = !(tribe == EvdeMex.App.ReversiD.Common.Essentials.Tribe.UNKNOWN);
            if (mTribe_mc.visible) {
                this.mTribe_mc.gotoAndStop((int)tribe);
            }
        }

        void UpdateRarity(EvdeMex.App.ReversiD.Common.Essentials.RarityType rarityType)
        {
            // The badge is hidden for SKILL_AND_COMBO and TYPE sorts, and for UNKNOWN rarity.
            if (this.mSortOrder == CardSort.SKILL_AND_COMBO || this.mSortOrder == CardSort.TYPE)
            {
                mRarityBadge_mc.visible = false;
            } else {
                mRarityBadge_mc.visible = rarityType != EvdeMex.App.ReversiD.Common.Essentials.RarityType.UNKNOWN;
            }
            if (mRarityBadge_mc.visible) {
                mRarityBadge_mc.Update(rarityType);
                mRarityBadge_mc.visible = mSortOrder != CardSort.SKILL_AND_COMBO && mSortOrder != CardSort.TYPE;
            }
        }

        void UpdateFlag()
        {
            // The flag is hidden for invalid cards and for tiles created without flags enabled.
            if (this.InvalidCard || !mEnabledFlag) {
                this.mFlag_mc.visible = false;
                return;
            }
            this.mFlag_mc.visible = true;
            this.mFlag_mc.Update(this.Card.Flag);
        }

        void UpdateRightTopIcon()
        {
            // An invalid card resets the whole right icon, including checked and evolution state,
            // not just the New marker.
            if (this.InvalidCard) {
                mRightIcon_mc.Reset();
            } else {
                mRightIcon_mc.IsNew = mEnabledFlag ? this.Card.IsNew : false;
            }
        }

        void RemoveBack()
        {
            if (mPieceBack_mc != null) {
                mPieceBack_mc.Destroy();
                mAsset_mc.removeChild(mPieceBack_mc);
                mPieceBack_mc = null;
            }
        }

        void DestroyButton()
        {
            if (mButton != null) {
                mButton.Enabled = true;
                mButton.Destroy();
                mButton = null;
            }
        }

        void Dump()
        {
            if (Card == null) {
                return;
            }
        }

        bool InvalidCard
        {
            // True when there is no card or the card has no id. Reload and the flag and icon
            // updates then fall back to blank values.
            get { return this.Card == null || !this.Card.HasId; }
        }

    }
}
