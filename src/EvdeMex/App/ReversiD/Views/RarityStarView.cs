/*
 * Draws a row of star icons whose count equals the rarity, in a style-specific icon from
 * IconFactory. The spacing depends on the style, and the row is rebuilt only when the rarity
 * changes.
 */
using EvdeMex.App.ReversiD.Views;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Views
{
    public class RarityStarView : AppDisplayObjectContainer
    {
        private int mRarity;
        private RarityStarStyle mStyle;
        private List<pumpkin.display.MovieClip> mStars;
        private int mMargin;

        //Life cycle
        public RarityStarView(RarityStarStyle style)
        {
            mStyle = style;
            mStars = new List<pumpkin.display.MovieClip>();

            switch (mStyle)
            {
                case RarityStarStyle.PLAIN:
                    // PLAIN stars have a 3-unit gap, and EMBOSS stars overlap by 6 units. Any
                    // other style gets a margin of 0.
                    mMargin = 3;
                    break;
                case RarityStarStyle.EMBOSS:
                    mMargin = -6;
                    break;
                default:
                    break;
            }
        }

        //Public API
        public void Update(int newRarity)
        {
            // Unchanged rarity skips the rebuild, and since mRarity starts at 0, Update(0) on a
            // new view draws nothing.
            if (mRarity == newRarity)
            {
                return;
            }

            mRarity = newRarity;

            foreach (var mc in mStars)
            {
                // Old stars are detached from the view but not destroyed.
                this.removeChild(mc);
            }

            mStars = new List<pumpkin.display.MovieClip>();

            // Zero or negative rarity leaves the row empty.
            for (int i = 0; i < mRarity; i++)
            {
                var star_mc = IconFactory.Star(mStyle);
                this.addChild(star_mc);
                // Each star is offset by its width plus the margin: 40-wide EMBOSS stars sit at 0,
                // 34 and 68.
                star_mc.x = i * (star_mc.width + mMargin);
                mStars.Add(star_mc);
            }
        }
    }
}
