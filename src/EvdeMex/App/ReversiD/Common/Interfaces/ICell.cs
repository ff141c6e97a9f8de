using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    /// <summary>
    /// A cell of the board: its place, its owner (Region.UNKNOWN while empty), the card put on it
    /// and the bonus or special effect it carries.
    /// </summary>
    public interface ICell
    {
        ILocation Location { get; }
        int Col { get; }
        int Row { get; }
        bool IsCorner { get; set; }
        Region Region { get; set; }
        bool IsEmpty { get; }

        IBattleCard Card { get; }
        bool HasCard { get; }
        string CardID { get; }
        string CardUqID { get; }
        Tribe CardTribe { get; }
        void RegisterCard(IBattleCard card);

        Tribe TribeBonus { get; set; }
        SpecialCellType SpecialCellType { get; set; }
        Region SpecialCellOwner { get; set; }
        bool IsBuffCell { get; }
        bool IsDmgCell { get; }
        bool IsHealCell { get; }
        bool IsSAvoidCell { get; }
        bool IsQuestionCell { get; }
        int PresetCharacterIndex { get; set; }

        void ChangeSpecialCellType(SpecialCellType special, Region owner);
        void ChangeTribeBonus(Tribe tribe, Region owner);
        void RemoveTribeBonusAndSpeciaCellType();

        bool IsMatch(CellKind kind, Region skillRegion);

        ICell Clone();
        void FixReference(IEnumerable<IBattleCard> allCards);
        string ToDebugString();
    }
}
