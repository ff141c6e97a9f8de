/*
 * Battle chat hook that checks its conditions against GameMaster and ModelVisitor state.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
    public interface IBattleChat
    {
        void CheckCondition(GameMaster gameMaster, ModelVisitor modelVisitor);
    }
}
