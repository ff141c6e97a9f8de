namespace EvdeMex.App.ReversiD.Services
{
    /// <summary>
    /// Key and value strings of the PvP socket messages; each constant is its own name, as the
    /// literal keys in PvPPlayConnection ("action", "roomid", "content"...) are.
    /// </summary>
    public static class Key
    {
        public const string LIVE = "LIVE";
        public const string action = "action";
        public const string auth = "auth";
        public const string board_type_id = "board_type_id";
        public const string content = "content";
        public const string data = "data";
        public const string disconnect = "disconnect";
        public const string game = "game";
        public const string have_enough_stamina = "have_enough_stamina";
        public const string invited = "invited";
        public const string memid = "memid";
        public const string message = "message";
        public const string owner = "owner";
        public const string promotion_battle_grade = "promotion_battle_grade";
        public const string pvp_group = "pvp_group";
        public const string pvp_type = "pvp_type";
        public const string roomid = "roomid";
        public const string server = "server";
        public const string session = "session";
        public const string set = "set";
        public const string strength = "strength";
        public const string success = "success";
    }
}
