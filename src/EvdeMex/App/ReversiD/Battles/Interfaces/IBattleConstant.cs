/*
 * Supplies battle constants: string-keyed card symbols, and a deck capacity that depends on
 * whether the region is the player's.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
    public interface IBattleConstant
    {
        Dictionary<string, CardSymbol> CardSymbols { get; }
        int DECK_CAPACITY(bool isPlayerRegion);
    }
}
