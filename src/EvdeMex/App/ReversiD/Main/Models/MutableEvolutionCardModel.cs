/*
 * Evolution card whose need items are all created as MutableEvolutionNeedItemModel through the
 * CreateNeedItem override. That is what lets GetNeedItemAt hand out the changeable form.
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// このクラスは進化情報のモデルです
    /// </summary>
    public class MutableEvolutionCardModel : ImmutableEvolutionCardModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="node">JSONノード</param>
        public MutableEvolutionCardModel(SimpleJSON.JSONNode node)
            : base(node)
        {
        }

        /// <summary>
        /// 必要素材指定リストから変更可能な必要素材情報を要素番号指定取得します
        /// </summary>
        /// <param name="index">要素番号</param>
        /// <returns>変更可能な必要素材情報</returns>
        public MutableEvolutionNeedItemModel GetNeedItemAt(int index)
        {
            // The as cast yields null rather than throwing when an element is not the mutable
            // type.
            return NeedItems[index] as MutableEvolutionNeedItemModel;
        }

        /// <summary>
        /// 必要素材指定情報が入っているはずのノード情報配列から変換可能な情報を作成
        /// </summary>
        /// <param name="node">必要素材指定リスト情報入りの配列ノード</param>
        /// <returns>変更可能な必要素材情報群</returns>
        protected override ImmutableEvolutionNeedItemModel CreateNeedItem(SimpleJSON.JSONNode node)
        {
            // Every need item this card creates is mutable, which is what makes the cast in
            // GetNeedItemAt succeed.
            return new MutableEvolutionNeedItemModel(node);
        }
    }
}
