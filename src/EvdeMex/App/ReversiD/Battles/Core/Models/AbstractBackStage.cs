/*
 * Keeps a side's waiting cards in a fixed array where null marks an empty slot, so a card keeps
 * its slot index while others come and go. Add fills the first gap. Submit, Remove and ForceSubmit
 * clear slots by matching UqId rather than by reference, and Submit also records which card left
 * from where. The state is written and read by Newtonsoft.Json, so the card references in the
 * array and in LastSubmit and LastAdded may end up as separate copies. FixReference swaps them
 * back for the battle's own card objects by UqId.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// 控え（バックステージ）
    /// The cards of a side waiting to be put on the board, each in one of ENTRY_SIZE slots. A card
    /// put on the board (Submit) leaves its slot empty until the next draw fills it.
    /// </summary>
    public abstract class AbstractBackStage : IBackStage
    {
        public const int ENTRY_SIZE = 4;

        /// <summary>
        /// Slot positions matter: SelectedIndex and LastSubmitIndex are indices into this array.
        /// </summary>
        [JsonProperty] protected IBattleCard[] _slots = new IBattleCard[ENTRY_SIZE];

        [JsonIgnore]
        public List<IBattleCard> AllEntries
        {
            // Compacts the array: slots {A, null, C, null} give [A, C], so an index in this list
            // is not a slot index.
            get { return _slots.Where(card => card != null).ToList(); }
        }

        /// <summary>
        /// The cards that can be chosen: none while the backstage is locked.
        /// </summary>
        [JsonIgnore]
        public List<IBattleCard> Entries
        {
            // A new empty list on each call while locked; AllEntries and HasAura still see the
            // locked cards.
            get { return IsLocked ? new List<IBattleCard>() : AllEntries; }
        }

        [JsonProperty] public bool IsLocked { get; set; }

        /// <summary>
        /// True once a card has left the bench (put or removed): the next draw then fills that one
        /// slot (BackstagePresentation.UpdateBackstage); the first fill lays out every slot.
        /// </summary>
        [JsonProperty] public bool IsModified { get; protected set; }

        [JsonProperty] public int SelectedIndex { get; set; }

        [JsonIgnore]
        public bool[] Slots
        {
            // Slots {A, null, C, null} give {true, false, true, false}.
            get { return _slots.Select(card => card != null).ToArray(); }
        }

        [JsonProperty] public int LastSubmitIndex { get; protected set; }

        [JsonProperty] public IBattleCard LastSubmit { get; protected set; }

        [JsonProperty] public IBattleCard LastAdded { get; protected set; }

        [JsonIgnore]
        public bool HasAura
        {
            get { return AllEntries.Any(card => card.Skill_Secondary != null && card.Skill_Secondary.IsAura); }
        }

        public bool IsEntried(string cardUqId)
        {
            return _slots.Any(card => card != null && card.UqId == cardUqId);
        }

        /// <summary>
        /// Puts the card in the first empty slot, or returns null when all are full.
        /// </summary>
        public IBattleCard Add(IBattleCard card)
        {
            if (card == null)
            {
                return null;
            }
            // With slots {A, null, C, null}, D goes to index 1. A card already in a slot is not
            // checked for and would take a second one; IsModified stays as it was.
            for (var i = 0; i < _slots.Length; i++)
            {
                if (_slots[i] == null)
                {
                    _slots[i] = card;
                    LastAdded = card;
                    return card;
                }
            }
            return null;
        }

        public void Remove(IBattleCard card)
        {
            // Clears every slot holding that UqId, not only the first; IsModified is set only when
            // one matched, and LastSubmit is left as it was.
            for (var i = 0; i < _slots.Length; i++)
            {
                if (_slots[i] != null && card != null && _slots[i].UqId == card.UqId)
                {
                    _slots[i] = null;
                    IsModified = true;
                }
            }
        }

        /// <summary>
        /// The card leaves its slot to be put on the board.
        /// </summary>
        public void Submit(IBattleCard card)
        {
            for (var i = 0; i < _slots.Length; i++)
            {
                // Stops at the first match, and the index is recorded before the slot is cleared;
                // no match changes nothing.
                if (_slots[i] != null && card != null && _slots[i].UqId == card.UqId)
                {
                    LastSubmitIndex = i;
                    LastSubmit = _slots[i];
                    _slots[i] = null;
                    IsModified = true;
                    return;
                }
            }
        }

        public IBattleCard ForceSubmit(int index)
        {
            // index must lie in 0 to ENTRY_SIZE - 1 or the array access throws; an empty slot
            // returns null with no change.
            var card = _slots[index];
            if (card != null)
            {
                Submit(card);
            }
            return card;
        }

        public IBattleCard GetCardByUqId(string cardUqId)
        {
            return _slots.FirstOrDefault(card => card != null && card.UqId == cardUqId);
        }

        public void ForceSelectCard(IBattleCard card)
        {
            for (var i = 0; i < _slots.Length; i++)
            {
                // If no slot matches, the old SelectedIndex is kept.
                if (_slots[i] != null && card != null && _slots[i].UqId == card.UqId)
                {
                    SelectedIndex = i;
                }
            }
        }

        public void RemoveAll()
        {
            // A fresh array empties every slot; LastSubmit, LastAdded and SelectedIndex keep their
            // values.
            _slots = new IBattleCard[ENTRY_SIZE];
            IsModified = false;
        }

        public abstract IBackStage Clone();

        protected T CloneTo<T>(T other) where T : AbstractBackStage
        {
            // Array.Clone copies the slots but not the cards, so both backstages hold the same
            // card objects until FixReference points one of them at another set.
            other._slots = (IBattleCard[])_slots.Clone();
            other.IsLocked = IsLocked;
            other.IsModified = IsModified;
            other.SelectedIndex = SelectedIndex;
            other.LastSubmitIndex = LastSubmitIndex;
            other.LastSubmit = LastSubmit;
            other.LastAdded = LastAdded;
            return other;
        }

        public JSONArray ToJSON_simple()
        {
            var array = new JSONArray();
            // Only filled slots are written, in slot order, so the array doesn't show which slots
            // were empty.
            AllEntries.ForEach(card => array.Add(null, card.ToJSON_simple()));
            return array;
        }

        public void FixReference(IEnumerable<IBattleCard> allCards)
        {
            var cards = allCards.ToList();
            for (var i = 0; i < _slots.Length; i++)
            {
                if (_slots[i] != null)
                {
                    var uqid = _slots[i].UqId;
                    // A card with no UqId match in allCards is kept as it was, not cleared.
                    _slots[i] = cards.FirstOrDefault(card => card.UqId == uqid) ?? _slots[i];
                }
            }
            if (LastSubmit != null)
            {
                var uqid = LastSubmit.UqId;
                LastSubmit = cards.FirstOrDefault(card => card.UqId == uqid) ?? LastSubmit;
            }
            if (LastAdded != null)
            {
                var uqid = LastAdded.UqId;
                LastAdded = cards.FirstOrDefault(card => card.UqId == uqid) ?? LastAdded;
            }
        }
    }

    public class BackStageModel : AbstractBackStage
    {
        public BackStageModel()
        {
        }

        public override IBackStage Clone()
        {
            return CloneTo(new BackStageModel());
        }
    }
}
