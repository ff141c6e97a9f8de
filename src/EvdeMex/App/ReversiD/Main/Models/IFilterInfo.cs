/*
 * Describes one filter: a first menu entry and a list of second entries, whose checked state can
 * be restored from player prefs or from an index list, reset, saved, all checked, counted, or
 * turned into display icons.
 */
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
	// IFilterInfo
	public interface IFilterInfo
	{
		string PersistantGroup{ get; }
		ISelectMenuInfo First{ get; }
		List<ISelectMenuInfo> SecondList{ get; }
		void RestoreByPlayerPrefs();
		void RestoreByCheckedList( List<int> checkedList );
		void Reset();
		void Save();
		void CheckAll();
		DisplayObject CreateTitleIcon();
		DisplayObject CreateSecondIconAt( int index );
		List<DisplayObject> CreateCheckedIconList();
		int GetCheckedCount();
		List<int> GetCheckedIndexList();
		bool IsExistCheckedFilter();
	}
	
}
