/*
 * Maps a deck type to the navigation bar's colour, title icon and subtitle. CLASS_MATCH gets its
 * own entries, and CUP and TOWER share the event entries. Every other type takes the NORMAL
 * appearance and has no subtitle.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Utils
{
    public static class NavigationBarStyleUtils
    {
        public static NavigationBarStyle GetStyle(DeckType deckType)
        {
            switch (deckType)
            {
                case DeckType.CLASS_MATCH:
                    return NavigationBarStyle.BLUE;
                case DeckType.CUP:
                case DeckType.TOWER:
                    return NavigationBarStyle.PURPLE;
                // Because the default label shares this branch with NORMAL, any type not listed
                // gets the brown bar.
                default:
                case DeckType.NORMAL:
                    return NavigationBarStyle.BROWN;
            }
        }

        public static NavigationBarTitleIcon GetTitleIcon(DeckType deckType)
        {
            switch (deckType)
            {
                case DeckType.CLASS_MATCH:
                    return NavigationBarTitleIcon.CLASS_MATCH;
                case DeckType.CUP:
                case DeckType.TOWER:
                    return NavigationBarTitleIcon.EVENT;
                // Unlisted types and NORMAL both give the UNKNOWN icon.
                default:
                case DeckType.NORMAL:
                    return NavigationBarTitleIcon.UNKNOWN;
            }
        }

        public static string GetSubTitle(DeckType deckType)
        {
            switch (deckType)
            {
                case DeckType.CLASS_MATCH:
                    return "クラスマッチ";
                case DeckType.CUP:
                case DeckType.TOWER:
                    return "イベント";
                // NORMAL and every other unlisted type have no subtitle, so callers get null.
                default:
                    return null;
            }
        }
    }
}
