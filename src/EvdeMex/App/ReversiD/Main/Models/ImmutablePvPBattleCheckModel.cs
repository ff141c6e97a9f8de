/*
 * Holds the result of checking a PvP battle. The battle number comes from the caller and the rest
 * from JSON, and IsWin compares the result against the current user's id.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutablePvPBattleCheckModel : AppModel
	{
		public ImmutablePvPBattleCheckModel(string pvpBattleNo, JSONNode node)
		{
			BattleNo = pvpBattleNo;
			Parse(node);
		}

		public string BattleNo { get; private set; }
		public double StartTime { get; private set; }
		public string Result { get; private set; }
    public ulong OwnerUserId { get; private set; }
    public ulong OpponentUserId { get; private set; }
    /// <summary>
    /// True only if the current user is the owner and Result is "owner_win", or the opponent and
    /// Result is "opponent_win". For example, when the user is the opponent and Result is
    /// "owner_win", it gives false, and a user matching neither id also gives false.
    /// </summary>
    public bool IsWin
    {
      get
      {
        ulong userId = UserManager.Instance.User.UserId;
        return (OwnerUserId == userId && Result == "owner_win") ||
               (OpponentUserId == userId && Result == "opponent_win");
      }
    }
    public bool IsNPC { get; private set; }
    public string PvPType { get; private set; }

    private void Parse(JSONNode node)
		{
      StartTime = ParseJSONValue<double>(node, "start_time", 0);
      // The ids arrive as strings and go through ulong.Parse. "0" is the default for a missing
      // key.
      OwnerUserId = ulong.Parse( ParseJSONValue<string>(node, "owner_user_id", "0"));
      OpponentUserId = ulong.Parse( ParseJSONValue<string>(node, "opponent_user_id", "0"));
      IsNPC = ParseJSONValue<bool>(node, "opponent_is_npc", false);
      // Read straight from the node rather than through ParseJSONValue, so there is no explicit
      // default here.
      Result = node["result"].Value;
      PvPType = node["pvp_type"].Value;
    }
	}
}
