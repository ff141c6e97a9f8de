/*
 * Matchmaking connection for live battles. Connect opens the socket and then authenticates as one
 * routine, first stopping any routine still running from an earlier Connect. Auth sends the
 * session with stamina, promotion grade and strength, then waits until the base class sees the
 * auth reply and sets AUTH_SUCCEED. Set later sends new values on the same socket. Actions other
 * than auth and disconnect arrive in ReceivedCMD. An invitation stores the room, server, opponent
 * and board details, and any unknown action is raised as a service error.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Services
{
    /// <summary>
    /// LIVE対戦用.
    /// </summary>
    public class PvPLiveConnection : PvPConnection
    {
        private Routine2 connectRoutine;

        /// <summary>
        /// A null or empty name falls back to Key.LIVE.
        /// </summary>
        public PvPLiveConnection(string name = null) : base(string.IsNullOrEmpty(name) ? Key.LIVE : name)
        {
        }

        public string PlayServer { get; private set; }

        public string PvPType { get; private set; }

        public string BoardId { get; private set; }

        public string PvPGroup { get; private set; }

        public bool InvitedFromHost
        {
            get { return State == PvPConnectionState.INVITED_FROM_HOST; }
        }

        #region Logic

        public void Connect(string server, string session, ulong userId, bool haveEnoughStamina, int promotionBattleGrade, int strength, System.Action<string> error = null)
        {
            if ( connectRoutine != null )
            {
                UnityUtils.StopCoroutine(connectRoutine);
                connectRoutine = null;
            }

            // Both steps share the error callback, so socket and auth failures reach the same
            // caller.
            connectRoutine = Routine2.Serial(CreateSocket(server, session, userId, error), Auth(session, haveEnoughStamina, promotionBattleGrade, strength, error));
            UnityUtils.StartCoroutine(connectRoutine);
        }

        private IEnumerator Auth(string session, bool haveEnoughStamina, int promotionBattleGrade, int strength, System.Action<string> error = null)
        {
            JSONClass data = new JSONClass();
            data.Add(Key.action, Key.auth);
            data.Add(Key.session, session);
            data[Key.have_enough_stamina].AsBool = haveEnoughStamina;
            data[Key.promotion_battle_grade].AsInt = promotionBattleGrade;
            data[Key.strength].AsInt = strength;

            // Sent without a success callback; the wait below ends on AUTH_SUCCEED set by Receive,
            // or on an error state.
            Send(data, error: error);

            while (!AuthSucceed)
            {
                if (IsError)
                {
                    yield break;
                }

                yield return null;
            }
        }

        public void Set(bool haveEnoughStamina, int promotionBattleGrade, int strength)
        {
            JSONClass data = new JSONClass();

            data[Key.action] = Key.set;
            data[Key.have_enough_stamina].AsBool = haveEnoughStamina;
            data[Key.promotion_battle_grade].AsInt = promotionBattleGrade;
            data[Key.strength].AsInt = strength;

            this.Send(data);
        }

        public void Leave(System.Action<bool> callback = null)
        {
            Disconnect();
            
            // The callback always receives false.
            if (callback != null) callback(false);
        }

        #endregion // Logic

        protected override void ReceivedCMD(string action, JSONNode data)
        {
            AddOutputHistory("Rcv", data.ToString());
            switch (action)
            {
                // Acknowledgement of Set; there is nothing to store.
                case Key.set:
                    break;

                case Key.invited:
                    RoomId = (string)data[Key.roomid];
                    PlayServer = (string)data[Key.server];
                    // ulong.Parse throws on a missing or non-numeric owner, before State changes.
                    OpponentId = ulong.Parse((string)data[Key.owner]);
                    PvPType = (string)data[Key.pvp_type];
                    BoardId = (string)data[Key.board_type_id];
                    PvPGroup = (string)data[Key.pvp_group];
                    // Set last: this runs on the socket's thread, and the guest's wait
                    // (PvPReadyPlayer.WaitInviteAsGuest) reads the invitation once it sees the state.
                    State = PvPConnectionState.INVITED_FROM_HOST;
                    break;

                default:
                    // Sets SERVICE_ERROR, so the error watcher reports it to the stored callback.
                    Error(PvPConnectionState.SERVICE_ERROR, "Undefined action received. action is " + action);
                    break;
            }
        }
    }
}
