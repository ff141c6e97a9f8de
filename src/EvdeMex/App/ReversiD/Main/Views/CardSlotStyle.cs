namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// Where a footer of selected-card slots is shown: the card box's sale, the deck editor, the
    /// favourite cards' choice.
    /// </summary>
    public enum CardSlotStyle
    {
        CARD_BOX_SALE_SLOT,
        DECK_EDIT_SLOT,
        FAVORITE_SLOT
    }
}
