/*
 * A radio menu for picking one cost from a given list, with the pick kept in ActiveCost. Costs
 * above the user's max cost are listed but disabled, and Reset clears the pick to 0.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class DeckAssistCostMenuViewController : RadioButtonMenuViewController
    {
        private List<int> mList;

        public DeckAssistCostMenuViewController(DisplayObjectContainer container_mc, List<int> costList, int activeCost)
            : base(container_mc)
        {
            Title = "編組協助";
            mList = costList;
            // ActiveCost is set before the list is built so CreateInfo can mark the matching entry
            // as checked.
            ActiveCost = activeCost;
            SelectMenuInfoList = CreateSelectMenuList();
            FooterType = SelectMenuFooterType.RESET_COMPLETE;
        }

        /// <summary>
        /// 現在アクティブなコスト。
        /// </summary>
        public int ActiveCost
        {
            get;
            private set;
        }

        protected override void OnSelectMenuCell(SelectMenuCell cell)
        {
            // The cell index maps straight into mList because the menu entries are built from
            // mList in the same order.
            ActiveCost = mList[cell.Index];
            base.OnSelectMenuCell(cell);
        }

        protected override void OnSelectReset()
        {
            // State is cleared before calling base, which fires ResetCallback and reloads the
            // cells, so both see cost 0 and no checks.
            ActiveCost = 0;
            UncheckAll();
            base.OnSelectReset();
        }

        protected override DisplayObject CreateTitleIconAt(int index)
        {
            int num = mList[index];
            return SelectMenuIconFactory.CostBy(num);
        }

        protected override MovieClip CreateRightIconButtonAtIndex(int index)
        {
            return null;
        }

        private List<ISelectMenuInfo> CreateSelectMenuList()
        {
            List<ISelectMenuInfo> ret = mList.Select(cost =>
            {
                var info = CreateInfo(cost);
                return info;
            }
            ).Cast<ISelectMenuInfo>().ToList();

            return ret;
        }

        private RadioButtonInfo CreateInfo(int cost)
        {
            // Example: with a MaxCost of 30, a cost of 35 is listed but disabled.
            return new RadioButtonInfo(cost.ToString(), false)
            {
                Checked = (ActiveCost == cost),
                ButtonEnabled = UserManager.Instance.User.MaxCost >= cost,
            };
        }
    }
}
