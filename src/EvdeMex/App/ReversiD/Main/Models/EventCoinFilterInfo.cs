/*
 * Filters shop items for the event coin shop using three unsaved checkboxes: card, evolution item
 * and other. Each checkbox index maps to a group of ShopItemType values. Filter keeps the items
 * whose type is in the union of the checked groups. GetShopItemTypeList exposes that same union,
 * or every type when nothing is checked.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class EventCoinFilterInfo : AbstractFilterInfo<IShopItem>
    {
        /// <summary>
        /// Paired by index with the checkboxes added in the constructor: 0 is CARD, 1 is EVOITEM,
        /// and 2 ("其他") covers BATTLE_COIN, REVERSE_COIN and GOLD.
        /// </summary>
        private readonly List<List<ShopItemType>> mShopItemTypeMap = new List<List<ShopItemType>>()
        {
            new List<ShopItemType>() { ShopItemType.CARD },
            new List<ShopItemType>() { ShopItemType.EVOITEM },
            new List<ShopItemType>() { ShopItemType.BATTLE_COIN, ShopItemType.REVERSE_COIN,  ShopItemType.GOLD}
        };

        public EventCoinFilterInfo() : base(null)
        {
            First = CreateFirst("篩選");
            SecondList.Add(new CheckBoxInfo("棋", false));
            SecondList.Add(new CheckBoxInfo("進化道具", false));
            SecondList.Add(new CheckBoxInfo("其他", false));
        }

        /// <summary>
        /// With nothing checked, the same list instance comes back unchanged. Otherwise a new list
        /// is returned.
        /// </summary>
        public override List<IShopItem> Filter(List<IShopItem> targetItems)
        {
            var checkedIndexList = GetCheckedIndexList();
            if (checkedIndexList.Count == 0)
            {
                return targetItems;
            }

            var types = GetShopItemTypeList();

            // For example, checking only "其他" keeps items whose type is BATTLE_COIN, REVERSE_COIN
            // or GOLD and drops cards and evolution items.
            return targetItems.Where(i => types.Contains(i.GetItemType())).ToList();

        }
        /// <summary>
        /// With no checkbox checked, returns all five types flattened in map order, which means "no
        /// restriction".
        /// </summary>
        public List<ShopItemType> GetShopItemTypeList()
        {
            if (IsExistCheckedFilter())
            {
                var result = new List<ShopItemType>();
                for (var i = 0; i < SecondList.Count; i++)
                {
                    if (SecondList[i].Checked)
                    {
                        result.AddRange(mShopItemTypeMap[i]);
                    }
                }

                return result;
            }
            else
            {
                return mShopItemTypeMap.SelectMany(i => i).ToList();
            }
        }

        /// <summary>
        /// This filter supplies no title icon and no option icons.
        /// </summary>
        public override DisplayObject CreateTitleIcon()
        {
            return null;
        }

        public override DisplayObject CreateSecondIconAt(int index)
        {
            return null;
        }

        protected override string GetPersistantKeySuffix(int index)
        {
            return null; // 非永続
        }

        /// <summary>
        /// Returns the same text for every index. The options built in the constructor take their
        /// labels from their CheckBoxInfo constructors instead.
        /// </summary>
        protected override string GetSecondTitle(int index)
        {
            return "絞り込み";
        }
    }
}
