/*
 * Keeps font family names as shared read-only strings so views can refer to them by field.
 */
namespace EvdeMex.App.ReversiD.Common.Views
{
	internal static class FontFace
	{
		internal static readonly string RODIN = "FOT-Rodin Pro";

		internal static readonly string MODEMIN = "FOT-ModeMinA Std";

		internal static readonly string MARVERICK = "Maverick";

		internal static readonly string MARVERICK_ITALIC = "Maverick Italic";
	}
}
