namespace EvdeMex.App.ReversiD.Common.Constants
{
    /// <summary>
    /// Shared texts of the card filters (imported as StringRes by CardFilterInfoDeck).
    /// </summary>
    public static class StringResource
    {
    }
}
