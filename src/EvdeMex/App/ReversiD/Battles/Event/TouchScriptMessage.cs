/*
 * Message raised from a TouchScript touch, carrying the event to broadcast along with the
 * colleague, sender and event args that produced it.
 */
using System;
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Event
{
    /// <summary>
    /// TouchScript から送信されるメッセージ
    /// </summary>
    public class TouchScriptMessage : ITouchMessage
    {
        /// <summary>
        /// This form leaves Colleague, Sender and Args null.
        /// </summary>
        public TouchScriptMessage(BattleUIEvent touchEvent)
        {
            TouchEvent = touchEvent;
        }

        public TouchScriptMessage(BattleUIEvent touchEvent, IColleague colleague, object sender, EventArgs args)
        {
            TouchEvent = touchEvent;
            Colleague = colleague;
            Sender = sender;
            Args = args;
        }

        public BattleUIEvent TouchEvent { get; private set; }
        
        public IColleague Colleague { get; private set; }

        public object Sender { get; private set; }

        public EventArgs Args { get; private set; }

        /// <summary>
        /// Settable because the mediators assign it just before broadcasting.
        /// </summary>
        public GameMaster GameMaster { get; set; }

        public override string ToString()
        {
            // Null members format as empty text in string.Format.
            return string.Format(
                "[TouchScriptMessage: Colleague={0},TouchEvent={1}, Sender={2}, Args={3}, GameMaster={4}]",
                Colleague, TouchEvent, Sender, Args, GameMaster);
        }
    }
}
