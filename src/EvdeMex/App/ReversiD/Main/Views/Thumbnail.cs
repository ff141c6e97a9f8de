/*
 * Base for the reward and item tiles. Subclasses supply an asset clip, and this class adds an
 * optional hole clip behind it and an optional amount text on it, both created on first use and
 * removed in Destroy. It also holds the two tints that callers assign to colorTransform.
 */
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class Thumbnail : AppDisplayObjectContainer
    {
        public static readonly Color NORMAL_COLOR = Color.white;
        /// <summary>
        /// 90/255 per channel, about 35% brightness; EvolutionNeedItemThumbnail uses it for short
        /// items.
        /// </summary>
        public static readonly Color DARKNESS_COLOR = new Color(90 / 255f, 90 / 255f, 90 / 255f);

        protected MovieClip mHole_mc;
        protected BitmapText mAmount_mc;

        public Thumbnail()
        {
        }

        public int Index { get; set; }
        public override void Destroy()
        {
            RemoveAmount();
            RemoveHole();
            base.Destroy();
        }

        public virtual void AddHole()
        {
            // A second call does nothing, so at most one hole is added.
            if(mHole_mc != null)
            {
                return;
            }
            mHole_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ThumbnailHole");
            // Index 0 places the hole behind everything already in the asset.
            mAsset_mc.addChildAt(mHole_mc, 0);
            mHole_mc.x = -10f;
            mHole_mc.y = 10f;
        }

        public virtual void RemoveHole()
        {
            if(mHole_mc != null)
            {
                mAsset_mc.removeChild(mHole_mc);
            }
        }

        public void UpdateAmount(long amount, bool useCross = true)
        {
            // The text is created on the first call and reused after that.
            if(mAmount_mc == null)
            {
                AddAmount();
            }
            // With useCross, 12 shows as "x12"; without it, as "12".
            mAmount_mc.Text = (useCross ? "x" : string.Empty) + amount;
        }

        protected void AddAmount()
        {
            mAmount_mc = new BitmapText(BitmapTextType.PIECE, TextAlignment.Right, TextBaseline.BOTTOM);
            mAsset_mc.addChild(mAmount_mc);
            mAmount_mc.x = 175f;
            mAmount_mc.y = 160f;
        }

        protected void RemoveAmount()
        {
            if(mAmount_mc != null)
            {
                // Destroyed and nulled, so a later UpdateAmount builds a fresh text.
                mAmount_mc.Destroy();
                mAsset_mc.removeChild(mAmount_mc);
                mAmount_mc = null;
            }
        }
    }
}
