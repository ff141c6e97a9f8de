/*
 * Lays out card thumbnails in a grid inside a footer slot, keyed by each card's unique id. The
 * grid constants are chosen once from the slot style in the constructor. AddCard places a new
 * thumbnail at the next grid index. RemoveCard destroys one thumbnail and re-places the rest in
 * the dictionary's enumeration order. ClearAll, which Destroy also calls, removes and destroys
 * every thumbnail.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CardBoxFooterSlotView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Keyed by UqId; adding a card whose id is already present does nothing.
        /// </summary>
        public Dictionary<string, CardThumbnail> Cards { get; private set; }

        float mThumbScale;

        int mSlotCols;
        float mColSpace;
        float mColOffset;
        float mRowSpace;
        float mRowOffset;

        public CardBoxFooterSlotView(CardSlotStyle style)
        {
            SetLayoutInfo(style);
            Cards = new Dictionary<string, CardThumbnail>();
            AddChildren();
        }

        public override void Destroy()
        {
            ClearAll();
            base.Destroy();
        }

        public void ClearAll()
        {
            foreach (KeyValuePair<string, CardThumbnail> kv in Cards)
            {
                mAsset_mc.removeChild(kv.Value);
                kv.Value.Destroy();
            }
            Cards.Clear();
        }

        public void AddCard(ImmutableCardModel card)
        {
            if (Cards.ContainsKey(card.UqId))
            {
                return;
            }

            var th = CardThumbnail.Create(null, false, false);
            // The current count is the next free index, so a new card goes after the existing
            // ones.
            Vector2 pos = GetPosition(Cards.Count);
            th.x = pos.x;
            th.y = pos.y;
            th.StatusHidden = true;
            mAsset_mc.addChild(th);
            th.Update(card, CardSort.GETTIME, 0f);
            // The thumbnail is scaled after Update, so the style's scale applies to whatever
            // Update drew.
            Scale(th, mThumbScale);

            Cards.Add(card.UqId, th);
        }

        public void RemoveCard(ImmutableCardModel card)
        {
            if (!Cards.ContainsKey(card.UqId))
            {
                return;
            }
            CardThumbnail th = Cards[card.UqId];
            mAsset_mc.removeChild(th);
            th.Destroy();

            Cards.Remove(card.UqId);

            // Repacks the remaining thumbnails into indices 0..n-1 following the dictionary's
            // enumeration order.
            int p = 0;
            foreach (KeyValuePair<string, CardThumbnail> kv in Cards)
            {
                Vector2 pos = GetPosition(p++);
                kv.Value.x = pos.x;
                kv.Value.y = pos.y;
            }
        }

        void AddChildren()
        {
            AddAsset(null);
        }

        /// <summary>
        /// Index runs row by row. For the deck-edit style (8 columns), index 10 gives column 2, row
        /// 1, which is (2*81.3+1, 1*85) = (163.6, 85). Integer division already floors, and for the
        /// favorite style the row spacing of 0 keeps y at 15 for every row.
        /// </summary>
        Vector2 GetPosition(int index)
        {
            int x = index % mSlotCols;
            float y = Mathf.FloorToInt(index / mSlotCols);
            return new Vector2(x * mColSpace + mColOffset, y * mRowSpace + mRowOffset);
        }

        void SetLayoutInfo(CardSlotStyle style)
        {
            switch (style)
            {
                case CardSlotStyle.CARD_BOX_SALE_SLOT:
                case CardSlotStyle.DECK_EDIT_SLOT:
                    mThumbScale = 0.4f;
                    mSlotCols = 8;
                    mColSpace = 81.3f;
                    mColOffset = 1.0f;
                    mRowSpace = 85.0f;
                    mRowOffset = 0.0f;
                    break;

                case CardSlotStyle.FAVORITE_SLOT:
                    mThumbScale = 0.5f;
                    mSlotCols = 6;
                    mColSpace = 106.0f;
                    mColOffset = 40.0f;
                    mRowSpace = 0.0f;
                    mRowOffset = 15.0f;
                    break;

                default:
                    break;
            }
        }
    }
}
