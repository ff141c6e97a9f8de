/*
 * Plain message carrying only a touch event, passed between touch colleagues through a mediator,
 * which sets GameMaster before broadcast.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Event
{
    /// <summary>
    /// 発信したメッセージを受信するだけのタッチイベント同士で用いるメッセージ
    /// </summary>
    public class TouchMessage : ITouchMessage
    {
        public TouchMessage(BattleUIEvent touchEvent)
        {
            TouchEvent = touchEvent;
        }

        public BattleUIEvent TouchEvent { get; private set; }

        public IColleague Colleague { get; private set; }

        public GameMaster GameMaster { get; set; }
    }
}
