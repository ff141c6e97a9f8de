/*
 * Draws a string by creating one movie clip per character from the SWF and linkage chosen by
 * BitmapTextType. It jumps each clip's "chars_mc" child to the frame numbered by the character
 * code, then lays the clips out in a row by alignment and baseline. Setting Text rebuilds
 * everything in a fresh child container and then reapplies the font scale and the max-width fit.
 * FontSize, CharRotation and AdjustMaxWidth are read during that rebuild, so they should be set
 * before Text.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /**
	 * ビットマップフォント画像を一文字ずつ並べてテキストを表示する
	 **/
	public class BitmapText : AppDisplayObjectContainer
    {
        /// <summary>
        /// Applied to every character clip in Arrange, so it takes effect only on the next Text
        /// assignment.
        /// </summary>
        public float CharRotation = 0;

        /// <summary>
        /// Multiplier on each character's width that gives the horizontal advance. It is set per
        /// type in the constructor.
        /// </summary>
        private float LetterSpace;

        private string[] mPathAndSwfName;
        private string mLinkageName;

        private TextAlignment Align;
        private TextBaseline mBaseline;
        private AppDisplayObjectContainer mContainer_mc;

        /// <summary>
        /// Values of 0 or below mean no width limit, because AdjustMaxWidth only fits when 0 &lt;
        /// mMaxWidth.
        /// </summary>
        private float mMaxWidth = -1f;
        private string mText = string.Empty;
        /// <summary>
        /// Stays 0 until FontSize is called. While it is 0, AdjustMaxWidth does not reapply a font
        /// scale.
        /// </summary>
        private float mScaleByFontSize;
        private int mFontSize;

        public BitmapText(BitmapTextType type, TextAlignment align = TextAlignment.Left, TextBaseline baseline = TextBaseline.MIDDLE)
        {
            Type = type;
            switch (Type)
            {
                case BitmapTextType.COUNTER:
                    mPathAndSwfName = LinkageSWF.PVP_READY;
                    mLinkageName = "Counter";
                    // letterSpaceはmcの中で各フレームごとに動的にサイズを変えてるmcもあってうまく取れなかったので、それぞれの値を調整してください
                    LetterSpace = 1.0f;
                    break;
                case BitmapTextType.POWER_UP:
                    mPathAndSwfName = LinkageSWF.CARD_DETAIL;
                    mLinkageName = "UpNumbers";
                    LetterSpace = 0.8f;
                    break;
                case BitmapTextType.PIECE:
                    mPathAndSwfName = LinkageSWF.MAIN_PIECE;
                    mLinkageName = "PieceNumbers";
                    LetterSpace = 0.8f;
                    break;
                case BitmapTextType.STAGE_NO:
                    mPathAndSwfName = LinkageSWF.MAIN_NUMBERS;
                    mLinkageName = "StageNumbers";
                    LetterSpace = 0.9f;
                    break;
            }
            Align = align;
            mBaseline = baseline;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public BitmapTextType Type
        {
            get;
            private set;
        }

        public AppDisplayObjectContainer Container
        {
            get
            {
                return mContainer_mc;
            }
        }

        /// <summary>
        /// Scale is size divided by normal. For example, FontSize(50) gives 0.5, which is applied
        /// to this whole object.
        /// </summary>
        public void FontSize(int size, int normal = 100)
        {
            mFontSize = size;
            mScaleByFontSize = mFontSize * 1f / normal;
            Scale(this, mScaleByFontSize);
        }

        /// <summary>
        /// Each character becomes its own clip whose "chars_mc" stops at the frame equal to the
        /// char code, so '5' goes to frame 53. An empty string leaves an empty container. For right
        /// alignment the list is reversed, so clips are placed from the last character leftward.
        /// </summary>
        public string Text
        {
            get
            {
                return mText;
            }
            set
            {
                mText = value;
                AddContainer();
                var list = new List<MovieClip>();
                float width = float.MinValue;
                float height = float.MinValue;
                foreach (char c in mText)
                {
                    MovieClip mc = LinkageSWF.CreateMovieClip(mPathAndSwfName, mLinkageName);
                    MovieClip charMc = mc.getChildByName<MovieClip>("chars_mc");
                    // とりあえず全部一文字ずつ１フレームにキャラの見た目を持つというのを前提にしている
                    charMc.gotoAndStop((int)c);
                    mc.mouseEnabled = false;
                    mContainer_mc.addChild(mc);
                    charMc.name = c + string.Empty;
                    width = Mathf.Max(GetWidth(charMc), width);
                    height = Mathf.Max(mc.height, height);
                    list.Add(mc);
                }

                if (Align == TextAlignment.Right)
                {
                    list.Reverse();
                }

                Arrange(list, width, height);
                AdjustMaxWidth(mMaxWidth);
            }
        }

        /// <summary>
        /// Reapplies the font scale first. If the text is still wider than the limit, it resets the
        /// scale to 1, measures the width and scales by the limit divided by that width. Example: a
        /// limit of 200 and an unscaled width of 400 give a scale of 0.5, which replaces the font
        /// scale.
        /// </summary>
        public void AdjustMaxWidth(float maxWidth)
        {
            mMaxWidth = maxWidth;
            if (mScaleByFontSize != 0)
            {
                Scale(this, mScaleByFontSize);
            }
            if (0 < mMaxWidth && width > mMaxWidth)
            {
                Scale(this, 1);
                var mx = mMaxWidth / width;
                Scale(this, mx);
            }
        }

        /// <summary>
        /// Replaces the previous container, so clips from the old text are no longer shown.
        /// </summary>
        private void AddContainer()
        {
            if (mContainer_mc != null)
            {
                removeChild(mContainer_mc);
                mContainer_mc = null;
            }
            mContainer_mc = new AppDisplayObjectContainer();
            addChild(mContainer_mc);
        }

        /// <summary>
        /// For Left and Center, each clip is placed and then the cursor moves right. For Right, the
        /// cursor first moves left by a negative advance, so the text ends at x 0. Center then
        /// shifts every clip left by half the container width. Example: two left-aligned characters
        /// 20 wide with LetterSpace 0.8 land at x 0 and 16.
        /// </summary>
        private void Arrange(List<MovieClip> list, float maxCharWidth, float maxCharHeight)
        {
            int posX = 0;
            foreach (MovieClip mc in list)
            {
                if (Align == TextAlignment.Right)
                {
                    posX += UpdateCursor(mc);
                }

                mc.x = posX;
                SetBaseline(mc, maxCharHeight);
                mc.rotation = CharRotation;

                if (Align == TextAlignment.Left || Align == TextAlignment.Center)
                {
                    posX += UpdateCursor(mc);
                }
            }

            if (Align == TextAlignment.Center)
            {
                int halfWidth = (int)(mContainer_mc.width * 0.5f);
                foreach (MovieClip mc in list)
                {
                    mc.x -= halfWidth;
                }
            }
        }

        /// <summary>
        /// Returns the advance as an int, truncated. It is positive for Left and Center and
        /// negative for Right.
        /// </summary>
        private int UpdateCursor(MovieClip mc)
        {
            int posX = 0;
            float mw = GetWidth(mc);
            switch (Align)
            {
                case TextAlignment.Center:
                case TextAlignment.Left:
                    posX += mc == null ? 0 : (int)(mw * LetterSpace);
                    break;
                case TextAlignment.Right:
                    posX -= (int)(mw * LetterSpace);
                    break;
            }
            return posX;
        }

        /// <summary>
        /// A clip that measures 0 wide counts as half the scaled font size. For example, after
        /// FontSize(50) it counts as 50 × 0.5 × 0.5 = 12.5.
        /// </summary>
        private float GetWidth(MovieClip mc)
        {
            if (mc == null)
            {
                return 0;
            }
            var width = mc.width;
            return width == 0 ? mFontSize * mScaleByFontSize * 0.5f : width;
        }

        /// <summary>
        /// MIDDLE centres each clip vertically on y 0. BOTTOM works out to y = −height, so every
        /// clip's bottom sits at 0. Any other baseline leaves y unchanged.
        /// </summary>
        private void SetBaseline(MovieClip mc, float maxCharHeight)
        {
            switch (mBaseline)
            {
                case TextBaseline.MIDDLE:
                    mc.y = -mc.height * 0.5f;
                    break;
                case TextBaseline.BOTTOM:
                    mc.y = -maxCharHeight;
                    mc.y += maxCharHeight - mc.height;
                    break;
            }
        }
	}
}
