/*
 * Holds the start settings of a battle log. The base class keeps the battle number, board id and
 * version and leaves the winner lookup to its two subclasses. The PvP subclass holds host, guest
 * and first-player ids; the PvE subclass holds stage ids, the player id and a try count. Each
 * subclass has a JSON constructor for restoring a saved log and a constructor that fills it from
 * GameMaster and BattleRecordInfo.
 */
namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>戦闘設定クラス。ベース部分。</summary>
    public abstract class BattleStartRecordBase
    {
        [Newtonsoft.Json.JsonProperty("no")]
        public string BattleNo;

        [Newtonsoft.Json.JsonProperty("bid")]
        public string BoardId;

        /// <summary>
        /// Winner id used for an NPC opponent and for a lost PvE battle.
        /// </summary>
        public static readonly string USER_ID_NPC = "NPC";

        public abstract string GetWinUserId(bool isHost, Common.Essentials.BattleResult result);

        /// <summary>
        /// Default for records built from game state; the JSON constructor overwrites it with the
        /// saved value.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("v")]
        public string Version = "2.9.0";

        [Newtonsoft.Json.JsonConstructor]
        public BattleStartRecordBase(string v, string no, string bid)
        {
            this.Version = v;
            this.BattleNo = no;
            this.BoardId = bid;
        }

        /// <summary>
        /// Lets subclasses fill fields from game state; Version keeps its initializer value.
        /// </summary>
        public BattleStartRecordBase()
        {
        }
    }

    /// <summary>戦闘設定クラス。PvP戦。</summary>
    public class BattleStartRecordPvP : BattleStartRecordBase
    {
        [Newtonsoft.Json.JsonProperty("pre")]
        public string Preceding;

        [Newtonsoft.Json.JsonProperty("guid")]
        public string GuestUserId;

        [Newtonsoft.Json.JsonProperty("huid")]
        public string HostUserId;

        [Newtonsoft.Json.JsonConstructor]
        public BattleStartRecordPvP(string v, string no, string bid, string pre, string guid, string huid) : base(v, no, bid)
        {
            this.Preceding = pre;
            this.GuestUserId = guid;
            this.HostUserId = huid;
        }

        public BattleStartRecordPvP(GameMaster gameMaster, BattleRecordInfo pvpInfo, string boardId)
        {
            this.BattleNo = gameMaster.Battle.BattleNO;
            this.BoardId = boardId;

            // An NPC opponent is logged as "NPC" for first player, host or guest instead of its
            // own id.
            string opponentId = pvpInfo.IsOpponentNPC ? BattleStartRecordBase.USER_ID_NPC : pvpInfo.OpponentID;
            // Preceding holds the id of whichever side moves first.
            if (gameMaster.HasPlayerInitiative)
            {
                this.Preceding = pvpInfo.PlayerID;
            }
            else
            {
                this.Preceding = opponentId;
            }

            // The local player takes the host slot when hosting and the guest slot otherwise; the
            // opponent takes the other one.
            if (pvpInfo.IsHost)
            {
                this.HostUserId = pvpInfo.PlayerID;
                this.GuestUserId = opponentId;
            }
            else
            {
                this.HostUserId = opponentId;
                this.GuestUserId = pvpInfo.PlayerID;
            }
        }

        /// <summary>
        /// isHost is the local player's side: WIN returns the local player's own id and LOSE the
        /// other side's, e.g. a guest who loses gives HostUserId; any other result gives an empty
        /// string.
        /// </summary>
        public override string GetWinUserId(bool isHost, Common.Essentials.BattleResult result)
        {
            string winUserId = string.Empty;
            if (result == Common.Essentials.BattleResult.WIN)
            {
                if (isHost)
                {
                    winUserId = this.HostUserId;
                }
                else
                {
                    winUserId = this.GuestUserId;
                }
            }
            else if (result == Common.Essentials.BattleResult.LOSE)
            {
                if (isHost)
                {
                    winUserId = this.GuestUserId;
                }
                else
                {
                    winUserId = this.HostUserId;
                }
            }
            return winUserId;
        }
    }

    /// <summary>戦闘設定クラス。PvE戦。</summary>
    public class BattleStartRecordPvE : BattleStartRecordBase
    {
        /// <summary>
        /// Unlike PvP, first move is stored as a flag that is true when the player moves first.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("pre")]
        public bool Preceding;

        /// <summary>
        /// Stays 0 after game-state construction until BattleRecords.SetTryCount sets it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("tcnt")]
        public int TryCount;

        [Newtonsoft.Json.JsonProperty("wid")]
        public string WorldId;

        [Newtonsoft.Json.JsonProperty("aid")]
        public string AreaId;

        [Newtonsoft.Json.JsonProperty("sid")]
        public string StageId;

        [Newtonsoft.Json.JsonProperty("batid")]
        public string BattleId;

        [Newtonsoft.Json.JsonProperty("uid")]
        public string UserId;

        [Newtonsoft.Json.JsonConstructor]
        public BattleStartRecordPvE(string v, string no, string bid, bool pre, int tcnt, string wid, string aid, string sid, string batid, string uid) : base(v, no, bid)
        {
            this.Preceding = pre;
            this.TryCount = tcnt;
            this.WorldId = wid;
            this.AreaId = aid;
            this.StageId = sid;
            this.BattleId = batid;
            this.UserId = uid;
        }

        public BattleStartRecordPvE(GameMaster gameMaster, BattleRecordInfo recordInfo, string boardId)
        {
            this.BattleNo = gameMaster.Battle.BattleNO;
            this.BoardId = boardId;

            this.Preceding = gameMaster.HasPlayerInitiative;
            this.UserId = recordInfo.PlayerID;
            this.WorldId = recordInfo.WorldID;
            this.AreaId = recordInfo.AreaID;
            this.StageId = recordInfo.StageID;
            this.BattleId = recordInfo.BattleID;
        }

        /// <summary>
        /// The winner does not depend on isHost: WIN and CLEAR both give the player's id, LOSE
        /// gives "NPC", and any other result an empty string.
        /// </summary>
        public override string GetWinUserId(bool isHost, Common.Essentials.BattleResult result)
        {
            string winUserId = string.Empty;
            if (result == Common.Essentials.BattleResult.WIN || result == Common.Essentials.BattleResult.CLEAR)
            {
                winUserId = this.UserId;
            }
            else if (result == Common.Essentials.BattleResult.LOSE)
            {
                winUserId = BattleStartRecordBase.USER_ID_NPC;
            }
            return winUserId;
        }
    }
}
