/*
 * Manages a collection of filters addressed by integer index. The checked state of the whole
 * collection travels as a nested list of indices: GetCheckedIndexList produces it,
 * RestoreByCheckedList applies it, and IsEqualState compares against it.
 */
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
	// IFilterInfoList
	public interface IFilterInfoList
	{
		List<List<int>> GetCheckedIndexList();
		bool IsEqualState( List<List<int>> checkedIndexList );
		bool IsExistCheckedFilter();
		IFilterInfo AddFilterInfo( IFilterInfo newInfo );
		List<ISelectMenuInfo> GetFirstInfoList();
		List<ISelectMenuInfo> GetSecondInfoListAtIndex( int index );
		IFilterInfo GetFilterInfoAtIndex( int index );
		List<T> GetTargetFilterInfoList<T>() where T: class, IFilterInfo;
		pumpkin.display.DisplayObject CreateTitleIcon( int index );
		List<pumpkin.display.DisplayObject> CreateCheckedIconList( int index );
		int GetCheckedCount( int index );
		void RestoreByCheckedList( List<List<int>> checkedList );
		/// <summary>
		/// thenSave defaults to false, so a reset is saved only when the caller passes true.
		/// </summary>
		void ResetAll( bool thenSave = false );
		void SaveAll();
		void ResetAtIndex( int index, bool thenSave = false );
		void SaveAtIndex( int index );
	}
	
}
