using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// 穴マス
    /// A hole of the board: no piece can be put on it, it matches no cell kind and it never
    /// changes owner.
    /// </summary>
    public class NullGameBoardCellModel : GameBoardCellModel
    {
        public NullGameBoardCellModel(int col, int row) : base(Region.UNKNOWN, col, row)
        {
        }

        /// <summary>A saved hole, at its saved place.</summary>
        [Newtonsoft.Json.JsonConstructor]
        public NullGameBoardCellModel(ILocation location) : this(location.Col, location.Row)
        {
        }

        public override ICell Clone()
        {
            return new NullGameBoardCellModel(Col, Row);
        }

        public override bool IsMatch(CellKind kind, Region skillRegion)
        {
            return false;
        }

        public override Region Region
        {
            get { return Region.UNKNOWN; }
            set { }
        }

        public override void RegisterCard(IBattleCard card)
        {
        }
    }
}
