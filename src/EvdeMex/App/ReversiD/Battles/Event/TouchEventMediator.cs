/*
 * Mediator for battle touch UI: holds the colleagues in one list and broadcasts each message to
 * all of them with the current GameMaster attached. Initialize registers a FullScreenEvent;
 * Destroy broadcasts Destroy so colleagues unregister themselves, then empties the list and drops
 * the lazily created instance.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Event
{
    public class TouchEventMediator
    {
        private static TouchEventMediator _instance;

        private List<IColleague> _colleagueList;
        private GameMaster _gameMaster;

        private bool _initialize = false;

        private TouchEventMediator()
        {
            Reset();
        }

        public static TouchEventMediator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TouchEventMediator();
                }

                return _instance;
            }
        }

        public void Initialize(GameMaster gameMaster)
        {
            _gameMaster = gameMaster;
            if (_initialize)
            {
                return;
            }

            _initialize = true;

            // FullScreenEvent's constructor already adds itself through Instance, so when this
            // object is the current Instance, this second AddColleague finds the same reference
            // and adds nothing.
            AddColleague(new FullScreenEvent());
        }

        public void AddColleague(IColleague colleague)
        {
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
            // 全登録者の Destroy メッセージの受信を呼び掛ける
            SendMessage(new TouchMessage(BattleUIEvent.Destroy));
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
            if (_colleagueList.Count == 0)
            {
                return;
            }

            message.GameMaster = _gameMaster;
            // Iterating from the last index lets a colleague remove itself during Receive: with
            // three entries, removing index 2 while at 2 leaves indices 1 and 0 still valid.
            for (int i = _colleagueList.Count - 1; i >= 0; i--)
            {
                _colleagueList[i].Receive(message);
            }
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
