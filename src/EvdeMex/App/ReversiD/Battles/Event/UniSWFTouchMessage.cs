/*
 * Message raised from a UniSWF event, carrying the touch event, the sending colleague and the
 * original CEvent.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using pumpkin.events;

namespace EvdeMex.App.ReversiD.Battles.Event
{
    /// <summary>
    /// UniSWF から送信されるメッセージ
    /// </summary>
    public class UniSWFTouchMessage : ITouchMessage
    {
        public UniSWFTouchMessage(BattleUIEvent touchEvent, IColleague colleague, CEvent cevent)
        {
            TouchEvent = touchEvent;
            Colleague = colleague;
            Event = cevent;
        }
        
        public BattleUIEvent TouchEvent { get; private set; }

        public IColleague Colleague { get; private set; }

        public CEvent Event { get; private set; }

        /// <summary>
        /// Settable so a mediator can stamp its GameMaster on the message just before broadcasting
        /// it.
        /// </summary>
        public GameMaster GameMaster { get; set; }

        public override string ToString()
        {
            return string.Format(
                "[UniSWFTouchMessage: Colleague={0},TouchEvent={1}, Event={2}, GameMaster={3}]",
                Colleague, TouchEvent, Event, GameMaster);
        }
    }
}
