/*
 * Records the last UI action of the boss's face and the player's panel, each taking 0.3 seconds;
 * the player's buffs and debuffs also update the backstage attack bonus. All state is static and
 * cleared by Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;

/// <summary>
/// The moves of the boss's face (its action for a line, buffs, debuffs, its fall).
/// </summary>
public static class BossAction
{
    public static BattleUIAction LastAction { get; private set; }

    public static IEnumerator DoExec(BattleUIAction action)
    {
        // The action is recorded only when the routine runs, then it waits 0.3 seconds.
        return Routine2.Serial(
            Routine2.Func(() => LastAction = action),
            Routine2.Wait(0.3f));
    }

    public static void Destroy()
    {
        LastAction = default(BattleUIAction);
    }
}

/// <summary>
/// The moves of the player's panel (its action for a stamp, buffs and debuffs of the
/// backstage).
/// </summary>
public static class PlayerAction
{
    private static PlayerUI _player;
    private static MovieClip _guide;

    public static BattleUIAction LastAction { get; private set; }

    public static void Initialize(PlayerUI player, MovieClip guide)
    {
        _player = player;
        _guide = guide;
    }

    public static IEnumerator DoExec(BattleUIAction action)
    {
        return Routine2.Serial(
            Routine2.Func(() => LastAction = action),
            Routine2.Wait(0.3f));
    }

    public static IEnumerator DoExecForBuff(BattleUIAction action, Dictionary<BackStageStatusDisplay, float> updates, ExpressionType type)
    {
        // Runs together with the bonus update, ending when both finish; with no panel set by
        // Initialize, only the wait runs.
        return Routine2.Parallel(
            DoExec(action),
            _player == null ? Routine2.Empty() : _player.SetATKBonus(updates, type));
    }

    public static IEnumerator DoExecForDeBuff(BattleUIAction action, Dictionary<BackStageStatusDisplay, float> updates, ExpressionType type)
    {
        // A debuff goes the same way as a buff.
        return DoExecForBuff(action, updates, type);
    }

    public static void Destroy()
    {
        // Later buffs then run only the wait until Initialize is called again.
        _player = null;
        _guide = null;
        LastAction = default(BattleUIAction);
    }
}
