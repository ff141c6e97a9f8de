/*
 * Reuses the gift list request, its paging and its in-place list update, but against the history
 * endpoint.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class GiftBoxHistoryListAPI : GiftBoxListAPI {

    public GiftBoxHistoryListAPI(ImmutableSessionModel session, MutableGiftListModel currentList) : base(session, currentList) {

        mPath = "/giftbox/histlist";
    }
}
