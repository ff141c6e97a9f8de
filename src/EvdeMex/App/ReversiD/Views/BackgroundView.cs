/*
 * Full-stage background. A base clip, chosen and tinted by style, is kept as the bottom child.
 * Each style change removes the old base and builds a new one, stretched to the stage size. Alpha
 * and the mouse flag carry over from the previous base.
 */
using UnityEngine;

using pumpkin.display;

using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Views
{
    public class BackgroundView : AppDisplayObjectContainer
    {
        BackgroundStyle mStyle;
        MovieClip mBase_mc;

        /// <summary>
        /// The default background is the brown pattern at full alpha, accepting input.
        /// </summary>
        public BackgroundView()
        {
            AddBase(EvdeMex.App.ReversiD.Views.BackgroundStyle.PATTERN_BROWN, 1f, true);
        }

        /// <summary>
        /// Wraps a given clip as the asset instead of building a base, so mBase_mc stays null on
        /// this path.
        /// </summary>
        public BackgroundView(MovieClip asset) : base(asset)
        {
            Layout();
        }

        /// <summary>
        /// 白を黒に変化させる背景を取得
        /// </summary>
        /// <param name="alpha">背景透明度.</param>
        public BackgroundView(float alpha, bool mouseEnabled = true)
        {
            AddBase(EvdeMex.App.ReversiD.Views.BackgroundStyle.BLACK, alpha, mouseEnabled);
        }

		public BackgroundView(BackgroundStyle style, float alpha = 1f, bool mouseEnabled = true)
        {
            AddBase(style, alpha, mouseEnabled);
        }

		public override void Destroy ()
		{
			base.Destroy ();
		}

		public void ChangeStyle(BackgroundStyle newStyle)
        {
            // Nothing happens when the style is unchanged or is NON_USER; otherwise the current
            // alpha and mouse flag are reused for the new base.
            if (mStyle == newStyle || newStyle == BackgroundStyle.NON_USER)
            {
                return;
            }

            AddBase(newStyle, mBase_mc.alpha, mBase_mc.mouseEnabled);
        }

        void AddBase(BackgroundStyle newStyle, float toAlpha, bool mouseEnabled = true)
        {
            // The old base is removed first so that only one base clip is ever a child.
            RemoveBase();
            mStyle = newStyle;

            Color baseColor = Color.white;
            string mcName = string.Empty;

            switch (newStyle)
            {
                case EvdeMex.App.ReversiD.Views.BackgroundStyle.WHITE:
                    mcName = "WhiteRectangle";
                    break;

                case EvdeMex.App.ReversiD.Views.BackgroundStyle.PATTERN_BROWN:
                // GOD shares the brown pattern and its tint.
                case BackgroundStyle.GOD:
                    mcName = "NormalBg";
                    baseColor = ColorUtils.HexToColor(0xd3a374);
                    break;

                case EvdeMex.App.ReversiD.Views.BackgroundStyle.PATTERN_RED:
                    mcName = "NormalBg";
                    baseColor = ColorUtils.HexToColor(0xdb9681);
                    break;

                case EvdeMex.App.ReversiD.Views.BackgroundStyle.EVENT:
                    mcName = "NormalBg";
                    baseColor = ColorUtils.HexToColor(0xaa9e92);
                    break;

                // 悪魔
                case EvdeMex.App.ReversiD.Views.BackgroundStyle.DEMON:
                    mcName = "NormalBg";
                    baseColor = ColorUtils.HexToColor(0xad74a9);
                    break;
                    
                // 龍
                case EvdeMex.App.ReversiD.Views.BackgroundStyle.DRAGON:
                    mcName = "NormalBg";
                    baseColor = ColorUtils.HexToColor(0xb55c5f);
                    break;
                    
                case EvdeMex.App.ReversiD.Views.BackgroundStyle.BLACK:
                    mcName = "BlackRectangle";
                    baseColor = Color.black;
                    break;

                // Any style without a case, NON_USER included when passed to a constructor, gets
                // the white rectangle with no tint.
                default:
                    mcName = "WhiteRectangle";
                    break;
            }

            mBase_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, mcName);

            // White as the default tint leaves the clip's own colours as they are.
            mBase_mc.colorTransform = baseColor;
            // Index 0 places the base behind every other child of this view.
            addChildAt(mBase_mc, 0);
            mBase_mc.alpha = toAlpha;
            // The base is stretched to the full stage size whatever the clip's own size.
            mBase_mc.width = LayoutUtils.STAGE_W;
            mBase_mc.height = LayoutUtils.STAGE_H;
            mBase_mc.mouseEnabled = mouseEnabled;
        }

        void RemoveBase()
        {
            if (mBase_mc != null)
            {
                removeChild(mBase_mc);
                mBase_mc = null;
            }
        }
    }
}
