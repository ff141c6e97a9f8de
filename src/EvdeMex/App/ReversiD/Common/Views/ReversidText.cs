/*
 * Holds read-only font names and colours and builds the TextFormat objects and
 * UnityTTFBitmapTextField fields the screens draw text with. Every builder goes through
 * CreateFormat, which copies its arguments onto a new format. CreateFormat_JP reads font, colour
 * and size from an FMT member's name. CreateTF adds letter spacing and wraps the format in a
 * field, and CreateShadowText stacks two such fields into one container. No state changes after
 * the static fields are set, so the methods can be called in any order.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Common.Views
{
    /// <summary>
    /// Fonts, colours and the factory of the TTF text fields and formats the screens use.
    /// </summary>
    public static class ReversidText
    {
        // フォント
        public static readonly string FONT_MINCYO = FontFace.MODEMIN;
        public static readonly string FONT_GOTHIC = FontFace.RODIN;
        public static readonly string FONT_NUMBER = FontFace.MARVERICK;
        public static readonly string FONT_NUMBER_ITALIC = FontFace.MARVERICK_ITALIC;

        // 色
        public static readonly Color BLACK = ColorUtils.HexToColor(0x000000);
        public static readonly Color COLOR_BROWN_DARK = ColorUtils.HexToColor(0x3C2A1E);
        public static readonly Color COLOR_BROWN_LIGHT = ColorUtils.HexToColor(0x8C6E50);
        public static readonly Color COLOR_BROWN_ULTRA_LIGHT = ColorUtils.HexToColor(0xF2E6CF);
        public static readonly Color COLOR_BROWN_ULTRA_LIGHT2 = ColorUtils.HexToColor(0xE6D6B8);
        public static readonly Color COLOR_YELLOW = ColorUtils.HexToColor(0xFFE600);
        public static readonly Color COLOR_YELLOW_BASIC = ColorUtils.HexToColor(0xFFD84A);
        public static readonly Color COLOR_YELLOW_GRAY = ColorUtils.HexToColor(0xC8BE8C);
        public static readonly Color COLOR_YELLOW_ULTRA_LIGHT = ColorUtils.HexToColor(0xFFF8D2);
        public static readonly Color CLLOR_YELLOW_SATURATION_LIGHT = ColorUtils.HexToColor(0xFFF08C);
        public static readonly Color COLOR_LIGHT_GRAY = ColorUtils.HexToColor(0xC8C8C8);
        public static readonly Color COLOR_GRAY_LIGHT = ColorUtils.HexToColor(0xAAAAAA);
        public static readonly Color COLOR_SKYBLUE = ColorUtils.HexToColor(0x7EC8F4);
        public static readonly Color COLOR_PINK = ColorUtils.HexToColor(0xFF8CB4);
        public static readonly Color COLOR_PURPLE = ColorUtils.HexToColor(0xB48CFF);
        public static readonly Color COLOR_LIME = ColorUtils.HexToColor(0xC8FF50);
        public static readonly Color COLOR_LIGHT_GREEN = ColorUtils.HexToColor(0x8CE68C);
        public static readonly Color COLOR_RED_BASIC = ColorUtils.HexToColor(0xE63C3C);
        public static readonly Color COLOR_GOLD = ColorUtils.HexToColor(0xE6C864);
        public static readonly Color COLOR_GOLD_DARK = ColorUtils.HexToColor(0xB48C32);
        public static readonly Color COLOR_REVERSE_COIN = ColorUtils.HexToColor(0x64C8FF);
        public static readonly Color COLOR_EVENT_COIN = ColorUtils.HexToColor(0xFFAA32);
        public static readonly Color COLOR_BATTLE_COIN = ColorUtils.HexToColor(0xFF7850);
        public static readonly Color COLOR_STAMINA_OVER = ColorUtils.HexToColor(0xFFA03C);
        public static readonly Color COLOR_CLASS_BRONZE_LIGHT = ColorUtils.HexToColor(0xE6AA78);
        public static readonly Color COLOR_CLASS_BRONZE_DARK = ColorUtils.HexToColor(0x8C5A32);
        public static readonly Color COLOR_CLASS_SILVER_LIGHT = ColorUtils.HexToColor(0xE6E6F0);
        public static readonly Color COLOR_CLASS_SILVER_DARK = ColorUtils.HexToColor(0x8C8CA0);
        public static readonly Color COLOR_CLASS_GOLD_LIGHT = ColorUtils.HexToColor(0xFFE68C);
        public static readonly Color COLOR_CLASS_GOLD_DARK = ColorUtils.HexToColor(0xA07828);
        public static readonly Color COLOR_CLASS_PLATINUM_LIGHT = ColorUtils.HexToColor(0xDCF0F0);
        public static readonly Color COLOR_CLASS_PLATINUM_DARK = ColorUtils.HexToColor(0x6E8C8C);
        public static readonly Color COLOR_CLASS_DIAMOND_LIGHT = ColorUtils.HexToColor(0xC8F0FF);
        public static readonly Color COLOR_CLASS_DIAMOND_DARK = ColorUtils.HexToColor(0x3C78B4);

        /// <summary>
        /// Copies each argument onto a new TextFormat, so each call returns its own format.
        /// multiline only sets wordWrap. With the defaults, text is left aligned, does not wrap,
        /// and uses a line multiplier of 1.2.
        /// </summary>
        public static TextFormat CreateFormat(string font, Color color, int size, int align = TextFieldAlign.LEFT, bool multiline = false, float lineMultiplier = 1.2f)
        {
            var format = new TextFormat();
            format.font = font;
            format.color = color;
            format.size = size;
            format.align = align;
            format.wordWrap = multiline;
            format.swfTTFLineMultiplier = lineMultiplier;
            return format;
        }

        /// <summary>
        /// Formats fixed by name: font, colour and size as the name reads (RODIN_WHITE_32).
        /// </summary>
        public static TextFormat CreateFormat_JP(FMT fmt)
        {
            // RODIN_WHITE_32 splits into "RODIN", "WHITE" and "32". A name with fewer than three
            // parts throws IndexOutOfRangeException, and a third part that is not a number makes
            // int.Parse throw FormatException.
            string[] parts = fmt.ToString().Split('_');
            // Only "RODIN" picks the gothic font; every other first part, such as MODEMIN, gets
            // the mincho font.
            string font = parts[0] == "RODIN" ? FONT_GOTHIC : FONT_MINCYO;
            // "WHITE" gives white and "BROWN" gives dark brown; any other word, BLACK included,
            // gives black.
            Color color = parts[1] == "WHITE" ? Color.white : (parts[1] == "BROWN" ? COLOR_BROWN_DARK : Color.black);
            int size = int.Parse(parts[2]);
            // Formats from this method always wrap, are left aligned and use a 1.2 line
            // multiplier, whatever the enum member is.
            return CreateFormat(font, color, size, TextFieldAlign.LEFT, true, 1.2f);
        }

        public static UnityTTFBitmapTextField CreateField(TextFormat format)
        {
            var field = new UnityTTFBitmapTextField();
            SetTextFormat(field, format);
            return field;
        }

        public static void SetTextFormat(UnityTTFBitmapTextField field, TextFormat format)
        {
            field.textFormat = format;
        }

        public static UnityTTFBitmapTextField CreateTF(string font, int size, ReversidColor color, int align, float lineMultiplier, float letterSpacing)
        {
            // The ReversidColor goes through HexToColor. Fields made here never wrap, because
            // multiline is always false.
            var format = CreateFormat(font, ColorUtils.HexToColor(color), size, align, false, lineMultiplier);
            // CreateFormat has no letter-spacing parameter, so it is set on the format before the
            // field takes it.
            format.letterSpacing = letterSpacing;
            return CreateField(format);
        }

        /// <summary>
        /// A text over its shadow: the shadow field is the same text in the shadow colour, moved by
        /// the offsets and drawn first.
        /// </summary>
        public static DisplayObjectContainer CreateShadowText(string font, int size, ReversidColor color, ReversidColor shadowColor, string text, int align, float shadowOffsetX, float letterSpacing, float shadowOffsetY)
        {
            var container = new DisplayObjectContainer();
            // A null text becomes empty so that text.Length below does not throw.
            text = text ?? string.Empty;

            var shadow = CreateTF(font, size, shadowColor, align, 1.2f, letterSpacing);
            // The width allows one character per point of size, plus one spare. For size 20 and
            // "ABC" the width is 20 × 4 = 80 and the height is 30.
            shadow.width = size * (text.Length + 1);
            shadow.height = size * 1.5f;
            // Only the shadow is offset; the main field stays at the container's origin.
            shadow.x = shadowOffsetX;
            shadow.y = shadowOffsetY;
            shadow.text = text;
            // The shadow is added first so that the main field, added later, is drawn over it.
            container.addChild(shadow);

            var field = CreateTF(font, size, color, align, 1.2f, letterSpacing);
            // The main field takes the shadow's size so that both lay out and align their text the
            // same way.
            field.width = shadow.width;
            field.height = shadow.height;
            field.text = text;
            container.addChild(field);

            return container;
        }
    }

    /// <summary>
    /// Fixed formats of ReversidText.CreateFormat_JP: font, colour, size.
    /// </summary>
    public enum FMT
    {
        /// <summary>
        /// CreateFormat_JP parses these names, so any new member must keep the FONT_COLOUR_SIZE
        /// pattern with a numeric size.
        /// </summary>
        RODIN_WHITE_32,
        RODIN_BLACK_32,
        MODEMIN_BLACK_34,
        MODEMIN_BLACK_40,
    }
}
