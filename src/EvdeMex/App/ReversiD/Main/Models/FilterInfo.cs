/*
 * Models a filter menu: each AbstractFilterInfo holds a heading entry (First) and a row of
 * checkbox entries (SecondList), whose positions serve as their identity for saving, restoring and
 * filtering. Checked states are kept in PlayerPrefs under a key built from the group name and a
 * subclass suffix, or carried as lists of checked positions. FilterInfoList gathers filters in the
 * order added and applies them in that order, each narrowing the output of the previous one, so an
 * item must pass every filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pumpkin;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public abstract class AbstractFilterInfo<U> : IFilterInfo
	{
		public AbstractFilterInfo(string persistatnGroupName)
		{
			PersistantGroup = persistatnGroupName;
			SecondList = new List<ISelectMenuInfo>();
		}

		public string PersistantGroup { get; private set; }
		public ISelectMenuInfo First { get; protected set; }
		public List<ISelectMenuInfo> SecondList { get; private set; }
		/// <summary>
		/// Reads each entry's saved flag by position; SetChecked keeps disabled entries unchecked
		/// even if 1 was saved.
		/// </summary>
		public void RestoreByPlayerPrefs()
		{
			var index = 0;
			SecondList.ForEach(info =>
			{
				SetChecked(info, RestoreCheckedFlag(index));
				++index;
			});
		}
		public void RestoreByCheckedList(List<int> checkedIndexList)
		{
			// Null leaves the current state untouched; otherwise listed positions become checked
			// and every other one unchecked, e.g. [0, 2] over three entries checks the first and
			// third.
			if (checkedIndexList == null) return;
			var index = 0;
			SecondList.ForEach(info =>
			{
				SetChecked(info, checkedIndexList.Contains(index));
				++index;
			});
		}
		public List<pumpkin.display.DisplayObject> CreateCheckedIconList()
		{
			List<pumpkin.display.DisplayObject> list = new List<pumpkin.display.DisplayObject>();
			var index = 0;
			SecondList.ForEach(info =>
			{
				if (info.Checked) list.Add(CreateSecondIconAt(index));
				++index;
			});
			return list;
		}
		public int GetCheckedCount()
		{
			var count = 0;
			SecondList.ForEach(info =>
			{
				if (info.Checked) ++count;
			});
			return count;
		}
		
		public abstract DisplayObject CreateTitleIcon();
		public abstract DisplayObject CreateSecondIconAt(int index);
		public abstract List<U> Filter(List<U> items);
	
		/// <summary>
		/// First must already be assigned by the subclass, or this throws.
		/// </summary>
		public virtual void Reset()
		{
			First.Reset();
			SecondList.ForEach(info =>
			{
				info.Reset();
			});
		}
		
		public virtual void Save()
		{
			var index = 0;
			SecondList.ForEach(info =>
			{
				SaveInfo(index, info);
				++index;
			});
		}
		/// <summary>
		/// Sets Checked directly, so unlike the restore paths it also checks disabled entries.
		/// </summary>
		public virtual void CheckAll()
		{
			SecondList.ForEach(info =>
			{
				info.Checked = true;
			});
		}
		/// <summary>
		/// Positions come out ascending because the list is walked in order; IsEqualState depends
		/// on that when it compares with SequenceEqual.
		/// </summary>
		public List<int> GetCheckedIndexList()
		{
			List<int> list = new List<int>();
			var index = 0;
			SecondList.ForEach(info =>
			{
				if (info.Checked) list.Add(index);
				++index;
			});
			return list;
		}
		public bool IsExistCheckedFilter()
		{
			return SecondList.Any(info => info.Checked);
		}
		
		protected abstract string GetPersistantKeySuffix(int index);
		protected abstract string GetSecondTitle(int index);
		
		protected SelectMenuInfo CreateFirst(string title)
		{
			var info = new SelectMenuInfo(title, CheckableType.UNKNOWN, false);
			return info;
		}
		
		protected CheckBoxInfo CreateSecond(int index, bool buttonEnabled = true)
		{
			var title = GetSecondTitle(index);
			return new CheckBoxInfo(title, false) {ButtonEnabled = buttonEnabled};
		}
		
		private void SaveInfo(int index, ISelectMenuInfo info)
		{
			if (PersistantGroup == null) return;
			// Stores 1 or 0; a missing key reads back as 0, so an entry never saved restores as
			// unchecked.
			PlayerPrefs.SetInt(GetPersistantKey(index), info.Checked ? 1 : 0);
		}
		private bool RestoreCheckedFlag(int index)
		{
			if (PersistantGroup == null) return false;
			return PlayerPrefs.GetInt(GetPersistantKey(index), 0) == 1;
		}
		private string GetPersistantKey(int index)
		{
			if (PersistantGroup == null) return null;
			// For example group "_stamp_filter_" and suffix "頁1" give "_stamp_filter__頁1".
			return PersistantGroup + "_" + GetPersistantKeySuffix(index);
		}
		
		private void SetChecked(ISelectMenuInfo info, bool isChecked)
		{
			info.Checked = info.ButtonEnabled && isChecked;
		}
	}
	
	public class FilterInfoList<U> : IFilterInfoList
	{
		public FilterInfoList()
		{
			mFilterList = new List<IFilterInfo>();
		}
		
		public List<T> GetTargetFilterInfoList<T>() where T : class, IFilterInfo
		{
			var list = new List<T>();
			mFilterList.ForEach(info =>
			{
				if (info is T) list.Add(info as T);
			});
			return list;
		}

		public List<List<int>> GetCheckedIndexList() 
		{
			List<List<int>> list = new List<List<int>>();
			mFilterList.ForEach(info => list.Add(info.GetCheckedIndexList()));
			return list;
		}
		
		public bool IsEqualState(List<List<int>> checkedIndexList)
		{
			// Null never matches; otherwise the filter counts and each filter's checked positions,
			// in order, must be equal: [[0],[1,2]] equals [[0],[1,2]] but not [[0],[2,1]].
			if (checkedIndexList == null) return false;
			var myCheckList = GetCheckedIndexList();
			var count = myCheckList.Count;
			if (count != checkedIndexList.Count) return false;
			for (var i = 0; i < count; i++)
			{
				var same = myCheckList[i].SequenceEqual(checkedIndexList[i]);
				if (!same) return false;
			}
			return true;
		}

		public bool IsExistCheckedFilter()
		{
			return mFilterList.Any (info => info.IsExistCheckedFilter());
		}

		public IFilterInfo AddFilterInfo(IFilterInfo newInfo)
		{
			// Adding the same instance again is ignored; order of addition fixes both filtering
			// order and the order of the nested index lists.
			if(!mFilterList.Contains(newInfo)) {
				mFilterList.Add (newInfo);
			}

			return newInfo;
		}
		
		public List<ISelectMenuInfo> GetFirstInfoList()
		{
			List<ISelectMenuInfo> list = new List<ISelectMenuInfo>();
			mFilterList.ForEach(info => list.Add(info.First));
			return list;
		}
		public List<ISelectMenuInfo> GetSecondInfoListAtIndex(int index)
		{
			return mFilterList[index].SecondList;
		}
		public IFilterInfo GetFilterInfoAtIndex(int index)
		{
			return mFilterList[index];
		}
		public pumpkin.display.DisplayObject CreateTitleIcon(int index)
		{
			return mFilterList[index].CreateTitleIcon();
		}
		public List<pumpkin.display.DisplayObject> CreateCheckedIconList(int index)
		{
			return mFilterList[index].CreateCheckedIconList();
		}
		public int GetCheckedCount(int index)
		{
			return mFilterList[index].GetCheckedCount();
		}
		
		public void RestoreByPlayerPrefs()
		{
			mFilterList.ForEach(info =>
			{
				info.RestoreByPlayerPrefs();
			});
		}
		public void RestoreByCheckedList(List<List<int>> checkedList) 
		{
			if (checkedList == null) return;
			// A list of a different length is ignored as a whole instead of being applied partly.
			if (checkedList.Count != mFilterList.Count) return;
			var index = 0;
			mFilterList.ForEach(info =>
			{
				info.RestoreByCheckedList(checkedList[index]);
				++index;
			});
		}
		
		public void ResetAll(bool thenSave = false)
		{
			mFilterList.ForEach(info => info.Reset());
			if (thenSave) SaveAll();
		}
		public void SaveAll()
		{
			mFilterList.ForEach(info => info.Save());
		}
		public void ResetAtIndex(int index, bool thenSave = false)
		{
			mFilterList[index].Reset();
			if (thenSave) SaveAtIndex(index);
		}
		public void SaveAtIndex(int index)
		{
			mFilterList[index].Save();
		}
		public List<IFilterInfo> ToList()
		{
			// Returns a copy, so adding to or removing from it leaves this collection's filters
			// unchanged.
			return mFilterList.ToList();
		}

		public virtual List<U> Filter(List<U> items)
		{
			if (mFilterList == null) return items;
			// Copies the input first, so the caller's list itself is never handed to the first
			// filter.
			var newItems = new List<U> (items);
			for (var i = 0; i < mFilterList.Count; ++i) {
				newItems = (mFilterList[i] as AbstractFilterInfo<U>).Filter (newItems);
			}
			return newItems;
		}
		
		protected List<IFilterInfo> mFilterList;
	}
}
