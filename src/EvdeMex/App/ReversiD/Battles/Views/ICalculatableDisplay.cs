/*
 * Holds damage data and a number display, which is updated to a given final value.
 */
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public interface ICalculatableDisplay
	{
		HP_DamagePresentationVO DmgVO { get; }
		BitmapFontDisplay NumDisp { get; }
		void UpdateValue (int finalValue);
	}
}
