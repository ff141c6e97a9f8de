/*
 * Defines how battle UI parts exchange messages. An IColleague sends and receives ITouchMessage
 * values, each naming its BattleUIEvent and a colleague and carrying a settable GameMaster.
 * Undefined is the first BattleUIEvent, so an unset event reads as Undefined.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;


namespace EvdeMex.App.ReversiD.Battles.Event
{
    public enum ColleagueStatus
    {
        Begin,
        Doing,
        End,
        Immediately,
    }
}


namespace EvdeMex.App.ReversiD.Battles.Event
{
    public interface IColleague
    {
        /// <summary>
        /// The message parameter defaults to null, so calling SendMessage() with no argument passes
        /// null to the implementation.
        /// </summary>
        void SendMessage(ITouchMessage message = null);
        void Receive(ITouchMessage message);
        bool Receivable { get; }
        void DestroyColleague();
    }
}

namespace EvdeMex.App.ReversiD.Battles.Event
{
    public interface ITouchMessage
    {
        BattleUIEvent TouchEvent { get; }
        IColleague Colleague { get; }

        GameMaster GameMaster { get; set; }

    }
}

namespace EvdeMex.App.ReversiD.Battles.Event
{
    public enum BattleUIEvent
    {
        Undefined,
        Enabled,
        Disabled,
        Destroy,
        OpeningChatPallet,
        FinishOpeningChatPallet,
        ClosingChatPallet,
        FinishClosingChatPallet,
        TapChatPallet,
        TapChatIcon,
        OpenCharaDetail,
        CloseCharaDetail,
        TapMenuButton,
        TapMenuPallet,
        TapSwitchOnMenuPallet,
        CloseMenuPallet,
        TapPiece,
        SwipePiece,
        SendCheatReport,
        StartStageEffect,
        TapStampToggleButton
    }
}
