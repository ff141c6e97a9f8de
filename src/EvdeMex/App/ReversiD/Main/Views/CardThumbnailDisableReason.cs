/*
 * Overlay that shows a clip for the reason a card cannot be chosen. Setting Reason rebuilds the
 * clip only when the value changes. OK and several other reasons show nothing, and any other
 * reason loads a symbol named from the enum name.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CardThumbnailDisableReason : AppDisplayObjectContainer
    {
        private CardDisableReason mReason;
        private MovieClip mReason_mc;

        public CardThumbnailDisableReason()
        {
        }

        public override void Destroy()
        {
            RemoveReason();
            base.Destroy();
        }

        public CardDisableReason Reason
        {
            get { return mReason; }
            set
            {
                // Setting the same value keeps the current clip instead of rebuilding it.
                if (mReason == value)
                {
                    return;
                }
                mReason = value;
                this.AddReason();
            }
        }

        void AddReason()
        {
            this.RemoveReason();
            // These reasons show no clip. CardThumbnail still darkens the tile for any reason
            // other than OK.
            if (mReason == CardDisableReason.OK
                || mReason == CardDisableReason.USELESS
                || mReason == CardDisableReason.REINFORCE_CARDTYPE
                || mReason == CardDisableReason.MISMATCH_ITEM
                || mReason == CardDisableReason.SHORT_GOLD
                || mReason == CardDisableReason.MAX_SELECTED)
            {
                return;
            }
            // If creating the clip throws, for example for a reason with no matching symbol, the
            // exception is caught and the overlay stays empty.
            try {
                string path = "PieceDisableReason_" + mReason.ToString();
                mReason_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE,path);
                this.addChild(mReason_mc);
                mReason_mc.mouseEnabled = false;
            } catch (Exception) {
            }
        }

        void RemoveReason()
        {
            if (mReason_mc != null)
            {
                this.removeChild(this.mReason_mc);
                mReason_mc = null;
            }
        }

    }
}
