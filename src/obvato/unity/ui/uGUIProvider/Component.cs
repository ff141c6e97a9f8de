/*
 * Holds string constants: component type names in static fields, which are not const and so can be
 * reassigned, and one Resources path for a sprite skin.
 */
namespace obvato.unity.ui.uGUIProvider
{
    public struct ComponentType
    {
        public static string GameObject = "GameObject";
        public static string Button = "Button";
        public static string Image = "Image";
    }

    /// <summary>
    /// スキン
    /// </summary>
    public class Skins
    {
        public const string SpriteSkin = "images/white10x10";
    }
}
