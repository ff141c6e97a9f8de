/*
 * Keeps one shared list of colleagues for battle-end touch handling and broadcasts each message to
 * all of them, stamping the current GameMaster on it first. Instance creates the object lazily;
 * Destroy tells every colleague to disable, empties the list and drops the instance, so the next
 * Instance call builds a fresh one.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Event
{
    public class BattleEndTouchEventMediator
    {
        private static BattleEndTouchEventMediator _instance;

        private List<IColleague> _colleagueList;
        private GameMaster _gameMaster;

        private bool _initialize = false;

        private BattleEndTouchEventMediator()
        {
            Reset();
        }

        public static BattleEndTouchEventMediator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BattleEndTouchEventMediator();
                }

                return _instance;
            }
        }

        public void Initialize(GameMaster gameMaster)
        {
            // GameMaster is replaced on every call, even after the first; the flag only records
            // that initialisation has happened once.
            _gameMaster = gameMaster;
            if (_initialize)
            {
                return;
            }

            _initialize = true;
        }

        public void AddColleague(IColleague colleague)
        {
            // Registration compares by reference, so adding the same colleague twice keeps a
            // single entry.
            if (_colleagueList.Any(co => co == colleague))
            {
                return;
            }
            _colleagueList.Add(colleague);
        }

        public void RemoveColleague(IColleague colleague)
        {
            if (_colleagueList.Any(co => co == colleague)) _colleagueList.Remove(colleague);
            else
            {
            }
        }

        public void Listen(ITouchMessage message)
        {
            SendMessage(message);
        }

        public void Destroy()
        {
            // 全登録者の Disabled メッセージの受信を呼び掛ける
            SendMessage(new TouchMessage(BattleUIEvent.Disabled));
            // Disabled goes out before Reset, since clearing the list first would leave no one to
            // receive it.
            Reset();
            _initialize = false;
            _instance = null;
        }

        /// <summary>
        /// 登録者全員にメッセージを送信する
        /// </summary>
        /// <param name="message"></param>
        private void SendMessage(ITouchMessage message)
        {
            // With no colleagues the message is returned untouched, its GameMaster not set.
            if (_colleagueList.Count == 0)
            {
                return;
            }

            message.GameMaster = _gameMaster;
            _colleagueList.ForEach(co => { co.Receive(message); });
        }

        /// <summary>
        /// フィールドをリセットする
        /// </summary>
        private void Reset()
        {
            if (_colleagueList != null)
            {
                _colleagueList.Clear();
            }
            else
            {
                _colleagueList = new List<IColleague>();
            }
        }
    }
}
