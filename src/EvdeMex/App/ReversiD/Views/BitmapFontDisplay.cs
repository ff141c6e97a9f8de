using System.Collections.Generic;
using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// A number (or a label such as "pt" or "ranking") drawn with the glyph clips of a number
    /// style: one clip a character, taken from BitmapFontMCPool and set to the character's frame,
    /// laid out left to right and aligned on x = 0 by Align. Size is the height the text is drawn
    /// at; the style's own height is the number in its name (GOLD164 is 164).
    /// </summary>
    public class BitmapFontDisplay : DisplayObjectContainer
    {
        private readonly string[] mPathAndSwfName;
        private readonly NumberStyle mStyle;
        private readonly float mLetterSpace;
        private readonly float mBaseSize;
        private readonly List<MovieClip> mGlyphs = new List<MovieClip>();
        private readonly DisplayObjectContainer mGlyphs_mc = new DisplayObjectContainer();
        private DisplayObjectContainer mLabel_mc;
        private DisplayObject mLabel;
        private string mString = string.Empty;
        private float mSize;
        private float mWidth;

        public static BitmapFontDisplay Create(string[] pathAndSwfName, NumberStyle style, Align align = Align.LEFT, float stride = 1f)
        {
            return new BitmapFontDisplay(pathAndSwfName, style, align, stride);
        }

        public static BitmapFontDisplay Create(NumberStyle style, Align align, float stride = 1f)
        {
            return new BitmapFontDisplay(LinkageSWF.MAIN_NUMBERS, style, align, stride);
        }

        protected BitmapFontDisplay(string[] pathAndSwfName, NumberStyle style, Align align, float letterSpace)
        {
            mPathAndSwfName = pathAndSwfName;
            mStyle = style;
            Align = align;
            mLetterSpace = letterSpace;
            mBaseSize = BaseSizeOf(style);
            mSize = mBaseSize;
            addChild(mGlyphs_mc);
        }

        public NumberStyle Style
        {
            get { return mStyle; }
        }

        public Align Align { get; set; }

        /// <summary>
        /// The text shown; setting it lays the glyphs out again.
        /// </summary>
        public string String
        {
            get { return mString; }
            set
            {
                mString = value ?? string.Empty;
                Build();
            }
        }

        public int Num
        {
            get
            {
                int num;
                return int.TryParse(mString, out num) ? num : 0;
            }
            set { String = value.ToString(); }
        }

        /// <summary>
        /// The height the glyphs are drawn at.
        /// </summary>
        public float Size
        {
            get { return mSize; }
            set
            {
                mSize = value;
                Arrange();
            }
        }

        /// <summary>
        /// The laid-out width of the glyphs, at Size.
        /// </summary>
        public float Width
        {
            get { return mWidth * Scale; }
        }

        public DisplayObject Label
        {
            get { return mLabel; }
        }

        /// <summary>
        /// Puts a label (a unit such as "pt") after the last glyph.
        /// </summary>
        public void AddLabel(DisplayObject label)
        {
            if (mLabel_mc == null)
            {
                mLabel_mc = new DisplayObjectContainer();
                addChild(mLabel_mc);
            }
            if (mLabel != null && mLabel.parent == mLabel_mc)
            {
                mLabel_mc.removeChild(mLabel);
            }
            mLabel = label;
            mLabel_mc.addChild(label);
            Arrange();
        }

        /// <summary>
        /// Places the glyphs by Align and Size: LEFT starts at 0, RIGHT ends at 0, CENTER centres on 0.
        /// </summary>
        public void Arrange()
        {
            float advance = 0f;
            for (int i = 0; i < mGlyphs.Count; i++)
            {
                var glyph = mGlyphs[i];
                glyph.x = advance;
                glyph.y = 0f;
                advance += GlyphWidth(glyph) * mLetterSpace;
            }
            mWidth = advance;

            float scale = Scale;
            mGlyphs_mc.scaleX = mGlyphs_mc.scaleY = scale;

            float width = mWidth * scale;
            switch (Align)
            {
                case Align.RIGHT:
                    mGlyphs_mc.x = -width;
                    break;
                case Align.CENTER:
                    mGlyphs_mc.x = -width / 2f;
                    break;
                default:
                    mGlyphs_mc.x = 0f;
                    break;
            }

            if (mLabel_mc != null)
            {
                mLabel_mc.x = mGlyphs_mc.x + width;
                mLabel_mc.scaleX = mLabel_mc.scaleY = 1f;
            }
        }

        /// <summary>
        /// Returns the glyph clips to the pool and takes this display off its parent.
        /// </summary>
        public virtual void Destroy()
        {
            ClearGlyphs();
            var label = mLabel as BitmapFontDisplay;
            if (label != null)
            {
                label.Destroy();
            }
            mLabel = null;
            if (parent != null)
            {
                parent.removeChild(this);
            }
        }

        private float Scale
        {
            get { return mBaseSize > 0f ? mSize / mBaseSize : 1f; }
        }

        private void Build()
        {
            ClearGlyphs();
            foreach (var key in Split(mString))
            {
                var glyph = CheckOut(key);
                glyph.gotoAndStop(key);
                mGlyphs.Add(glyph);
                mGlyphs_mc.addChild(glyph);
            }
            Arrange();
        }

        private MovieClip CheckOut(string key)
        {
            if (LinkageSWF.IsLoadedSwf(mPathAndSwfName))
            {
                return BitmapFontMCPool.Instance.CheckOut(mStyle, mStyle, key, mPathAndSwfName);
            }
            return new MovieClip();
        }

        private void ClearGlyphs()
        {
            foreach (var glyph in mGlyphs)
            {
                if (glyph.parent != null)
                {
                    glyph.parent.removeChild(glyph);
                }
                BitmapFontMCPool.Instance.CheckIn(glyph);
            }
            mGlyphs.Clear();
        }

        /// <summary>
        /// A label word ("pt", "ranking", "win") is one glyph; anything else is one a character.
        /// </summary>
        private static IEnumerable<string> Split(string value)
        {
            foreach (NumberDisplayLabel label in System.Enum.GetValues(typeof(NumberDisplayLabel)))
            {
                if (label != NumberDisplayLabel.UNKNOWN && value == label.ToString().ToLowerInvariant())
                {
                    yield return value;
                    yield break;
                }
            }
            foreach (char c in value)
            {
                yield return c.ToString();
            }
        }

        /// <summary>
        /// A glyph's own width; a blank one (its art missing) counts as 0.6 of the style's height
        /// a character, so that the text still takes its room.
        /// </summary>
        private float GlyphWidth(MovieClip glyph)
        {
            float width = glyph.width;
            if (width <= 0f)
            {
                width = mBaseSize * 0.6f;
            }
            return width;
        }

        private static float BaseSizeOf(NumberStyle style)
        {
            string name = style.ToString();
            int start = -1;
            int end = -1;
            for (int i = 0; i < name.Length; i++)
            {
                if (char.IsDigit(name[i]))
                {
                    if (start < 0)
                    {
                        start = i;
                    }
                    end = i;
                }
                else if (start >= 0)
                {
                    break;
                }
            }
            int size;
            if (start >= 0 && int.TryParse(name.Substring(start, end - start + 1), out size))
            {
                return size;
            }
            return 100f;
        }
    }
}
