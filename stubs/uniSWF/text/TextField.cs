// Stand-in for uniSWF's text (not uniSWF's code): a TextField keeps its text, format, colours
// and box (and, like any container, children); the size of the text is estimated from the format (no font is drawn).
using System;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;

namespace pumpkin.text
{
	public static class TextFieldAlign
	{
		public const int LEFT = 0;
		public const int CENTER = 1;
		public const int RIGHT = 2;
	}

	public enum TextFieldType
	{
		DYNAMIC,
		INPUT,
	}

	public class TextFormat
	{
		public string font;
		public float size = 12f;
		public Color color = Color.black;
		public int align = TextFieldAlign.LEFT;
		public bool wordWrap;
		public float letterSpacing;
		public float swfTTFLineMultiplier = 1f;
		public bool charClip;

		public TextFormat clone()
		{
			return (TextFormat)MemberwiseClone();
		}
	}

	public class TextField : DisplayObjectContainer
	{
		private string mText = "";
		private TextFormat mTextFormat = new TextFormat();
		private readonly List<KeyValuePair<int, int>> mColorRanges = new List<KeyValuePair<int, int>>();
		private readonly List<Color> mColors = new List<Color>();
		private float mBoxWidth = 100f;
		private float mBoxHeight = 100f;

		public TextFieldType type = TextFieldType.DYNAMIC;
		/// <summary>Most characters the user may type (0: no limit); text set by code is kept whole.</summary>
		public int maxChars;
		public bool multiline;

		public virtual string text
		{
			get { return mText; }
			set { mText = value ?? ""; }
		}

		public TextFormat textFormat
		{
			get { return mTextFormat; }
			set { mTextFormat = value ?? new TextFormat(); }
		}

		public override float width
		{
			get { return mBoxWidth * Math.Abs(scaleX); }
			set { mBoxWidth = scaleX == 0f ? value : value / Math.Abs(scaleX); }
		}

		public override float height
		{
			get { return mBoxHeight * Math.Abs(scaleY); }
			set { mBoxHeight = scaleY == 0f ? value : value / Math.Abs(scaleY); }
		}

		internal override bool LocalBounds(out float xMin, out float yMin, out float xMax, out float yMax)
		{
			base.LocalBounds(out xMin, out yMin, out xMax, out yMax);
			if (mChildren.Count == 0 && !hasContent)
			{
				xMin = 0f; yMin = 0f; xMax = mBoxWidth; yMax = mBoxHeight;
				return true;
			}
			xMin = Math.Min(xMin, 0f); yMin = Math.Min(yMin, 0f);
			xMax = Math.Max(xMax, mBoxWidth); yMax = Math.Max(yMax, mBoxHeight);
			return true;
		}

		/// <summary>Colours the characters begin..end (both included).</summary>
		public void addCharColor(int begin, int end, Color color)
		{
			mColorRanges.Add(new KeyValuePair<int, int>(begin, end));
			mColors.Add(color);
		}

		public void clearCharColors()
		{
			mColorRanges.Clear();
			mColors.Clear();
		}

		private float LineHeight { get { return mTextFormat.size * (mTextFormat.swfTTFLineMultiplier > 0f ? mTextFormat.swfTTFLineMultiplier : 1f); } }

		private float CharWidth(char c)
		{
			// Wide (CJK, full-width) characters take a full em, others about half.
			float em = c >= 0x1100 ? 1f : 0.55f;
			return mTextFormat.size * em + mTextFormat.letterSpacing;
		}

		/// <summary>The text broken into lines: at line feeds, and at the box's width if it wraps.</summary>
		private List<float> LineWidths()
		{
			var widths = new List<float>();
			bool wrap = mTextFormat.wordWrap || multiline;
			foreach (var line in mText.Replace("\r\n", "\n").Split('\n'))
			{
				float w = 0f;
				foreach (char c in line)
				{
					float cw = CharWidth(c);
					if (wrap && mBoxWidth > 0f && w > 0f && w + cw > mBoxWidth)
					{
						widths.Add(w);
						w = 0f;
					}
					w += cw;
				}
				widths.Add(w);
			}
			return widths;
		}

		public int numLines { get { return LineWidths().Count; } }

		private float textWidth
		{
			get
			{
				float max = 0f;
				foreach (var w in LineWidths()) { max = Math.Max(max, w); }
				return max;
			}
		}

		private float textHeight { get { return LineWidths().Count * LineHeight; } }

		/// <summary>An object as large as the text, placed in the field as its alignment puts it.</summary>
		public DisplayObject getTextContainer()
		{
			var container = new DisplayObject();
			float w = textWidth, h = textHeight;
			float left = 0f;
			if (mTextFormat.align == TextFieldAlign.CENTER) { left = (mBoxWidth - w) / 2f; }
			else if (mTextFormat.align == TextFieldAlign.RIGHT) { left = mBoxWidth - w; }
			container.ExtendContent(0f, 0f, w, h);
			container.x = x + left * scaleX;
			container.y = y;
			container.scaleX = scaleX;
			container.scaleY = scaleY;
			return container;
		}
	}
}
