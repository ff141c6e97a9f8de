/*
 * Menu entry preset to the checkbox type, optionally starting checked.
 */
using pumpkin.display;
using pumpkin.events;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class CheckBoxInfo : AbstractSelectMenuInfo
	{
		public CheckBoxInfo (string title, bool isChecked = false) : base (title, CheckableType.CHECKBOX, isChecked) {
		}
	}
}
