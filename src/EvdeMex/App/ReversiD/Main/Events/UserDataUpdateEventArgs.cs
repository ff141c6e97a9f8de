/*
 * Event data for a user data update. The error constructor leaves IsFirstRetrieved false.
 * PurchaseSyncData has a public setter, so it can be attached after construction.
 */
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Events
{
    public class UserDataUpdateEventArgs : AppEventArgs
    {

        public UserDataUpdateEventArgs(bool isFirstRetrieved = false)
        {
            IsFirstRetrieved = isFirstRetrieved;
        }

        public UserDataUpdateEventArgs(APIError error) : base(error)
        {
        }

        /// <summary>初回の情報取得.</summary>
        public bool IsFirstRetrieved { get; private set; }

        public ImmutablePurchaseSyncModel PurchaseSyncData { get; set; }

    }
}
