namespace EvdeMex.App.ReversiD.Main.Models
{
	public class RadioButtonInfo : AbstractSelectMenuInfo
	{
		/// <summary>
		/// Fixes the type as RADIO so IsRadio is true.
		/// </summary>
		public RadioButtonInfo (string title, bool isChecked = false) : base (title, CheckableType.RADIO, isChecked) {}
	}
}
