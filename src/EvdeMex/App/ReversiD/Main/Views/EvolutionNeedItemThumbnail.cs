/*
 * Shows one item needed for an evolution: either an evolution-item thumbnail or a card thumbnail,
 * with a required-count display and a hand pointer. Update swaps in the new image and refreshes
 * the count and tint through UpdateCount. It then starts or stops a per-frame blink. UpdateCount
 * and the blink handler both use mNeedItem and mThumb_mc, so Update must run before either.
 * Destroy stops the blink first and then tears down the children it created.
 */
using UnityEngine;
using System;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using pumpkin.display;
using pumpkin.events;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class EvolutionNeedItemThumbnail : Thumbnail
    {
        /// <summary>
        /// Set by Update and read by UpdateCount, so UpdateCount must not run before the first
        /// Update.
        /// </summary>
        private ImmutableEvolutionNeedItemModel mNeedItem;
        private EvolutionNeedItemRequiredCount mRequiredCount_mc;
        /// <summary>
        /// The current item or card image; it is replaced on every Update and faded by the blink
        /// handler.
        /// </summary>
        private Thumbnail mThumb_mc;
        /// <summary>
        /// Added to this container itself rather than to the asset, and hidden until StartBlink.
        /// </summary>
        private MovieClip mHand_mc;

        public EvolutionNeedItemThumbnail()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            // Stops the per-frame handler first, so it no longer writes to the thumbnail that is
            // being destroyed.
            StopBlink();

            if(mThumb_mc != null)
            {
                mThumb_mc.Destroy();
            }

            if(mRequiredCount_mc != null)
            {
                mRequiredCount_mc.Destroy();
            }

            base.Destroy();
        }

        public void Update(ImmutableEvolutionNeedItemModel needItem)
        {
            mNeedItem = needItem;

            if(mThumb_mc != null)
            {
                mAsset_mc.removeChild(mThumb_mc);
            }

            // A need item with an EvoItem shows that item; otherwise the card from GetDisplayCard
            // is shown.
            if(needItem.EvoItem != null)
            {
                mThumb_mc = CreateEvoItemThumbnailForNeedItem(needItem.EvoItem);
            }
            else
            {
                mThumb_mc = CreateCardThumbnailForNeedItem(needItem.GetDisplayCard());
            }

            mAsset_mc.addChild(mThumb_mc);
            // Runs after the new thumb is added because UpdateCount recolours mThumb_mc.
            UpdateCount();

            // Blinking marks an item that is neither short nor ready-completed; short or completed
            // items stay still with the hand hidden.
            if(!mNeedItem.IsShort && !mNeedItem.IsReadyCompleted())
            {
                StartBlink();
            }
            else
            {
                StopBlink();
            }
        }

        public void UpdateCount()
        {
            mRequiredCount_mc.Update(mNeedItem.Count, mNeedItem.NeedCount);

            // Short items get DARKNESS_COLOR, 90/255 per channel; all others are reset to white.
            if(mNeedItem.IsShort)
            {
                mThumb_mc.colorTransform = Thumbnail.DARKNESS_COLOR;
            }
            else
            {
                mThumb_mc.colorTransform = Thumbnail.NORMAL_COLOR;
            }
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            AddAsset(null);
            AddRequiredCount();
            AddHand();
        }

        private void AddRequiredCount()
        {
            mRequiredCount_mc = new EvolutionNeedItemRequiredCount();
            mAsset_mc.addChild(mRequiredCount_mc);
            mRequiredCount_mc.x = 90f;
            mRequiredCount_mc.y = 190f;
        }

        private EvolutionItemThumbnail CreateEvoItemThumbnailForNeedItem(IEvoItem evoItem)
        {
            EvolutionItemThumbnail thumb = new EvolutionItemThumbnail(true);
            thumb.Update(evoItem, false);
            return thumb;
        }

        private CardThumbnail CreateCardThumbnailForNeedItem(ImmutableCardModel card)
        {
            CardThumbnail thumb = CardThumbnail.Create(null, true, false);
            thumb.Update(card, CardSort.RARITY, 0f);
            return thumb;
        }

        private void AddHand()
        {
            mHand_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "Hand");
            base.addChild(mHand_mc);
            mHand_mc.x = 80f;
            mHand_mc.y = 116f;
            Scale(mHand_mc, 0.62f);
            mHand_mc.visible = false;
        }

        private void StartBlink()
        {
            mHand_mc.visible = true;
            base.addEventListener(CEvent.ENTER_FRAME, (CEvent e) =>
            {
                mThumb_mc.alpha = BlinkView.GetBlinkValue(3.0f, 0.1f, 1f);
                // The hand follows the alpha: an alpha of 1 puts it at y 125, and an alpha of 0.1
                // puts it at 111.5.
                mHand_mc.y = 110f + mThumb_mc.alpha * 15f;
            });
        }

        private void StopBlink()
        {
            mHand_mc.visible = false;
            // Removes every ENTER_FRAME listener on this container, including one added by each
            // StartBlink call.
            base.removeAllEventListeners(CEvent.ENTER_FRAME);
        }
    }
}
