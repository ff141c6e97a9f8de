/*
 * Builds the card filter sets used by several card list screens, each a CardFilterInfoList holding
 * a different mix of tribe, rarity, card type, deck, skill and evolution filters. Each factory
 * method first builds a persistence prefix from the current user id and a context name, then
 * passes it to every filter it creates. The filters are added one by one, and RestoreByCheckedList
 * runs last with the caller's checked state. The CardBoxStateType argument decides which optional
 * filters are included, through the two private helpers at the bottom.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// カードに対する各種フィルター情報のインスタンスを生成する
    /// </summary>
    public static class CardFilterFactory
    {
        /// <summary>
        /// カード図鑑が持つフィルター情報
        /// </summary>
        public static CardFilterInfoList CreateCardBox(DeckValidator deckValidator, List<List<int>> checkedList, CardBoxStateType cardBoxState)
        {
            // The user id comes first and the context name after it, so saved selections are kept
            // apart per user and per screen. For example, the card box and the power-up material
            // box use different keys even for the same user.
            var persistantPrefix = UserManager.Instance.User.UserId + "_cardbox_filter_";
            var info = new CardFilterInfoList();
            info.AddFilterInfo(new CardFilterInfoTribe(persistantPrefix));
            info.AddFilterInfo(new CardFilterInfoRarity(persistantPrefix));
            // In the REINFORCE state the card type filter is left out entirely. In the NORMAL
            // state it is added, but CardFilterInfoCardType drops the reinforce entry itself.
            AddCardTypeIfRequired(info, persistantPrefix, cardBoxState);
            // The NORMAL deck list is added without a null check, and CardFilterInfoDeck throws
            // when given null. The validator must therefore always supply a NORMAL list here.
            var deckList = deckValidator.GetDeckListModel(DeckType.NORMAL);
            info.AddFilterInfo(new CardFilterInfoDeck(persistantPrefix, deckList));
            // The CLASS_MATCH, CUP and TOWER lists are optional. A null result simply means that
            // deck filter is not shown, so the menu can hold one to four deck filters.
            var deckList1 = deckValidator.GetDeckListModel(DeckType.CLASS_MATCH);
            if (deckList1 != null) {
                info.AddFilterInfo(new CardFilterInfoDeck(persistantPrefix, deckList1));
            }
            var deckList2 = deckValidator.GetDeckListModel(DeckType.CUP);
            if (deckList2 != null) {
                info.AddFilterInfo(new CardFilterInfoDeck(persistantPrefix, deckList2));
            }
            var deckList3 = deckValidator.GetDeckListModel(DeckType.TOWER);
            if (deckList3 != null) {
                info.AddFilterInfo(new CardFilterInfoDeck(persistantPrefix, deckList3));
            }
            // This is added after the deck filters and, like the card type filter, is skipped in
            // the REINFORCE state.
            AddEvolutionTypeIfRequired(info, persistantPrefix, cardBoxState);
            // This runs only after every AddFilterInfo call, so the restore sees the complete set
            // of filters built above.
            info.RestoreByCheckedList(checkedList);
            return info;
        }

        /// <summary>
        /// カード図鑑が持つフィルター情報(合成用)
        /// </summary>
        public static CardFilterInfoList CreatePowerUpMaterialCardBox(ImmutableCardModel powerUpCard, DeckValidator deckValidator, List<List<int>> checkedList, CardBoxStateType cardBoxState)
        {
            // This uses its own prefix, so material selection choices are saved separately from
            // the ordinary card box.
            var persistantPrefix = UserManager.Instance.User.UserId + "_powerup_material_filter_";
            var info = new CardFilterInfoList();
            info.AddFilterInfo(new CardFilterInfoTribe(persistantPrefix));
            info.AddFilterInfo(new CardFilterInfoRarity(persistantPrefix));
            AddCardTypeIfRequired(info, persistantPrefix, cardBoxState);
            var deckList = deckValidator.GetDeckListModel(DeckType.NORMAL);
            info.AddFilterInfo(new CardFilterInfoDeck(persistantPrefix, deckList));
            var deckList1 = deckValidator.GetDeckListModel(DeckType.CLASS_MATCH);
            if (deckList1 != null) {
                info.AddFilterInfo(new CardFilterInfoDeck(persistantPrefix, deckList1));
            }
            var deckList2 = deckValidator.GetDeckListModel(DeckType.CUP);
            if (deckList2 != null) {
                info.AddFilterInfo(new CardFilterInfoDeck(persistantPrefix, deckList2));
            }
            var deckList3 = deckValidator.GetDeckListModel(DeckType.TOWER);
            if (deckList3 != null) {
                info.AddFilterInfo(new CardFilterInfoDeck(persistantPrefix, deckList3));
            }
            // The skill filter compares against powerUpCard. It is omitted when the box is already
            // in the SAME_SKILL state, and otherwise it sits between the deck filters and the
            // evolution filter.
            if (cardBoxState != CardBoxStateType.SAME_SKILL) {
                info.AddFilterInfo(new CardFilterInfoSkill(persistantPrefix, powerUpCard));
            }
            AddEvolutionTypeIfRequired(info, persistantPrefix, cardBoxState);
            info.RestoreByCheckedList(checkedList);
            return info;
        }

        /// <summary>
        /// ショップカードが持つフィルター情報
        /// </summary>
        public static CardFilterInfoList CreateShopCard(List<List<int>> checkedList)
        {
            var persistantPrefix = UserManager.Instance.User.UserId + "_shop_card_filter_";
            var info = new CardFilterInfoList();
            info.AddFilterInfo(new CardFilterInfoTribe(persistantPrefix));
            info.AddFilterInfo(new CardFilterInfoRarity(persistantPrefix));
            // UNKNOWN is passed directly rather than through AddCardTypeIfRequired, so the card
            // type filter is always present and keeps every type entry, including the reinforce
            // one.
            info.AddFilterInfo(new CardFilterInfoCardType(persistantPrefix, Common.Models.StaticData.Instance.CardTypeString, CardBoxStateType.UNKNOWN));
            info.RestoreByCheckedList(checkedList);
            return info;
        }

        /// <summary>
        /// ヘルパー編集時のカード図鑑が持つフィルター情報
        /// </summary>
        public static CardFilterInfoList CreateHelperEdit(DeckValidator deckValidator, List<List<int>> checkedList, Tribe targetTribe, CardBoxStateType cardBoxState)
        {
            var persistantPrefix = UserManager.Instance.User.UserId + "_helper_edit_filter_";
            var info = new CardFilterInfoList();
            // Unlike the card box, the helper editor starts with rarity and has no tribe filter.
            info.AddFilterInfo(new CardFilterInfoRarity(persistantPrefix));
            AddCardTypeIfRequired(info, persistantPrefix, cardBoxState);
            var deckList = deckValidator.GetDeckListModel(DeckType.NORMAL);
            info.AddFilterInfo(new CardFilterInfoDeck(persistantPrefix, deckList));
            var deckList1 = deckValidator.GetDeckListModel(DeckType.CLASS_MATCH);
            if (deckList1 != null) {
                info.AddFilterInfo(new CardFilterInfoDeck(persistantPrefix, deckList1));
            }
            var deckList2 = deckValidator.GetDeckListModel(DeckType.CUP);
            if (deckList2 != null) {
                info.AddFilterInfo(new CardFilterInfoDeck(persistantPrefix, deckList2));
            }
            var deckList3 = deckValidator.GetDeckListModel(DeckType.TOWER);
            if (deckList3 != null) {
                info.AddFilterInfo(new CardFilterInfoDeck(persistantPrefix, deckList3));
            }
            AddEvolutionTypeIfRequired(info, persistantPrefix, cardBoxState);
            info.RestoreByCheckedList(checkedList);
            return info;
        }

        public static CardFilterInfoList CreateEventNotification(List<List<int>> checkedList)
        {
            string persistantPrefix = UserManager.Instance.User.UserId + "_event_notification_filter_";
            CardFilterInfoList info = new CardFilterInfoList();
            info.AddFilterInfo(new CardFilterInfoTribe(persistantPrefix));
            info.AddFilterInfo(new CardFilterInfoRarity(persistantPrefix));
            // Passing UNKNOWN means the card type filter is always added here. This screen gets no
            // deck or evolution filters.
            AddCardTypeIfRequired(info, persistantPrefix, CardBoxStateType.UNKNOWN);
            info.RestoreByCheckedList(checkedList);

            return info;
        }

        public static CardFilterInfoList CreateReference(List<List<int>> checkedList)
        {
            var persistantPrefix = UserManager.Instance.User.UserId + "_reference_filter_";
            var info = new CardFilterInfoList();
            info.AddFilterInfo(new CardFilterInfoTribe(persistantPrefix));
            info.AddFilterInfo(new CardFilterInfoRarity(persistantPrefix));
            info.AddFilterInfo(new CardFilterInfoCardType(persistantPrefix, Common.Models.StaticData.Instance.CardTypeString, CardBoxStateType.UNKNOWN));
            // Here the evolution filter is added unconditionally, because there is no
            // CardBoxStateType to test.
            info.AddFilterInfo(new CardFilterInfoEvolutionType(persistantPrefix));
            info.RestoreByCheckedList(checkedList);
            return info;
        }

        /// <summary>
        /// This is shared by the card box, material and helper builders. REINFORCE is the only
        /// state that suppresses the filter, and any other state is forwarded to the card type
        /// filter.
        /// </summary>
        private static void AddCardTypeIfRequired(CardFilterInfoList info, string persistantGroup, CardBoxStateType cardBoxState)
        {
            if (cardBoxState != CardBoxStateType.REINFORCE) {
                info.AddFilterInfo(new CardFilterInfoCardType(persistantGroup, Common.Models.StaticData.Instance.CardTypeString, cardBoxState));
            }
        }

        /// <summary>
        /// REINFORCE is likewise the only state that suppresses the evolution filter.
        /// </summary>
        private static void AddEvolutionTypeIfRequired(CardFilterInfoList info, string persistantGroup, CardBoxStateType cardBoxState)
        {
            if (cardBoxState != CardBoxStateType.REINFORCE) {
                info.AddFilterInfo(new CardFilterInfoEvolutionType(persistantGroup));
            }
        }
    }
}
