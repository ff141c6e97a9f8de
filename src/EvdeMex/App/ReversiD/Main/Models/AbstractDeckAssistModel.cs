/*
 * Decides whether a card swap or a whole deck fits a cost ceiling and, optionally, a required deck
 * master. SelectableCard runs three checks in a fixed order and returns the first failing reason:
 * the deck's own selection rules, then the cost after swapping beforeCard for afterCard against
 * AssistCost, then DeckMasterHelper's tribe check. ValidateDeck applies the same ideas to a
 * finished deck: usability, total cost, then deck-master equality. Subclass constructors fill Type
 * and Name, and may set AssistDecKMaster. When it is UNKNOWN, the deck-master step is skipped.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// デッキアシストモデルの共通部分です
    /// </summary>
    public abstract class AbstractDeckAssistModel : AppModel, IDeckAssist
    {
        /// <summary>
        /// アシストタイプ
        /// </summary>
        /// <value>The type.</value>
        public DeckAssistType Type { get; protected set; }

        /// <summary>
        /// 補助情報を返却する
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; protected set; }

        /// <summary>
        /// 使用できるカードのコスト値<!-- 超えた場合は選べなくする -->
        /// </summary>
        /// <value>The max cost.</value>
        public int AssistCost { get; protected set; }

        /// <summary>
        /// デッキマスターチェック
        /// </summary>
        /// <value>The assist dec k master.</value>
        public DeckMaster AssistDecKMaster { get; protected set; }

        /// <summary>
        /// タイトル名
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; protected set; }

        /// <summary>
        /// Only the cost ceiling and the description are set here; Type, Name and AssistDecKMaster
        /// are left to subclass constructors, whose bodies run after this one.
        /// </summary>
        public AbstractDeckAssistModel(int assistCost, string description = null)
        {
            AssistCost = assistCost;
            Description = description;
        }

        /// <summary>
        /// カードが選択可能かの確認を行います
        /// </summary>
        /// <param name="targetDeck">Target deck.</param>
        /// <param name="beforeCard">Before card.</param>
        /// <param name="afterCard">After card.</param>
        /// <returns></returns>
        public virtual CardDisableReason SelectableCard(ICardDeck targetDeck, ImmutableCardModel beforeCard, ImmutableCardModel afterCard)
        {
            // 基本の項目チェック
            CardDisableReason baseReason = targetDeck.SelectableCard(beforeCard, afterCard);
            // A failure from the deck's own rules wins over every assist rule, so the caller sees
            // that reason rather than MAX_COST or DECK_MASTER.
            if (baseReason != CardDisableReason.OK)
            {
                return baseReason;
            }

            // 設定できるMaxコストを越えてしまう場合
            if (!targetDeck.ValidateMaxCost(beforeCard, afterCard, AssistCost))
            {
                return CardDisableReason.MAX_COST;
            }

            // 指定がなければここでおしまい
            if (AssistDecKMaster == DeckMaster.UNKNOWN)
            {
                return CardDisableReason.OK;
            }

            // デッキマスターの確認
            var validDeckMaster = DeckMasterHelper.ValidateTribe(AssistDecKMaster, targetDeck, beforeCard, afterCard);
            return validDeckMaster ? CardDisableReason.OK : CardDisableReason.DECK_MASTER;
        }

        /// <summary>
        /// デッキを追加してもいいか判断を行います
        /// </summary>
        /// <param name="targetDeck"></param>
        /// <returns></returns>
        public virtual bool ValidateDeck(ICardDeck targetDeck)
        {
            // まず予約フラグ群で使えないものは除外してしまいます
            if (!targetDeck.Usable())
            {
                return false;
            }

            // Costがオーバーしていたら追加不可
            if (AssistCost < targetDeck.GetCostTotal())
            {
                // The test is a strict less-than: with AssistCost 50, a total of 50 passes and a
                // total of 51 is rejected.
                return false;
            }

            // 特に指定はない
            if (AssistDecKMaster == DeckMaster.UNKNOWN)
            {
                // UNKNOWN means there is no deck-master requirement, so a usable deck within the
                // cost ceiling is accepted here.
                return true;
            }

            // デッキタイプチェック
            var deckMasterType = DeckMasterHelper.GetDeckMaster(targetDeck);
            return AssistDecKMaster == deckMasterType;
        }
    }
}
