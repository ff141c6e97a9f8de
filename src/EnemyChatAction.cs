/// <summary>
/// Static entry point of the enemy's stamps in a battle; DoExec does nothing until Initialize has
/// supplied the enemy's chat bubble.
/// </summary>
public static class EnemyChatAction
{
    static EvdeMex.App.ReversiD.Views.ChatView chatView;
    static EvdeMex.App.ReversiD.Battles.Views.IBattleUI enemyUI;
    static pumpkin.display.MovieClip enemyGuide;
    static bool IsInitialize;

    public static void Initialize(EvdeMex.App.ReversiD.Views.ChatView chat, EvdeMex.App.ReversiD.Battles.Views.IBattleUI enemy, pumpkin.display.MovieClip guide)
    {
        chatView = chat;
        enemyUI = enemy;
        enemyGuide = guide;
        IsInitialize = true;
    }

    public static System.Collections.IEnumerator DoExec(string chatActionType, EvdeMex.App.ReversiD.Common.Essentials.BattleUIAction enemyAction)
    {
        if (!IsInitialize)
        {
            return EvdeMex.App.ReversiD.Utils.Routine.Empty();
        }

        // The enemy's action and its chat bubble run side by side, as the player's do.
        return EvdeMex.App.ReversiD.Utils.Routine.Parallel(
            BossAction.DoExec(enemyAction),
            chatView.Show(chatActionType)
        );
    }
}
