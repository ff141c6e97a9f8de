/*
 * Gold reward tile that draws the GoldThumbnail clip and shows an amount through the base
 * Thumbnail text.
 */
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class GoldThumbnail : Thumbnail
    {
        public GoldThumbnail()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void Update(long amount)
        {
            // No cross prefix here, so 500 is shown as "500" rather than "x500".
            UpdateAmount(amount, false);
        }

        protected virtual void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "GoldThumbnail"));
        }
    }
}
