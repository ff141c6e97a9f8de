/*
 * Sale box tile that loads the SaleBoxThumbnail clip from the PURCHASE library as its asset and
 * adds nothing else.
 */
using UnityEngine;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using pumpkin.display;
using pumpkin.events;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class SaleBoxThumbnail : Thumbnail
    {
        public SaleBoxThumbnail()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PURCHASE, "SaleBoxThumbnail"));
        }
    }
}
