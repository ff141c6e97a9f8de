/*
 * Accumulates gifts from a JSON "gift_box" array as ImmutableGiftModel entries. It also keeps the
 * server's total_count, which is separate from the list length. It answers whether any gift is new
 * or unopened and finds the earliest expiry. Update appends without clearing, so callers that want
 * to replace the contents call Clear first. Remove and Clear adjust TotalCount along with the
 * list.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// プレゼントリストモデル
    /// </summary>
    public class MutableGiftListModel : AppModel
    {
        /// <summary>
        /// Exposed as-is through List, so outside edits change the results of HasNew and the other
        /// queries but not TotalCount.
        /// </summary>
        private List<IGift> mList = new List<IGift>();

        /// <summary>
        /// 全体のプレゼント個数
        /// </summary>
        /// <value>The total count.</value>
        public int TotalCount { get; private set; }
        /// <summary>
        /// 保持しているプレゼント情報のリスト
        /// </summary>
        /// <value>The list.</value>
        public List<IGift> List { get { return this.mList; } }

        public MutableGiftListModel()
        {
        }

        /// <summary>
        /// Sets JSON Data.
        /// </summary>
        /// <param name="node">Node.</param>
        public void Update(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// プレゼントのリストを空にする.
        /// </summary>
        public void Clear()
        {
            mList.Clear();
            TotalCount = 0;
        }

        /// <summary>
        /// 新規のプレゼントがあるかどうか
        /// </summary>
        /// <returns></returns>
        public bool HasNew()
        {
            return this.mList.Exists(gift => gift.IsNew);
        }

        /// <summary>
        /// 未開封のプレゼントがあるかどうか
        /// </summary>
        /// <returns></returns>
        public bool HasUnopened()
        {
            // ImmutableGiftModel defaults a missing open_time to -1, and IsOpen requires OpenTime
            // > -1, so such gifts count as unopened.
            return this.mList.Exists(gift => !gift.IsOpen());
        }

        /// <summary>
        /// 最もプレゼント有効期限が迫っている時間
        /// </summary>
        /// <returns></returns>
        public double GetClosestExpireTime()
        {
            // 有効期限が最小のものを選ぶ
            var minSpan = -1d;
            // An empty list returns -1. Gifts without expire_time default to -1 and take part in
            // Min, so [-1, 500] gives -1.
            if (this.mList.Count > 0)
            {
                minSpan = this.mList.Min(gift => gift.ExpireTime);
            }

            return minSpan;
        }

        /// <summary>
        /// リストからプレゼントを削除する
        /// </summary>
        /// <param name="gift"></param>
        public bool Remove(IGift gift)
        {
            bool result = this.mList.Remove(gift);
            // TotalCount is decremented only when the gift was actually in the list.
            if (result) TotalCount --;
            return result;
        }

        private void Parse(JSONNode node)
        {
            // TotalCount is overwritten on every Update, while gifts are appended to what the list
            // already holds.
            TotalCount = ParseJSONValue<int>(node, "total_count");
            var gift_box = node["gift_box"];
            if(gift_box != null)
            {
                for(int i=0,max=gift_box.Count; i<max; i++)
                {
                    var g = gift_box[i];
                    var gift = new ImmutableGiftModel(g);
                    this.mList.Add(gift);
                }
            }
        }
    }
}
