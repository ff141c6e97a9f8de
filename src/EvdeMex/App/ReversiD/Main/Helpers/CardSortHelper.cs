/*
 * Orders card lists for the card screens and gives each order a label. Sort and
 * SortReverseCoinCardList never touch the list they are given: each copies it and sorts the copy.
 * Both use the private Compare, which picks a key by the chosen CardSort and then applies fixed
 * tie-breaks. The shop sort handles its three PURCHASE_ sorts on the shop item and hands every
 * other sort to Compare on the item's card. The favorite order reads the user from UserManager
 * each time, so its result depends on the user logged in when the sort runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// Sorts card lists by a CardSort and names each sort. Stats, rarity and get time put the
    /// highest (newest) first; ids, reference numbers, tribe, type and skills go in ascending
    /// order. Ties keep the newest card first, then the unique id, so an order never changes
    /// between two sorts of the same list.
    /// </summary>
    public static class CardSortHelper
    {
        /// <summary>
        /// Returns a fixed display label for each listed sort. Any other CardSort falls back to the
        /// name of its enum member.
        /// </summary>
        public static string GetSortLabel(CardSort cardSort)
        {
            switch (cardSort)
            {
                case CardSort.GETTIME: return "取得順";
                case CardSort.RARITY: return "稀有度順";
                case CardSort.COST: return "Cost順";
                case CardSort.LEVEL: return "Lv順";
                case CardSort.HP: return "HP順";
                case CardSort.ATTACK: return "ATK順";
                case CardSort.PLUS: return "追加值順";
                case CardSort.SKILL1: return "技能順";
                case CardSort.SKILL2: return "連繫技能順";
                case CardSort.SKILL_AND_COMBO: return "技能・連繫技能順";
                case CardSort.ELEMENT: return "屬性順";
                case CardSort.TYPE: return "類型順";
                case CardSort.FAVORITE: return "最愛順";
                case CardSort.REF_NO: return "圖鑑No.順";
                case CardSort.ROOT_CARD_ID: return "角色順";
                case CardSort.EVENT_NOTIFICATION: return "通知設定順";
                case CardSort.PURCHASE_FROM_TIME: return "販賣開始順";
                case CardSort.PURCHASE_TO_TIME: return "販賣結束順";
                case CardSort.PURCHASE_REVERSE_COIN_PRICE: return "價格順";
            }
            return cardSort.ToString();
        }

        public static List<ImmutableCardModel> Sort(List<ImmutableCardModel> cards, CardSort cardSort)
        {
            // A null list gives back null, not an empty list. An empty list gives back a new empty
            // list.
            if (cards == null)
            {
                return null;
            }
            // The list is copied so the caller's list keeps its order. List.Sort is not stable,
            // which is why Compare ends with tie-breaks on get time and unique id.
            var sorted = cards.ToList();
            sorted.Sort((a, b) => Compare(a, b, cardSort));
            return sorted;
        }

        /// <summary>
        /// Shop cards: the PURCHASE_ sorts order by the shop item (sale end and start soonest
        /// first, price lowest first); the others order by the card.
        /// </summary>
        public static List<IShopItemCard> SortReverseCoinCardList(List<IShopItemCard> items, CardSort cardSort)
        {
            if (items == null)
            {
                return null;
            }
            var sorted = items.ToList();
            sorted.Sort((a, b) =>
            {
                int result = 0;
                switch (cardSort)
                {
                    case CardSort.PURCHASE_TO_TIME: result = a.CurrentToTime.CompareTo(b.CurrentToTime); break;
                    case CardSort.PURCHASE_FROM_TIME: result = b.FromTime.CompareTo(a.FromTime); break;
                    case CardSort.PURCHASE_REVERSE_COIN_PRICE: result = a.CurrentPrice.CompareTo(b.CurrentPrice); break;
                    // Non-shop sorts return straight from Compare on the two cards, so the GoodsId
                    // tie-break below never applies to them.
                    default: return Compare(a.Card, b.Card, cardSort);
                }
                // Equal end times, start times or prices are ordered by GoodsId, ascending.
                return result != 0 ? result : a.GoodsId.CompareTo(b.GoodsId);
            });
            return sorted;
        }

        private static int Compare(ImmutableCardModel a, ImmutableCardModel b, CardSort cardSort)
        {
            // Null cards always go last. For a null a and a non-null b, the result is 1 - 0 = 1,
            // so a sorts after b. Two nulls give 0 and skip the tie-breaks.
            if (a == null || b == null)
            {
                return (a == null ? 1 : 0) - (b == null ? 1 : 0);
            }
            int result = 0;
            switch (cardSort)
            {
                case CardSort.RARITY: result = b.Rarity.CompareTo(a.Rarity); break;
                case CardSort.COST: result = b.Cost.CompareTo(a.Cost); break;
                case CardSort.LEVEL: result = b.Level.CompareTo(a.Level); break;
                case CardSort.HP: result = b.HP.CompareTo(a.HP); break;
                case CardSort.ATTACK: result = b.ATK.CompareTo(a.ATK); break;
                // Orders by the sum of both bonuses. If a has 3 + 2 = 5 and b has 4 + 0 = 4, then
                // 4.CompareTo(5) is -1, so a comes first.
                case CardSort.PLUS: result = (b.HPPlus + b.AttackPlus).CompareTo(a.HPPlus + a.AttackPlus); break;
                // Uses ordinal string order, where a null skill id sorts before any non-null one.
                case CardSort.SKILL1: result = string.CompareOrdinal(a.SkillID_Primary, b.SkillID_Primary); break;
                case CardSort.SKILL2: result = string.CompareOrdinal(a.SkillID_Secondary, b.SkillID_Secondary); break;
                // Orders by the primary skill id, and only equal primaries are then ordered by the
                // secondary id.
                case CardSort.SKILL_AND_COMBO:
                    result = string.CompareOrdinal(a.SkillID_Primary, b.SkillID_Primary);
                    if (result == 0) result = string.CompareOrdinal(a.SkillID_Secondary, b.SkillID_Secondary);
                    break;
                case CardSort.ELEMENT: result = a.Tribe.CompareTo(b.Tribe); break;
                case CardSort.TYPE: result = a.CardType.CompareTo(b.CardType); break;
                // In bool comparison true is greater than false, so putting b first puts favorites
                // first. With no user or no favorite list, every card is false and the order falls
                // to get time.
                case CardSort.FAVORITE: result = IsFavorite(b).CompareTo(IsFavorite(a)); break;
                case CardSort.REF_NO: result = a.ReferenceNo.CompareTo(b.ReferenceNo); break;
                case CardSort.ROOT_CARD_ID: result = string.CompareOrdinal(a.RootCardId, b.RootCardId); break;
                case CardSort.EVENT_NOTIFICATION: result = b.IsNotificationTarget.CompareTo(a.IsNotificationTarget); break;
            }
            // Sorts with no case above, such as GETTIME or the PURCHASE_ sorts, leave result at 0
            // and are ordered only by these tie-breaks.
            if (result == 0)
            {
                result = b.GetTime.CompareTo(a.GetTime);
            }
            if (result == 0)
            {
                // The last tie-break, so two different cards with different unique ids never
                // compare equal.
                result = string.CompareOrdinal(a.UqId, b.UqId);
            }
            return result;
        }

        /// <summary>
        /// Returns false, rather than throwing, when there is no user or no favorite list.
        /// </summary>
        private static bool IsFavorite(ImmutableCardModel card)
        {
            var user = UserManager.Instance.User;
            return user != null && user.Favorite != null && user.Favorite.IsExist(card);
        }
    }
}
