/*
 * Contract for a back stage of battle cards: entries with a selected index and slot flags; adding,
 * removing and submitting cards either by card or by index; lookup by unique id; cloning with
 * FixReference against all cards; and a compact JSONArray form through SimpleJSON.
 */
using SimpleJSON;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
    public interface IBackStage
    {
        List<IBattleCard> AllEntries { get; }
        List<IBattleCard> Entries { get; }

        bool IsLocked { get; }
        bool IsModified { get; }
        int SelectedIndex { get; set; }
        bool[] Slots { get; }
        int LastSubmitIndex { get; }
        IBattleCard LastSubmit { get; }
        IBattleCard LastAdded { get; }
        bool HasAura { get; }
        bool IsEntried(string cardUqId);
        IBattleCard Add(IBattleCard card);
        void Remove(IBattleCard card);
        void Submit(IBattleCard card);
        IBattleCard GetCardByUqId(string cardUqId);
        void ForceSelectCard(IBattleCard card);
        void RemoveAll();
        IBackStage Clone();
        JSONArray ToJSON_simple();
        IBattleCard ForceSubmit(int index);
        void FixReference(IEnumerable<IBattleCard> allCards);
    }
}
