/// <summary>
/// Runs a player UI action and a chat display together. Initialize stores the chat view and
/// initializes PlayerAction with the player UI and guide. Until Initialize has run, DoExec returns
/// Routine.Empty() and starts neither action; after that it plays both in parallel.
/// </summary>
public static class PlayerChatAction
{
    static EvdeMex.App.ReversiD.Views.ChatView chatView;
    static bool IsInitialize;

    public static void Initialize(EvdeMex.App.ReversiD.Views.ChatView chat, EvdeMex.App.ReversiD.Battles.Views.PlayerUI player, pumpkin.display.MovieClip guide)
    {
        PlayerAction.Initialize(player, guide);
        chatView = chat;
        IsInitialize = true;
    }

    public static System.Collections.IEnumerator DoExec(string chatActionType, EvdeMex.App.ReversiD.Common.Essentials.BattleUIAction playerAction)
    {
        if (!IsInitialize)
        {
            return EvdeMex.App.ReversiD.Utils.Routine.Empty();
        }

        return EvdeMex.App.ReversiD.Utils.Routine.Parallel(
            PlayerAction.DoExec(playerAction),
            chatView.Show(chatActionType)
        );
    }
}
