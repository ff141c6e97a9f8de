/*
 * Ticket reward tile that draws the OthellotoTicketThumbnail clip and shows a count through the
 * base Thumbnail text.
 */
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class OthellotoTicketThumbnail : Thumbnail
    {
        public OthellotoTicketThumbnail()
        {
            AddChildren();
        }

        public void Update(long amount)
        {
            // Uses the default cross, so 2 reads "x2".
            UpdateAmount(amount);
        }

        protected virtual void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "OthellotoTicketThumbnail"));
        }
    }
}
