/*
 * Holds the list of VC items read from a JSON node. The constructor makes an empty list, then adds
 * one ImmutableVCItemModel for each element of the node's "item" array, in array order. Nothing
 * adds or removes items after that. GetItemById scans the list through the enumerator and returns
 * the first item whose VCItemId matches, or null. The three named item properties are shortcuts
 * over that lookup.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// VCのアイテム一覧のモデル
    /// </summary>
    public class ImmutableVCItemListModel : Common.Models.AppModel, IEnumerable
    {
        protected List<ImmutableVCItemModel> mList;

        public ImmutableVCItemListModel(JSONNode node)
        {
            // The list is created before Parse runs, so when "item" fails validation the model has
            // zero items rather than a null list.
            mList = new List<ImmutableVCItemModel>();
            Parse(node);
        }

        /// <summary>
        /// アイテムの個数を取得する
        /// </summary>
        /// <value>アイテムの個数の値。</value>
        public int Count { get { return mList.Count; } }

        /// <summary>
        /// 「体力回復」アイテムを取得する
        /// </summary>
        /// <value>「体力回復」アイテムの値。</value>
        public ImmutableVCItemModel RecoveryStaminaItem {
            // Returns null when the list has no item with this id; the same holds for the other
            // two item properties.
            get { return GetItemById(VCItemId.RECOVERY); }
        }

        /// <summary>
        /// 「ゲーム続行」アイテムを取得する
        /// </summary>
        /// <value>「ゲーム続行」アイテムの値。</value>
        public ImmutableVCItemModel ContinueGameItem {
            get { return GetItemById(VCItemId.CONTINUEGAME); }
        }

        /// <summary>
        /// 「ボックス拡張」アイテムを取得する
        /// </summary>
        /// <value>「ボックス拡張」アイテムの値。</value>
        public ImmutableVCItemModel AddMaxBoxSlotItem {
            get { return GetItemById(VCItemId.ADDCARDBOXSLOT); }
        }

        /// <summary>
        /// IDでアイテムを取得する
        /// </summary>
        /// <returns>アイテムを返却します。</returns>
        /// <param name="itemId">アイテムのID</param>
        public ImmutableVCItemModel GetItemById(VCItemId itemId)
        {
            // A linear scan in list order. If two items share an id, the one that came earlier in
            // the JSON array wins.
            foreach (ImmutableVCItemModel item in this) {
                if (item.ItemId == itemId) {
                    return item;
                }
            }

            // No match gives null. Callers of RecoveryStaminaItem, ContinueGameItem and
            // AddMaxBoxSlotItem must check for null.
            return null;
        }

        /// <summary>
        /// There is no bounds check here, so an index outside 0 to Count-1 throws from the list
        /// indexer.
        /// </summary>
        public ImmutableVCItemModel this [int index] {
            get { return mList [index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return new ListEnumerator<ImmutableVCItemModel>(mList);
        }

        public override string ToString()
        {
            return string.Format("[ImmutableVCItemListModel: NumOfVCItems={0}]", Count);
        }

        protected void Parse(JSONNode node)
        {
            // A node without a valid "item" value leaves the list empty, and Count is 0.
            if (ValidateJSONValue(node, "item") == false) {
                return;
            }

            JSONArray arr = node ["item"].AsArray;

            foreach (JSONNode subNode in arr) {
                // Every array element becomes one item, so Count equals the array length even when
                // an element lacks some keys.
                mList.Add(new ImmutableVCItemModel(subNode));
            }
        }
    }
}
