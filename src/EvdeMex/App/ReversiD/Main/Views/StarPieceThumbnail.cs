/*
 * Star piece reward tile whose clip depends on the sale flag: StarPieceSaleThumbnail when it is
 * true, StarPieceThumbnail otherwise.
 */
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class StarPieceThumbnail : Thumbnail
    {
        private bool mIsSale;
        public StarPieceThumbnail(bool isSale = false)
        {
            // Must be set before AddChildren, which reads it to choose the clip.
            mIsSale = isSale;
            AddChildren();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected virtual void AddChildren()
        {
            string linkage = mIsSale ? "StarPieceSaleThumbnail" : "StarPieceThumbnail";
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, linkage));
        }
    }
}
