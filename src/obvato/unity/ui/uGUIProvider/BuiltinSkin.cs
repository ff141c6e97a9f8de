/*
 * String constants giving resource paths for the built-in UI skin assets: sprite, background,
 * input field background, knob and checkmark.
 */
namespace obvato.unity.ui.uGUIProvider
{
    public class BuiltinSkin
    {
        public const string UISprite = "UI/Skin/UISprite.psd";
        public const string Background = "UI/Skin/Background.psd";
        public const string InputFieldBackground = "UI/Skin/InputFieldBackground.psd";
        public const string Knob = "UI/Skin/Knob.psd";
        public const string Checkmark = "UI/Skin/Checkmark.psd";
    }
}
