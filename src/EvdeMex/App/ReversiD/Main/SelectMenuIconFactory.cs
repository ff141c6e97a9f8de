/*
 * Builds the MovieClip icons used in select menus. Every method goes through Icon, which creates a
 * clip from LinkageSWF's common select-menu asset each time it is called; nothing here caches a
 * clip. The plain methods return the symbol as it is. The ...At methods and StampCategory turn
 * their argument into a frame label. CostBy writes its number into a text field of the clip.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main
{
    /// <summary>
    /// The icons of the select menus' titles and cells: the select-menu SWF's "Icon_&lt;name&gt;"
    /// symbols; an icon of a kind with values (a tribe, a rarity, a deck...) stops at the value's
    /// frame, and a cost icon shows its number.
    /// </summary>
    public static class SelectMenuIconFactory
    {
        public static MovieClip Season() { return Icon("Season"); }
        public static MovieClip ItemRarity() { return Icon("ItemRarity"); }
        public static MovieClip ItemType() { return Icon("ItemType"); }
        public static MovieClip New() { return Icon("New"); }
        public static MovieClip Time() { return Icon("Time"); }
        public static MovieClip Info() { return Icon("Info"); }
        public static MovieClip NA() { return Icon("NA"); }
        public static MovieClip Tag() { return Icon("Tag"); }
        public static MovieClip SaveDate() { return Icon("SaveDate"); }
        public static MovieClip Favorite() { return Icon("Favorite"); }
        public static MovieClip Tribe() { return Icon("Tribe"); }
        public static MovieClip Leader() { return Icon("Leader"); }
        public static MovieClip SavedGroup() { return Icon("SavedGroup"); }
        public static MovieClip Alphabet() { return Icon("Alphabet"); }
        public static MovieClip Free() { return Icon("Free"); }
        public static MovieClip BattleCoin() { return Icon("BattleCoin"); }
        public static MovieClip People() { return Icon("People"); }
        public static MovieClip DeckMenuEdit() { return Icon("DeckMenuEdit"); }
        public static MovieClip DeckMenuSave() { return Icon("DeckMenuSave"); }
        public static MovieClip DeckMenuRestore() { return Icon("DeckMenuRestore"); }
        public static MovieClip DeckMenuClear() { return Icon("DeckMenuClear"); }
        public static MovieClip Rarity() { return Icon("Rarity"); }
        public static MovieClip Cost() { return Icon("Cost"); }
        public static MovieClip CardType() { return Icon("CardType"); }
        public static MovieClip Skill() { return Icon("Skill"); }
        public static MovieClip ComboSkill() { return Icon("ComboSkill"); }
        public static MovieClip MaxCost() { return Icon("MaxCost"); }
        public static MovieClip DeckMaster() { return Icon("DeckMaster"); }
        public static MovieClip MainReward() { return Icon("MainReward"); }
        public static MovieClip StampHowToGet() { return Icon("StampHowToGet"); }
        public static MovieClip StampInUse() { return Icon("StampInUse"); }
        public static MovieClip SkillFairy() { return Icon("SkillFairy"); }
        public static MovieClip Fairy() { return Icon("Fairy"); }
        public static MovieClip RetryDisabled() { return Icon("RetryDisabled"); }

        /// <summary>
        /// Requires the "Icon_CostBy" symbol to have a child text field named "cost_txt". A cost of
        /// 12 is shown as "12".
        /// </summary>
        public static MovieClip CostBy(int cost)
        {
            var icon_mc = Icon("CostBy");
            icon_mc.getChildByName<pumpkin.text.TextField>("cost_txt").text = cost.ToString();
            return icon_mc;
        }

        /// <summary>
        /// TribeAt and TribeFilterAt both use the "Icon_Tribe" symbol, so they rely on both enums'
        /// member names matching its frame labels once lowercased. Tribe() returns the same symbol
        /// without going to any frame.
        /// </summary>
        public static MovieClip TribeAt(Tribe tribe) { return Icon("Tribe", tribe.ToString()); }
        public static MovieClip TribeFilterAt(TribeFilter tribe) { return Icon("Tribe", tribe.ToString()); }
        public static MovieClip RarityAt(RarityType rarity) { return Icon("Rarity", rarity.ToString()); }
        /// <summary>
        /// An int id becomes the frame label directly: CardTypeAt(3) gives "Icon_CardType" stopped
        /// at frame "3".
        /// </summary>
        public static MovieClip CardTypeAt(int cardTypeId) { return Icon("CardType", cardTypeId.ToString()); }
        public static MovieClip DeckTypeAt(DeckType deckType) { return Icon("DeckType", deckType.ToString()); }
        public static MovieClip DeckMasterAt(DeckMaster deckMaster) { return Icon("DeckMaster", deckMaster.ToString()); }
        public static MovieClip EvolutionTypeAt(EvolutionType evolutionType) { return Icon("EvolutionType", evolutionType.ToString()); }
        public static MovieClip StampCategory(int categoryTypeId) { return Icon("StampCategory", categoryTypeId.ToString()); }
        /// <summary>
        /// Uses the deck's No, so deck No 2 stops at frame "2".
        /// </summary>
        public static MovieClip DeckAt(ICardDeck deck) { return Icon("Deck", deck.No.ToString()); }

        /// <summary>
        /// With no frame given, the clip is returned without a gotoAndStop call.
        /// </summary>
        private static MovieClip Icon(string name, string frame = null)
        {
            var icon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "Icon_" + name);
            if (frame != null)
            {
                // The label is lowercased with the invariant culture, so the frame that is matched
                // does not depend on the device's locale.
                icon_mc.gotoAndStop(frame.ToLowerInvariant());
            }
            return icon_mc;
        }
    }
}
