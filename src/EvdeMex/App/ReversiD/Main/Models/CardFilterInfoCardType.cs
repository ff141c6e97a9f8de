/*
 * Filters cards by card type, using entries from a JSON settings node. Each kept node becomes one
 * selectable item, and items are addressed by their position in mSettingList. That position is
 * translated back into a numeric type id both for filtering and for choosing icons.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using pumpkin.display;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class CardFilterInfoCardType : AbstractFilterInfo<ImmutableCardModel>
    {
        private List<JSONNode> mSettingList;

        public CardFilterInfoCardType(string persistatnGroup, JSONNode settingNode, CardBoxStateType cardBoxState) : base(persistatnGroup)
        {
            mSettingList = new List<JSONNode>();
            settingNode.Childs.ToList().ForEach((node) => {
                // Nodes with an empty "text" are skipped. In the NORMAL state the node whose id is
                // "1" or "1.0" is skipped as well, so indices count only the kept nodes.
                if (node != null && node["text"].Value != string.Empty) {
                    if (cardBoxState == CardBoxStateType.NORMAL) {
                        if (!IsReinforce(node)) {
                            mSettingList.Add(node);
                        }
                    } else {
                        mSettingList.Add(node);
                    }
                }
            });
            this.First = CreateFirst("印");
            var index = 0;
            mSettingList.ForEach((node) => {
                // One item is created per kept node, each allowed to show, with index 0 up to the
                // count minus one.
                SecondList.Add(CreateSecond(index, true));
                index++;
            });
        }

        public List<int> GetCardTypeIdList()
        {
            var idList = new List<int>();
            var index = 0;
            mSettingList.ForEach((node) => {
                idList.Add(GetCardTypeId(index));
                index++;
            });
            return idList;
        }

        public override List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards)
        {
            var idList = new List<int>();
            // Checked indices are mapped to type ids before they reach the helper, so the helper
            // works with ids, never with positions.
            GetCheckedIndexList().ForEach((index) => idList.Add(GetCardTypeId(index)));
            return CardBoxMultiFilterHelper.FilterByCardType(allCards, idList);
        }

        public override DisplayObject CreateTitleIcon()
        {
            return SelectMenuIconFactory.CardType();
        }

        public override DisplayObject CreateSecondIconAt(int index)
        {
            return SelectMenuIconFactory.CardTypeAt(GetCardTypeId(index));
        }

        protected override string GetPersistantKeySuffix(int index)
        {
            // The key suffix is the node's display text, so renaming a type's text in the settings
            // changes its saved key.
            return (string)mSettingList[index]["text"];
        }

        protected override string GetSecondTitle(int index)
        {
            return mSettingList[index]["text"].Value;
        }

        private int GetCardTypeId(int index)
        {
            try
            {
                // The ".0" is removed so that float-style ids parse as integers. For example,
                // "3.0" becomes "3" and then 3, while "3" parses directly. A missing or
                // non-numeric id falls into the catch and yields 0.
                var id = int.Parse(mSettingList[index]["id"].Value.Replace(".0", string.Empty));
                return id;
            }
            catch (Exception) {}
            return 0;
        }

        private bool IsReinforce(JSONNode node)
        {
            // Both the integer form and the float form of id 1 count as the reinforce type.
            return node["id"].Value == "1" || node["id"].Value == "1.0";
        }
    }
}
