/*
 * A concrete selection menu driven by a list of ISelectMenuInfo entries, one row each. Assigning
 * the list runs Validate, which here leaves at most one radio entry checked and which subclasses
 * extend to reject other entry kinds. The table calls DelegateNumOfCells, DelegateCellRect and
 * DelegateCreateCell. A cell tap updates the entries' Checked flags and then notifies
 * SelectMenuCellCallback. Row height depends on each row's right-icon count, and subclasses
 * override the icon hooks.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using pumpkin.display;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SelectMenuViewController : AbstractSelectMenuViewController
    {
        /// <summary>
        /// セルを選択した際のコールバック
        /// </summary>
        public Action<int, ISelectMenuInfo> SelectMenuCellCallback;

        /// <summary>
        /// 右側のアイコンのボタンを選択した場合のコールバック
        /// </summary>
        public Action<int, ISelectMenuInfo> SelectMenuCellRightIconCallback;

        private List<ISelectMenuInfo> mSelectMenuList;

        /// <summary>
        /// <see cref="SelectMenuViewController"/>
        /// 基本的に自由なCellの文言と中身をコントローラ作成後に
        /// 指定してScene表示するのに使う。
        /// </summary>
        public SelectMenuViewController(DisplayObjectContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// <see cref="SelectMenuViewController"/>
        /// ラジオボタンを使わない場合は主にこっち
        /// </summary>
        public SelectMenuViewController(DisplayObjectContainer container, string title, List<ISelectMenuInfo> selectMenuInfoList)
            : this(container)
        {
            Title = title;
            SelectMenuInfoList = selectMenuInfoList;
        }

        public List<ISelectMenuInfo> SelectMenuInfoList
        {
            get { return mSelectMenuList; }
            // Validate runs on every assignment, including from constructors, so a bad list throws
            // as soon as it is set.
            set { mSelectMenuList = value; Validate(); }
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected void UncheckAll()
        {
            // A null list is ignored. Only the entries' flags change, so callers must reload the
            // cells to show it.
            if (SelectMenuInfoList == null)
            {
                return;
            }

            SelectMenuInfoList.ForEach(i => { i.Checked = false; });
        }

        protected override void OnSelectReset()
        {
            base.OnSelectReset();
            // Reloads after the callback so the rows reflect entries that subclasses cleared
            // before calling base.
            ReloadVisibleCells();
        }

        protected override void OnSelectClose()
        {
            base.OnSelectClose();
        }

        protected override void OnSelectComplete()
        {
            base.OnSelectComplete();
        }

        /// <summary>
        /// チェック済みのラジオボタンを最初の一つだけ残してOFF.
        /// </summary>
        protected override void Validate()
        {
            CheckRadioButtons();
        }

        protected override DisplayObject CreateTitleIconAt(int index)
        {
            return null;
        }

        protected virtual float GetCellHeight(int index)
        {
            // Row height grows with the number of right icons and is scaled like the rest of the
            // layout.
            int num = GetRightIconsCountAtIndex(index);
            return SelectMenuCell.GetHeight(num) * mResizedScale;
        }

        protected override int GetRightIconsCountAtIndex(int index)
        {
            return 0;
        }

        protected override List<DisplayObject> CreateRightIconListAtIndex(int index)
        {
            return null;
        }

        protected override MovieClip CreateRightIconButtonAtIndex(int index)
        {
            return null;
        }

        protected virtual void OnSelectRightIconButton(SelectMenuCell cell)
        {
            if (SelectMenuCellRightIconCallback != null)
            {
                SelectMenuCellRightIconCallback(cell.Index, SelectMenuInfoList[cell.Index]);
            }
        }

        protected virtual void OnSelectMenuCell(SelectMenuCell sender)
        {
            int index = sender.Index;
            ISelectMenuInfo info = SelectMenuInfoList[index];
            // A radio tap checks this entry and unchecks every other radio, which changes several
            // rows, so the whole visible table reloads. A check box only toggles itself and
            // updates its own cell.
            if (info.IsRadio)
            {
                info.Checked = true;
                foreach (ISelectMenuInfo it in SelectMenuInfoList)
                {
                    // ラジオボタンで選択したセル以外を全開放
                    if (it != info && it.IsRadio)
                    {
                        it.Checked = false;
                    }
                }
                mTableView_mc.ReloadVisibleCells();
            }
            else
            {
                info.Checked = !info.Checked;
                sender.Checked = info.Checked;
            }

            // The callback runs after Checked is updated, so it sees the new state.
            if (SelectMenuCellCallback != null)
            {
                SelectMenuCellCallback(index, SelectMenuInfoList[index]);
            }
        }

        protected void ScrollByIndex(int index)
        {
            if (SelectMenuInfoList == null)
            {
                return;
            }
            // indexが指定される要素数より大きい場合、処理を行わない
            if (index < 0 || SelectMenuInfoList.Count <= index)
            {
                return;
            }

            Rect rect = DelegateCellRect(index);
            // Example: a cell at y 600 in a table 800 high with cells 100 high gives ScrollY of
            // -600 + 400 - 100 = -300.
            mTableView_mc.ScrollY = (-rect.y) + mTableRect.height * 0.5f - mCellPerRect.height;
        }

        protected override int DelegateNumOfCells()
        {
            return SelectMenuInfoList.Count;
        }

        protected override Rect DelegateCellRect(int index)
        {
            // Sums the heights of all earlier rows, so each call costs time in proportion to
            // index.
            float height = 0;
            for (int i = 0; i < index; i++)
            {
                height += GetCellHeight(i);
            }

            // Reuses the shared mCellPerRect, keeping the x and width set in AddViews. Example:
            // row heights of 100, 100 and 140 give index 2 a y of 200 plus mStartCellY and a
            // height of 140.
            mCellPerRect.y = height + mStartCellY;
            mCellPerRect.height = GetCellHeight(index);
            return mCellPerRect;
        }

        protected override DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            SelectMenuCell cell = null;
            if (reuseCell == null)
            {
                cell = CreateSelectButtonCell();
            }
            else
            {
                // A reused cell may still hold another row's state, so every field below is
                // reassigned.
                cell = reuseCell as SelectMenuCell;
            }

            ISelectMenuInfo info = SelectMenuInfoList[index];
            cell.Index = index;
            cell.ButtonEnabled = info.ButtonEnabled;
            cell.Title = info.Title;
            cell.Type = info.Type;
            cell.Checked = info.Checked;
            cell.TitleIcon = CreateTitleIconAt(index);
            cell.SetRightIcons(CreateRightIconListAtIndex(index));
            cell.SetRightIconButton(CreateRightIconButtonAtIndex(index), OnSelectRightIconButton);
            return cell;
        }

        /// <summary>
        /// スケール適応後生成. <see cref="CreateSelectButtonCell"/>.
        /// </summary>
        private SelectMenuCell CreateSelectButtonCell()
        {
            SelectMenuCell ret = new SelectMenuCell((ITableCell sender) => { OnSelectMenuCell(sender as SelectMenuCell); });
            // New cells are scaled by the same factor as the header so they match the layout.
            ret.Scale(ret, mResizedScale);
            return ret;
        }

        private void CheckRadioButtons()
        {
            if (SelectMenuInfoList == null)
            {
                return;
            }
            // 先に見つかったチェック済みのラジオボタンを取得。
            var info = SelectMenuInfoList.FirstOrDefault(i => i.IsRadio && i.Checked);
            if (info == null)
            {
                return;
            }

            // Example: checked radios A and B plus a checked check box C end as A checked, B
            // unchecked and C untouched.
            foreach (ISelectMenuInfo it in SelectMenuInfoList)
            {
                // info 以外チェックOFF.
                if (it.IsRadio && it != info)
                {
                    it.Checked = false;
                }
            }
        }
    }
}
