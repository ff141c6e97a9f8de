/*
 * Draws a count badge whose background stretches to fit the number. The background is a left cap,
 * a stretchable body and a right cap from one clip, with a bitmap-font number drawn over them. The
 * badge stays hidden until Update receives a count above zero.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BadgeNumberView : AppDisplayObjectContainer
    {
        private MovieClip mBase_mc;
        private MovieClip mBaseLeft_mc;
        private MovieClip mBaseRight_mc;
        private MovieClip mBaseBody_mc;
        private BitmapFontDisplay mCount_txt;

        public BadgeNumberView()
        {
            AddChildren();
            this.visible = false;
        }

        public override void Destroy() {
            RemoveCount();
            base.Destroy();
        }

        public void Update(int count)
        {
            mCount_txt.Num = count;
            // The body is 6 px wider than the number, and each cap sits 2 px inside the body's
            // half-width. A 30 px number gives a 36 px body with caps at x = -16 and 16.
            mBaseBody_mc.width = mCount_txt.width + 6f;
            mBaseLeft_mc.x = -mBaseBody_mc.width * 0.5f + 2f;
            mBaseRight_mc.x = mBaseBody_mc.width * 0.5f - 2f;
            // Zero or negative counts hide the badge, but GetCount still returns the stored
            // number.
            this.visible = count > 0;
        }

        public int GetCount()
        {
            return mCount_txt.Num;
        }

        private void AddChildren()
        {
            MovieClip asset = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "BadgeNumber_Boarder");
            // Mouse input is turned off on the clip and its children so the badge takes no
            // touches.
            asset.mouseChildrenEnabled = false;
            asset.mouseEnabled = false;
            AddAsset(asset);
            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
            mBaseLeft_mc = AsMovieClip(mBase_mc, "left_mc");
            mBaseBody_mc = AsMovieClip(mBase_mc, "body_mc");
            mBaseRight_mc = AsMovieClip(mBase_mc, "right_mc");
            AddCount();
        }

        private void AddCount()
        {
            mCount_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.WHITE100, Align.CENTER);
            mCount_txt.Size = 43;
            mCount_txt.y = -22;
            mAsset_mc.addChild(mCount_txt);
        }

        private void RemoveCount()
        {
            if (mCount_txt != null)
            {
                mCount_txt.Destroy();
                mAsset_mc.removeChild(mCount_txt);
                mCount_txt = null;
            }
        }
    }
}
