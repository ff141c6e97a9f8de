/*
 * Describes one evolution option for a card: the resulting card, the kind of evolution and the
 * items it needs. The card and the evolution type are read from the same node as the need items,
 * and each need item is built through the overridable CreateNeedItem. The two checks walk
 * NeedItems and stop at the first failing item, and both return true when there are no need items.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// 進化情報モデル
    /// </summary>
    public class ImmutableEvolutionCardModel : AppModel
    {
        public ImmutableEvolutionCardModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// 進化後カードを取得する
        /// </summary>
        public ImmutableCardModel Card { get; private set; }

        /// <summary>
        /// 進化状態を取得する
        /// </summary>
        public EvolutionType EvoType { get; private set; }

        /// <summary>
        /// 必要アイテムを取得する
        /// </summary>
        public List<ImmutableEvolutionNeedItemModel> NeedItems { get; private set; }

        /// <summary>
        /// すべての必要素材を準備完了しているかチェックする
        /// </summary>
        public bool IsEvolutionReadyCompleted()
        {
            foreach (var item in NeedItems)
            {
                // Each item is asked for readiness, and a single unready item makes the result
                // false.
                if (!item.IsReadyCompleted())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 進化に必要なすべての素材が存在するかどうかのチェック
        /// </summary>
        public bool HasAllNeedItems()
        {
            foreach (var item in NeedItems)
            {
                // Any item reporting IsShort makes this false, regardless of IsReadyCompleted.
                if (item.IsShort)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Subclasses override this to supply their own need-item type; it is called from Parse
        /// during construction, before any subclass constructor body has run.
        /// </summary>
        protected virtual ImmutableEvolutionNeedItemModel CreateNeedItem(JSONNode node)
        {
            return new ImmutableEvolutionNeedItemModel(node);
        }

        private void Parse(JSONNode node)
        {
            // The card is built from the whole evolution node, not from a nested key.
            Card = new ImmutableCardModel(node);
            EvoType = ParseEnum<EvolutionType>(node, "evolution_type", EvolutionType.UNKNOWN);
            // ToList builds the items once, so CreateNeedItem runs for each element here and not
            // on later reads.
            NeedItems = node["need_item"].AsArray.Childs.Select(item => CreateNeedItem(item)).ToList();
        }
    }
}
