/*
 * Describes one selectable menu entry: a CheckableType, a title, checked and enabled flags, a
 * destination content, radio and check box queries, and a Reset.
 */
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Models
{
	// ISelectMenuInfo
	public interface ISelectMenuInfo
	{
		CheckableType Type{ get; }
		string Title{ get; set; }
		bool Checked{ get; set; }
		bool ButtonEnabled{ get; set; }
		Content DestinationContent{ get; set; }
		bool IsRadio{ get; }
		bool IsCheckBox{ get; }
		void Reset();
	}
}
