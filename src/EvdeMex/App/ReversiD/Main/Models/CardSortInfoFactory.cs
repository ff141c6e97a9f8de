/*
 * Builds the CardSortInfo (the sort and filter option set) for each card-box screen and each box
 * state, caching every result in a static dictionary keyed by a fixed string. Each public getter
 * switches on CardBoxStateType and passes a key and one of the static CardSort lists to Create.
 * Repeat calls for the same screen and state therefore return the same instance, and any state
 * left out of a getter's switch yields null. Several screens share the NORMAL or REINFORCE list
 * but use different keys, so each screen still gets its own instance. The lists sit below the
 * methods, but C# runs static field initializers before any static member is first used, so they
 * are already set when a getter reads them.
 */
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public static class CardSortInfoFactory
    {
        /// <summary>
        /// Cache shared by every caller for the life of the process. Nothing in this class removes
        /// entries, so any state a caller stores on a returned CardSortInfo carries over to later
        /// requests for the same key.
        /// </summary>
        private static Dictionary<string, CardSortInfo> mTable = new Dictionary<string, CardSortInfo>();
        /// <summary>
        /// The first call for a key builds and stores the instance. Later calls return the stored
        /// one and ignore the list argument, so each key must always be paired with the same list.
        /// For example, a second Create("deck_normal", NORMAL) returns the object from the first
        /// call.
        /// </summary>
        private static CardSortInfo Create(string key, List<CardSort> list)
        {
            if (mTable.ContainsKey(key))
            {
                return mTable[key];
            }
            else
            {
                var result = new CardSortInfo(key, list);
                mTable[key] = result;
                return result;
            }
        }

        //----------------------------------------------
        // DECK
        //----------------------------------------------
        public static CardSortInfo GetDeckCardBox(CardBoxStateType type)
        {
            switch (type)
            {
                case CardBoxStateType.NORMAL: return CardSortInfoFactory.Create("deck_normal", NORMAL);
                case CardBoxStateType.REINFORCE: return CardSortInfoFactory.Create("deck_reinforce", REINFORCE);
            }
            // Any state without a case, such as SAME_SKILL, ends here, so callers get null rather
            // than an exception.
            return null;
        }

        //----------------------------------------------
        // POWER_UP
        //----------------------------------------------
        public static CardSortInfo GetPowerUpCardBox(CardBoxStateType type)
        {
            switch (type)
            {
                case CardBoxStateType.NORMAL: return CardSortInfoFactory.Create("powerup_normal", NORMAL);
                case CardBoxStateType.REINFORCE: return CardSortInfoFactory.Create("powerup_reinforce", REINFORCE);
            }
            return null;
        }
        public static CardSortInfo GetPowerUpMaterialCardBox(CardBoxStateType type)
        {
            switch (type)
            {
                case CardBoxStateType.NORMAL: return CardSortInfoFactory.Create("powerup_material_normal", NORMAL);
                case CardBoxStateType.REINFORCE: return CardSortInfoFactory.Create("powerup_material_reinforce", REINFORCE);
                // SAME_SKILL is handled only for power-up material and uses a list that offers
                // nothing but ELEMENT.
                case CardBoxStateType.SAME_SKILL: return CardSortInfoFactory.Create("powerup_material_sameskill", POWERUP_MATERIAL_SAME_SKILL);
            }
            return null;
        }

        //----------------------------------------------
        // EVOLUTION
        //----------------------------------------------
        public static CardSortInfo GetEvolutionCardBox(CardBoxStateType type)
        {
            switch (type)
            {
                case CardBoxStateType.NORMAL: return CardSortInfoFactory.Create("evolution_normal", NORMAL);
                case CardBoxStateType.REINFORCE: return CardSortInfoFactory.Create("evolution_reinforce", REINFORCE);
            }
            return null;
        }

        /// <summary>
        /// Takes no state, so only one instance ever exists under this key.
        /// </summary>
        public static CardSortInfo GetEvolutionNeedItemCardBox()
        {
            return CardSortInfoFactory.Create("evolution_need_item", EVOLUTION_NEED_ITEM);
        }

        //----------------------------------------------
        // POSESSION
        //----------------------------------------------
        public static CardSortInfo GetPosessionCardBox(CardBoxStateType type)
        {
            switch (type)
            {
                case CardBoxStateType.NORMAL: return CardSortInfoFactory.Create("posession_normal", NORMAL);
                case CardBoxStateType.REINFORCE: return CardSortInfoFactory.Create("posession_reinforce", REINFORCE);
            }
            return null;
        }

        //----------------------------------------------
        // SALE
        //----------------------------------------------
        public static CardSortInfo GetSaleCardBox(CardBoxStateType type)
        {
            switch (type)
            {
                case CardBoxStateType.NORMAL: return CardSortInfoFactory.Create("sale_normal", NORMAL);
                case CardBoxStateType.REINFORCE: return CardSortInfoFactory.Create("sale_reinforce", REINFORCE);
            }
            return null;
        }

        //----------------------------------------------
        // HELPER EDIT
        //----------------------------------------------
        public static CardSortInfo GetHelperCardBox(CardBoxStateType type)
        {
            switch (type)
            {
                // Helper editing uses its own lists, which leave out ELEMENT but otherwise match
                // NORMAL and REINFORCE.
                case CardBoxStateType.NORMAL: return CardSortInfoFactory.Create("helper_normal", HELPER_EDIT_NORMAL);
                case CardBoxStateType.REINFORCE: return CardSortInfoFactory.Create("helper_reinforce", HELPER_EDIT_REINFORCE);
            }
            return null;
        }

        //----------------------------------------------
        // FAVORITE EDIT
        //----------------------------------------------
        public static CardSortInfo GetFavoriteCardBox(CardBoxStateType type)
        {
            switch (type)
            {
                case CardBoxStateType.NORMAL: return CardSortInfoFactory.Create("favorite_normal", NORMAL);
                case CardBoxStateType.REINFORCE: return CardSortInfoFactory.Create("favorite_reinforce", REINFORCE);
            }
            return null;
        }

        //================================================================================//
        //============================ 通知・検索絞込                 =========================//
        //================================================================================//
        public static CardSortInfo GetEventNotification()
        {
            return CardSortInfoFactory.Create("event_notification", EVENT_NOTIFICATION);
        }

        /// <summary>
        /// The reference list puts REF_NO first and otherwise mirrors NORMAL without GETTIME and
        /// FAVORITE.
        /// </summary>
        public static CardSortInfo GetReference()
        {
            return CardSortInfoFactory.Create("reference", REFERENCE);
        }
        // DECK
        private static readonly List<CardSort> NORMAL =
        new List<CardSort>{
            CardSort.GETTIME, CardSort.RARITY, CardSort.ELEMENT, CardSort.TYPE, CardSort.LEVEL, CardSort.HP, CardSort.ATTACK,
            CardSort.PLUS, CardSort.COST, CardSort.SKILL1, CardSort.SKILL2, CardSort.FAVORITE, CardSort.ROOT_CARD_ID};

        /// <summary>
        /// Same as NORMAL except that TYPE and PLUS are left out.
        /// </summary>
        private static readonly List<CardSort> REINFORCE =
        new List<CardSort>{
            CardSort.GETTIME, CardSort.RARITY, CardSort.ELEMENT, CardSort.LEVEL, CardSort.HP, CardSort.ATTACK,
            CardSort.COST, CardSort.SKILL1, CardSort.SKILL2, CardSort.FAVORITE, CardSort.ROOT_CARD_ID};

        /// <summary>
        /// NORMAL without ELEMENT.
        /// </summary>
        private static readonly List<CardSort> HELPER_EDIT_NORMAL =
        new List<CardSort>{
            CardSort.GETTIME, CardSort.RARITY, CardSort.TYPE, CardSort.LEVEL, CardSort.HP, CardSort.ATTACK,
            CardSort.PLUS, CardSort.COST, CardSort.SKILL1, CardSort.SKILL2, CardSort.FAVORITE, CardSort.ROOT_CARD_ID};

        /// <summary>
        /// REINFORCE without ELEMENT, which means NORMAL without ELEMENT, TYPE and PLUS.
        /// </summary>
        private static readonly List<CardSort> HELPER_EDIT_REINFORCE =
        new List<CardSort>{
            CardSort.GETTIME, CardSort.RARITY, CardSort.LEVEL, CardSort.HP, CardSort.ATTACK,
            CardSort.COST, CardSort.SKILL1, CardSort.SKILL2, CardSort.FAVORITE, CardSort.ROOT_CARD_ID};

        // SHOP
        public static readonly List<CardSort> SHOP =
        new List<CardSort>{
            CardSort.RARITY, CardSort.ELEMENT,
            CardSort.PURCHASE_TO_TIME, CardSort.PURCHASE_FROM_TIME,
            CardSort.PURCHASE_REVERSE_COIN_PRICE};

        // EVOLUTION_NEED_ITEM
        private static readonly List<CardSort> EVOLUTION_NEED_ITEM =
        new List<CardSort>{
            CardSort.ELEMENT};

        // POWER_UP
        private static readonly List<CardSort> POWERUP_MATERIAL_SAME_SKILL =
        new List<CardSort>{
            CardSort.ELEMENT};

        // 通知
        private static readonly List<CardSort> EVENT_NOTIFICATION =
        new List<CardSort>{
            CardSort.EVENT_NOTIFICATION, CardSort.RARITY, CardSort.ELEMENT, CardSort.TYPE, CardSort.LEVEL, CardSort.HP, CardSort.ATTACK,
            CardSort.PLUS, CardSort.COST, CardSort.SKILL1, CardSort.SKILL2, 
            CardSort.ROOT_CARD_ID,
            CardSort.REF_NO
        };

        // 参照絞り
        private static readonly List<CardSort> REFERENCE =
        new List<CardSort>{
            CardSort.REF_NO, CardSort.RARITY, CardSort.ELEMENT, CardSort.TYPE, CardSort.LEVEL, CardSort.HP, CardSort.ATTACK,
            CardSort.PLUS, CardSort.COST, CardSort.SKILL1, CardSort.SKILL2, 
            CardSort.ROOT_CARD_ID};
    }
}
