/*
 * Rarity badge whose asset frame is the rarity enum value. If the inner "base_mc" at that frame
 * has more than one frame, it also starts BlinkFrame on it.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    //カードのランクバッジview
    public class CardRarityBadge : BlinkView
    {
        private RarityType mRarity;
        private MovieClip mBase_mc;
        public CardRarityBadge(MovieClip asset) : base(asset)
        {
            asset.stop();
        }

        #region Destroy
        public override void Destroy()
        {
            base.Destroy();
        }
        #endregion

        #region Update
        /// <summary>
        /// A repeated rarity returns early. Because mRarity starts at RarityType's default value, a
        /// first call with that value also changes nothing.
        /// </summary>
        public void Update(RarityType rarityType)
        {
            if (mRarity == rarityType)
            {
                return;
            }

            mRarity = rarityType;
            (mAsset_mc as MovieClip).gotoAndStop((int)mRarity);
            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
            if (mBase_mc.totalFrames > 1)
            {
                BlinkFrame(mBase_mc);
            }
        }
        #endregion
    }
}
