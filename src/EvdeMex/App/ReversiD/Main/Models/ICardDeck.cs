/*
 * A numbered, named deck that can be enumerated and indexed. It reports cost, attack and HP
 * totals, its leader card and index, and whether it is empty, usable or removable. SelectableCard
 * returns a CardDisableReason rather than a bool, so callers learn why a swap is refused.
 * ValidateMaxCost has two overloads, and the second takes the cost limit as an argument.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface ICardDeck : IEnumerable<ImmutableCardModel>
    {
        ImmutableCardModel this[int index] { get; }
        string DeckName { get; }
        string Description { get; }
        string DescriptionAssetBundleName { get; }
        int GetCostTotal();
        string GetDeckNameDescrption();
        List<IncompleteDeckReason> GetIncompleteReasons();
        ImmutableCardModel GetLeaderCard();
        DeckTypeInfoModel Info { get; }
        bool IsEmpty();
        string LeaderCardUqId { get; }
        int No { get; }
        bool Removable();
        CardDisableReason SelectableCard(ImmutableCardModel replacingCard, ImmutableCardModel newCard);
        string TrialDeckId { get; }
        DeckType Type { get; }
        bool Usable();
        bool ValidateMaxCost(ImmutableCardModel beforeCard, ImmutableCardModel afterCard);
        bool ValidateMaxCost(ImmutableCardModel beforeCard, ImmutableCardModel afterCard, int maxCost);
        List<ImmutableCardModel> ToList();
        int Count { get; }
        int GetAttackTotal();
        int GetHPTotal();
        int GetLeaderCardIndex();
        int GetMaxCost();
    }
}
