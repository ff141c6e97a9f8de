/*
 * Lists the evolution options available for one base card and sums up which kinds of evolution are
 * currently possible. Parse reads the base card id and builds one ImmutableEvolutionCardModel per
 * element of evolution_card through the overridable CreateEvolutionCard.
 * GetAllEvolutionPossibilityCheck considers only options whose need items are all present.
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
    public class ImmutableEvolutionCheckModel : AppModel
    {
        public ImmutableEvolutionCheckModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// 進化前ベースカードのIDを取得する
        /// </summary>
        public string BaseCardId { get; private set; }

        /// <summary>
        /// 進化後進化カードの数を取得する
        /// </summary>
        public int EvolutionCardsCount { get { return EvolutionCards.Count; } }

        /// <summary>
        /// 進化後進化カードのリストを取得する
        /// </summary>
        public List<ImmutableEvolutionCardModel> EvolutionCards { get; private set; }
        
        /// <summary>
        /// 進化可否をチェックする
        /// </summary>
        public EvolutionType GetAllEvolutionPossibilityCheck()
        {
            // UNKNOWN is returned when no option has all its items.
            var type = EvolutionType.UNKNOWN;
            var set = new HashSet<EvolutionType>();

            for (int i = 0; i < EvolutionCardsCount; ++i)
            {
                // Options that lack an item are skipped, and each qualifying option overwrites
                // type, so when only one kind qualifies the result is the type of the last
                // qualifying option.
                if (HasAllNeedItemsAt(i))
                {
                    type = EvolutionCards[i].EvoType;
                    set.Add(type);
                }
                // Once both NORMAL and COMBAT have been seen the answer is BOTH and the loop
                // stops: for options [NORMAL ready, COMBAT short, COMBAT ready], type becomes
                // NORMAL, stays NORMAL, then becomes BOTH at index 2.
                if (set.Contains(EvolutionType.NORMAL) && set.Contains(EvolutionType.COMBAT))
                {
                    type = EvolutionType.BOTH;
                    break;
                }
            }

            return type;
        }

        /// <summary>
        /// This is called from Parse during construction, so an override runs before the subclass
        /// constructor body.
        /// </summary>
        protected virtual ImmutableEvolutionCardModel CreateEvolutionCard(JSONNode node)
        {
            return new ImmutableEvolutionCardModel(node);
        }

        private void Parse(JSONNode node)
        {
            BaseCardId = ParseJSONValue<string>(node, "base_card_id", null);
            // Options keep the array order and are built once here; EvolutionCardsCount reads this
            // list.
            EvolutionCards = node["evolution_card"].AsArray.Childs.Select(item => CreateEvolutionCard(item)).ToList();
        }

        /// <summary>
        /// The index must lie between 0 and EvolutionCardsCount - 1; the only caller passes loop
        /// indices within that range.
        /// </summary>
        private bool HasAllNeedItemsAt(int index)
        {
            return EvolutionCards[index].HasAllNeedItems();
        }
    }
}
