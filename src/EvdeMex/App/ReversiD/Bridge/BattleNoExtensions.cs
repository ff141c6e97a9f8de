using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Bridge
{
    /// <summary>
    /// Checks on a saved battle's number.
    /// </summary>
    public static class BattleNoExtensions
    {
        /// <summary>
        /// A PvP snapshot is valid only for the PvP battle the server still has open for the
        /// player: its number is set and equals the user's PvPBattleNo.
        /// </summary>
        public static bool ValidatePvP(this string battleNo)
        {
            if (string.IsNullOrEmpty(battleNo))
            {
                return false;
            }
            var user = UserManager.Instance.User;
            return user != null && battleNo == user.PvPBattleNo;
        }
    }
}
