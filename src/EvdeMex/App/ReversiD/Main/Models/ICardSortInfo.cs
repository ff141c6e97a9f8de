/*
 * The current CardSort, the list of sorts to choose from, and RestoreCardSort.
 */
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface ICardSortInfo
    {
        CardSort CardSort { get; set; }
        void RestoreCardSort();
        List<CardSort> List { get; }
    }
}
