/*
 * Holds the current sort order chosen from a fixed list of allowed options, and saves it to
 * SortCache under PersistantKey. A null key turns off both saving and restoring.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class CardSortInfo : ICardSortInfo
    {
        public string PersistantKey { get; private set; }
        public List<CardSort> List { get; private set; }
        public CardSort DefaultCardSort { get; private set; }

        private CardSort mCurrentCardSort;

        public CardSortInfo(string key, List<CardSort> list)
        {
            PersistantKey = key;
            List = list;
            // The first entry becomes the default, so the list must not be empty, or indexing it
            // throws.
            DefaultCardSort = List[0];
            mCurrentCardSort = DefaultCardSort;
        }

        public CardSort CardSort
        {
            get
            {
                return mCurrentCardSort;
            }
            set
            {
                // A value outside List is replaced by the default, so the current sort is always
                // one of the allowed options.
                if (!List.Contains(value)) {
                    value = DefaultCardSort;
                }
                // SortCache is written only when the value actually changes, and setting the
                // current value again does nothing.
                if (mCurrentCardSort == value) {
                    return;
                }
                mCurrentCardSort = value;
                SaveCurrentCardSort();
            }
        }

        public void RestoreCardSort()
        {
            if (PersistantKey == null) {
                this.CardSort = DefaultCardSort;
            } else {
                var str = SortCache.Get(PersistantKey);
                // Whatever ParseEnum returns, the assignment below goes through the setter, so a
                // stored value that is no longer in List falls back to DefaultCardSort.
                var sort = AppModel.ParseEnum<CardSort>(str, DefaultCardSort);
                this.CardSort = sort;
            }
        }

        private void SaveCurrentCardSort()
        {
            if (PersistantKey == null) {
                return;
            }
            // The enum name is stored, which is what RestoreCardSort parses back.
            SortCache.Set(PersistantKey, CardSort.ToString());
        }
    }
}
