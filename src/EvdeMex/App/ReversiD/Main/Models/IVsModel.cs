/*
 * Refreshes all versus data, updates one battle area, and lists the in-session events of a given
 * BattleAreaModel subtype.
 */
using UnityEngine;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IVsModel
	{
		void UpdateAll();
		List<T> GetEventListInSession<T>() where T : BattleAreaModel;
		void UpdateBattleArea(BattleAreaModel battleArea);
	}
}
