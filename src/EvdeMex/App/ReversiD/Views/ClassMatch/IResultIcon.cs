/*
 * A result icon that takes a write-only battle result and reports whether it is the target icon.
 */
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;

namespace EvdeMex.App.ReversiD.Views.ClassMatch
{
    internal interface IResultIcon
    {
        PromotionalBattleResult Result { set; }
        bool IsTargetIcon { get; }
    }
}
