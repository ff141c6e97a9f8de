/*
 * Builds the right thumbnail for any reward model and keeps it as the single child of its own
 * asset container. Update destroys the previous child, reads the reward's Type and calls the
 * matching Create method, optionally adding the hole clip. The constructor flags decide whether
 * amounts are drawn, whether card status shows and whether the hole is added. An optional callback
 * makes card and gacha thumbnails respond to presses.
 */
using UnityEngine;
using System;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Models;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class RewardThumbnail : AppDisplayObjectContainer
    {
        public ImmutableRewardModel Reward { get; private set; }
        /// <summary>
        /// Sort key handed to card thumbnails; set it before Update so it affects the card being
        /// built.
        /// </summary>
        public CardSort CardSort { get; set; } = global::CardSort.GETTIME;

        private bool mDisplayAmount;
        private bool mDisplayCardStatus;
        private bool mDisplayHole;
        /// <summary>
        /// Kept until Destroy clears it; it drives card selection and is the gacha tile's button
        /// action.
        /// </summary>
        private Action mCardSelectCallback;

        private Thumbnail mThumb_mc;

        public RewardThumbnail(bool displayAmount, bool displayCardStatus = true, bool displayHole = true, Action cardSelectCallback = null)
        {
            mDisplayAmount = displayAmount;
            mDisplayCardStatus = displayCardStatus;
            mDisplayHole = displayHole;
            // Showing an amount always hides card status, whatever was passed, so (true, true)
            // behaves like (true, false).
            if(mDisplayAmount)
            {
                mDisplayCardStatus = false;
            }
            mCardSelectCallback = cardSelectCallback;
            AddAsset(null);
        }

        public override void Destroy()
        {
            RemoveThumb();
            mCardSelectCallback = null;
            base.Destroy();
        }

        public void Update(ImmutableRewardModel reward)
        {
            // The old thumb is destroyed and detached before Reward changes, so each Update leaves
            // exactly one child.
            RemoveThumb();
            Reward = reward;
            switch(Reward.Type)
            {
                case RewardType.CARD:
                    mThumb_mc = CreateCard(Reward.Card);
                    break;
                case RewardType.EVOITEM:
                    mThumb_mc = CreateEvolutionItem(Reward.EvoItem);
                    break;
                case RewardType.VC:
                    mThumb_mc = CreateStarPiece();
                    break;
                case RewardType.GOLD:
                    mThumb_mc = CreateGold();
                    break;
                case RewardType.REVERSE_COIN:
                    mThumb_mc = CreateReverseCoin();
                    break;
                case RewardType.CUP_POINT:
                    mThumb_mc = CreateCupPoint();
                    break;
                case RewardType.BATTLE_COIN:
                    mThumb_mc = CreateBattleCoin();
                    break;
                case RewardType.GACHA_TICKET:
                    mThumb_mc = CreateGacha();
                    break;
                case RewardType.OTHELLOTO_TICKET:
                    mThumb_mc = CreateOthellotoTicket();
                    break;
                case RewardType.OTHER:
                    mThumb_mc = CreateOther();
                    break;
                case RewardType.EVENT_COIN:
                    mThumb_mc = CreateEventCoin(Reward.EventCoinId);
                    break;
            }
            // AddHole puts the hole at index 0 of the new thumb's own asset, behind its image.
            if(mDisplayHole)
            {
                mThumb_mc.AddHole();
            }
            mAsset_mc.addChild(mThumb_mc);
        }

        public bool ButtonEnabled
        {
            get
            {
                // Reads and writes mouseEnabled on the asset container that holds the reward
                // thumb.
                return (mAsset_mc as MovieClip).mouseEnabled;
            }
            set
            {
                (mAsset_mc as MovieClip).mouseEnabled = value;
            }
        }

        private Thumbnail CreateCard(ImmutableCardModel card)
        {
            CardThumbnail thumb = null;
            // A select handler is wired only when a callback was given; otherwise the card is
            // built without one.
            if(mCardSelectCallback != null)
            {
                thumb = CardThumbnail.Create((CardThumbnail sender) =>
                {
                    SelectCard(sender);
                }, false, false);
            }
            else
            {
                thumb = CardThumbnail.Create(null, false, false);
            }
            thumb.Update(card, CardSort, 0f);
            // Status is hidden when the constructor turned it off, which includes every case where
            // amounts are shown.
            thumb.StatusHidden = !mDisplayCardStatus;
            if(mDisplayAmount)
            {
                thumb.UpdateAmount(Reward.Amount);
            }
            return thumb;
        }

        private void RemoveThumb()
        {
            if(mThumb_mc != null)
            {
                mThumb_mc.Destroy();
                mAsset_mc.removeChild(mThumb_mc);
                mThumb_mc = null;
            }
        }

        private Thumbnail CreateEvolutionItem(IEvoItem item)
        {
            // The flag passed in is the inverse of mDisplayAmount.
            EvolutionItemThumbnail thumb = new EvolutionItemThumbnail(!mDisplayAmount);
            thumb.Update(item, false);
            if(mDisplayAmount)
            {
                thumb.UpdateAmount(Reward.Amount);
            }
            return thumb;
        }

        private Thumbnail CreateStarPiece()
        {
            StarPieceThumbnail thumb = new StarPieceThumbnail();
            if(mDisplayAmount)
            {
                thumb.UpdateAmount(Reward.Amount);
            }
            return thumb;
        }

        private Thumbnail CreateGold()
        {
            GoldThumbnail thumb = new GoldThumbnail();
            if(mDisplayAmount)
            {
                thumb.Update(Reward.Amount);
            }
            return thumb;
        }

        private Thumbnail CreateReverseCoin()
        {
            ReverseCoinThumbnail thumb = new ReverseCoinThumbnail();
            if(mDisplayAmount)
            {
                thumb.Update(Reward.Amount);
            }
            return thumb;
        }

        private Thumbnail CreateCupPoint()
        {
            CupPointThumbnail thumb = new CupPointThumbnail();
            if(mDisplayAmount)
            {
                thumb.Update(Reward.Amount);
            }
            return thumb;
        }

        private Thumbnail CreateBattleCoin()
        {
            BattleCoinThumbnail thumb = new BattleCoinThumbnail();
            if(mDisplayAmount)
            {
                thumb.Update(Reward.Amount);
            }
            return thumb;
        }

        private Thumbnail CreateGacha()
        {
            // The gacha tile takes the callback directly as its button action and ignores
            // mDisplayAmount.
            GachaThumbnail thumb = new GachaThumbnail(mCardSelectCallback);
            thumb.Update((int)Reward.GachaInfo);
            return thumb;
        }

        private Thumbnail CreateOthellotoTicket()
        {
            OthellotoTicketThumbnail thumb = new OthellotoTicketThumbnail();
            if(mDisplayAmount)
            {
                thumb.Update(Reward.Amount);
            }
            return thumb;
        }

        private Thumbnail CreateOther()
        {
            OtherRewardThumbnail thumb = new OtherRewardThumbnail();
            // Reward.Id picks the frame label of the generic reward clip.
            thumb.UpdateThumbnail(Reward.Id);
            if(mDisplayAmount)
            {
                thumb.UpdateAmount(Reward.Amount);
            }
            return thumb;
        }

        private Thumbnail CreateEventCoin(string eventCoinId)
        {
            EventCoinThumbnail thumb = new EventCoinThumbnail();
            thumb.Update(eventCoinId);
            if (mDisplayAmount)
            {
                // Event coins show their amount without the cross prefix, so 7 reads "7".
                thumb.UpdateAmount(Reward.Amount, false);
            }
            return thumb;
        }

        /// <summary>
        /// sender is unused; the callback takes no arguments.
        /// </summary>
        private void SelectCard(CardThumbnail sender)
        {
            if(mCardSelectCallback != null)
            {
                mCardSelectCallback();
            }
        }
    }
}
