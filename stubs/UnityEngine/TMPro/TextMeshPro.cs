// Stand-in for TextMesh Pro's text components (TMPro; not its code): they keep their text and style.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// TextMesh Pro text types that only hold text and style, laying out and drawing nothing; the
	/// float SetText overloads fill {index} and {index:decimals} placeholders in invariant culture.
	/// </summary>
	public enum TextAlignmentOptions
	{
		TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028
	}
	[Flags] public enum FontStyles { Normal = 0, Italic = 2 }

	public class TMP_FontAsset : ScriptableObject { }

	public abstract class TMP_Text : MaskableGraphic
	{
		string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public TMP_FontAsset font { get; set; }
		public float fontSize { get; set; } = 36f;
		public FontStyles fontStyle { get; set; }
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		public bool richText { get; set; } = true;
		public float lineSpacing { get; set; }
		public Vector4 margin { get; set; }

		public void SetText(string text) { this.text = text; }
		public void SetText(string text, bool syncTextInputBox) { this.text = text; }
		public void SetText(StringBuilder text) { this.text = text != null ? text.ToString() : ""; }
		public void SetText(string text, float arg0) { this.text = Format(text, arg0); }
		public void SetText(string text, float arg0, float arg1) { this.text = Format(text, arg0, arg1); }
		public void SetText(string text, float arg0, float arg1, float arg2) { this.text = Format(text, arg0, arg1, arg2); }
		// TMP's own format: {0}, {0:2} (two decimals) and the like.
		static string Format(string format, params float[] args)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < format.Length; i++)
			{
				char c = format[i];
				int close = c == '{' ? format.IndexOf('}', i) : -1;
				if (close > i)
				{
					var spec = format.Substring(i + 1, close - i - 1).Split(':');
					int idx, dec = 0;
					if (int.TryParse(spec[0], out idx) && idx < args.Length)
					{
						if (spec.Length > 1) int.TryParse(spec[1], out dec);
						sb.Append(args[idx].ToString("F" + dec, System.Globalization.CultureInfo.InvariantCulture));
						i = close;
						continue;
					}
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}

	public class TextMeshProUGUI : TMP_Text { }
}
