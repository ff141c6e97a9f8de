/*
 * A deck-master filter for custom battles, titled "屬性限制". It offers one option for each DeckMaster
 * in the array it is given, and option i stands for deckMasterList[i]. Filter returns the
 * DeckMasters whose options are checked, not a subset of its argument.
 */
using pumpkin.display;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class CustomBattleFilterInfoDeckMaster : AbstractFilterInfo<DeckMaster>
    {
        private DeckMaster[] mList;

        /// <summary>
        /// Passing null as the group to the base constructor goes with GetPersistantKeySuffix
        /// returning null, so check state is not stored between sessions.
        /// </summary>
        public CustomBattleFilterInfoDeckMaster(DeckMaster[] deckMasterList) : base(null)
        {
            First = CreateFirst("屬性限制");
            mList = deckMasterList;
            // One option per array element, in array order, so checked indices map straight back
            // to mList.
            for (var i = 0; i < mList.Length; i++)
            {
                SecondList.Add(CreateSecond(i));
            }
        }

        public override List<DeckMaster> Filter(List<DeckMaster> items = null)
        {
            // The argument is discarded. The result is built from mList alone, and it is an empty
            // list when nothing is checked, not the input.
            items = new List<DeckMaster>();
            var checkedIndexList = GetCheckedIndexList();
            if (checkedIndexList.Count == 0)
            {
                return items;
            }

            for (var i = 0; i < checkedIndexList.Count; i++)
            {
                // GetValue returns the element as object, so the cast gives back the DeckMaster at
                // that checked index.
                items.Add((DeckMaster)mList.GetValue(checkedIndexList[i]));
            }
            return items;
        }

        public override DisplayObject CreateTitleIcon()
        {
            return SelectMenuIconFactory.DeckMaster();
        }

        public override DisplayObject CreateSecondIconAt(int index)
        {
            return SelectMenuIconFactory.DeckMasterAt(mList[index]);
        }

        protected override string GetPersistantKeySuffix(int index)
        {
            return null; // 非永続
        }

        protected override string GetSecondTitle(int index)
        {
            return DeckMasterHelper.GetName(mList[index]);
        }
    }
}
