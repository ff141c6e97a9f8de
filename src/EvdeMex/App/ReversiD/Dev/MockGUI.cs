/*
 * Builds IMGUI styles with the given font size and white normal text. Each style is based on a
 * copy of the matching built-in skin style, except GetStyle, which starts from an empty style.
 * GetToggleStyle also zeroes border and overflow. The static input strings are shared fields
 * holding text input values.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Dev
{
    public class MockGUI
    {
        static int y;

        public static string input_cid = string.Empty;
        public static string input_col = string.Empty;
        public static string input_row = string.Empty;

        public static GUIStyle GetStyle(int fontsize)
        {
            return new GUIStyle()
            {
                fontSize = fontsize, normal = { textColor = Color.white }
            };
        }

        public static GUIStyle GetButtonStyle(int fontsize)
        {
            // GUI.skin may only be read inside OnGUI, so these builders must be called from there.
            return new GUIStyle(GUI.skin.button)
            {
                fontSize = fontsize,
                normal = { textColor = Color.white }
            };
        }

        public static GUIStyle GetTextfieldStyle(int fontsize)
        {
            return new GUIStyle(GUI.skin.textField)
            {
                fontSize = fontsize,
                normal = { textColor = Color.white }
            };
        }

        public static GUIStyle GetLabelStyle(int fontsize)
        {
            return new GUIStyle(GUI.skin.label)
            {
                fontSize = fontsize,
                normal = { textColor = Color.white }
            };
        }

        public static GUIStyle GetToggleStyle(int fontsize)
        {
            return new GUIStyle(GUI.skin.toggle)
            {
                fontSize = fontsize,
                normal = { textColor = Color.white },
                border = new RectOffset(0, 0, 0, 0),
                overflow = new RectOffset(0, 0, 0, 0)
            };
        }
    }
}
