/*
 * A battle area header variant that supplies an OtherAreaCell and fills it from cell info given at
 * construction. The constructor calls UpdateCell only after storing mCellInfo, since that field is
 * still unset while the base constructor runs.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using UnityEngine;
    using pumpkin.display;
    using pumpkin.text;
    using pumpkin.swf;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Views;
    using EvdeMex.App.ReversiD.Main.Models;

    public class OtherAreaHeaderView : BattleAreaHeaderView
    {
        public OtherAreaHeaderView(IOtherAreaCellInfo cellInfo) : base(null)
        {
            this.mCellInfo = cellInfo;
            this.UpdateCell();
        }

        protected override BattleAreaCell CreateCell()
        {
            return new OtherAreaCell();
        }

        protected override void UpdateCell()
        {
            // The cast relies on CreateCell returning an OtherAreaCell.
            OtherAreaCell cell = this.mCell_mc as OtherAreaCell;
            cell.UpdateCellInfo(this.mCellInfo);
        }

        private IOtherAreaCellInfo mCellInfo;
    }
}
