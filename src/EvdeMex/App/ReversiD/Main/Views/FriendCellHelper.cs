/*
 * Manages three helper-card thumbnails, one each for GOD, DEMON and DRAGON, inside a given asset.
 * They are created once in the constructor at fixed x positions and kept in mHelperDic by tribe.
 * Update shows or hides each thumbnail depending on whether the helper has a card for that tribe.
 * Tapping a thumbnail passes its card to the optional callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using pumpkin.display;
using pumpkin.text;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;

using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class FriendCellHelper : AppDisplayObjectContainer
    {
        private Action<ImmutableCardModel> mHelperCardCallback;
        /// <summary>
        /// UpdateAt indexes this map directly, so only the three tribes created in AddHelper can be
        /// looked up.
        /// </summary>
        private Dictionary<Tribe, CardThumbnail> mHelperDic = new Dictionary<Tribe, CardThumbnail>();

        public FriendCellHelper(MovieClip asset, Action<ImmutableCardModel> helperCardCallback = null) : base(asset)
        {
            mHelperCardCallback = helperCardCallback;
            AddHelper();
        }

        public override void Destroy()
        {
            RemoveHelper();
            base.Destroy();
        }

        public virtual void Update(IHelper helper)
        {
            UpdateAt(Tribe.GOD, helper);
            UpdateAt(Tribe.DEMON, helper);
            UpdateAt(Tribe.DRAGON, helper);
        }

        private void AddHelper()
        {
            // Thumbnails sit 140 apart, at x = 125, 265 and 405.
            CreateCardThumbnail(Tribe.GOD, 125);
            CreateCardThumbnail(Tribe.DEMON, 265);
            CreateCardThumbnail(Tribe.DRAGON, 405);
        }

        private void CreateCardThumbnail(Tribe tribe, float toX)
        {
            var card = CardThumbnail.Create((sender) =>
            {
                if (mHelperCardCallback != null)
                {
                    mHelperCardCallback(sender.Card);
                }
            });

            // Thumbnails are locked when no callback is supplied, and unlocked otherwise.
            card.Lock(mHelperCardCallback == null);
            card.x = toX;
            card.y = 13;
            Scale(card, 0.62f);

            mAsset_mc.addChild(card);
            mHelperDic[tribe] = card;
        }

        private void RemoveHelper()
        {
            mHelperDic.Values.ToList().ForEach(card =>
            {
                card.visible = true;
                card.Destroy();
            });
            // Once cleared, the map holds no thumbnails, so Update must not be called after
            // Destroy.
            mHelperDic.Clear();
        }

        private void UpdateAt(Tribe tribe, IHelper helper)
        {
            var card = mHelperDic[tribe];
            // A null helper hides all three thumbnails.
            if (helper == null)
            {
                card.visible = false;
                return;
            }

            // A missing card for this tribe hides only this thumbnail and leaves the other two as
            // they are.
            var helperCard = helper[tribe];
            var isVisible = (helperCard != null);
            card.visible = isVisible;
            if (isVisible)
            {
                card.Update(helperCard, CardSort.GETTIME, 0);
            }
        }
    }
}
