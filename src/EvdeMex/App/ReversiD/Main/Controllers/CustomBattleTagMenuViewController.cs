/*
 * Offers a radio-button menu of custom battle tags and records the tapped one in ActiveTag. The
 * constructor copies the enum's values into mList and builds one radio item per entry in the same
 * order, marking the item equal to the starting tag. Because the order matches, a cell index maps
 * straight to mList.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using pumpkin.utils;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Controllers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// カスタム対戦検索：検索条件メニュー処理を扱います。
	/// </summary>
	public class CustomBattleTagMenuViewController : RadioButtonMenuViewController
	{
		// -------------------------------------------------
		// private fields
		// -------------------------------------------------

		private List<CustomBattleTagType> mList;

		public CustomBattleTagType ActiveTag { get; private set; }

		// -------------------------------------------------
		// public methods
		// -------------------------------------------------

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public CustomBattleTagMenuViewController(DisplayObjectContainer container_mc, CustomBattleTagType activeTag, bool allowNoneTag = true) : base(container_mc)
		{
			Title = "標籤";

			mList = new List<CustomBattleTagType>();

			Array values = Enum.GetValues(typeof(CustomBattleTagType));

			// With allowNoneTag false, the first value in Enum.GetValues order is skipped. For an
			// enum with four values, mList then holds values 1 to 3, and cell 0 maps to the second
			// value.
			int start = allowNoneTag ? 0 : 1;
			for (int i = start; i < values.Length; i++)
			{
				mList.Add((CustomBattleTagType)values.GetValue(i));
			}

			ActiveTag = activeTag;

			SelectMenuInfoList = CreateList();

			// 項目取消ボタンを任意で指定変更
			FooterType = SelectMenuFooterType.COMPLETE;
		}

		protected override void OnSelectMenuCell(SelectMenuCell cell)
		{
			// ActiveTag is set before the base handling runs, so the new tag is already in place
			// for whatever that handling does.
			ActiveTag = mList[cell.Index];

			base.OnSelectMenuCell(cell);
		}

		protected override DisplayObject CreateTitleIconAt(int index)
		{
			CustomBattleTagType tag = mList[index];
			// The NONE tag gets the NA icon, and every other tag shares the tag icon.
			if (tag == CustomBattleTagType.NONE) return SelectMenuIconFactory.NA();

			return SelectMenuIconFactory.Tag();
		}

		// -------------------------------------------------
		// private methods
		// -------------------------------------------------

		private List<ISelectMenuInfo> CreateList()
		{
			List<ISelectMenuInfo> infoList = new List<ISelectMenuInfo>();

			for (int i = 0; i < mList.Count; i++)
			{
				CustomBattleTagType tag = mList[i];
				string text = tag.GetTypeName();
				// Only the entry equal to ActiveTag starts checked. If the starting tag was
				// skipped because allowNoneTag was false, no item is checked.
				bool state = (tag == ActiveTag);
				RadioButtonInfo info = new RadioButtonInfo(text, state);
				infoList.Add(info);
			}

			return infoList;
		}
	}
}
