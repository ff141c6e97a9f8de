namespace EvdeMex.App.ReversiD
{
    /// <summary>
    /// Texts shared by the screens.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Label of an alert's close button.
        /// </summary>
        public const string ALERT_BUTTON_CLOSE = "關閉";
    }
}
