/*
 * Decides whether a battle may start and reports the result through a callback instead of a return
 * value. Check runs a serial coroutine. Its first step, CheckPenalty, waits for a new battle
 * status from polling, but only once the first-play flow is completed. Its second step reads the
 * status flags in a fixed priority order and then the user's stamina and box slots.
 * CheckUserStatus can also be called alone for a synchronous answer that skips the status flags.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public static class CanBattleValidator
    {
        public static void Check(int requireStamina, System.Action<BattleDisableReason> callback)
        {
            // The flags in the Func step are read only after CheckPenalty has finished, so they
            // are read after polling has reported a new status.
            var routine = Routine2.Serial(
                CheckPenalty(),
                Routine2.Func(() =>
                {
                    var error = BattleDisableReason.OK;
                    // Earlier branches win: an unfinished CPU battle is reported even if a PvP
                    // penalty is also set. The user checks run only when no status flag is set.
                    if (BattleStatusHelper.StatusToQuest)
                    {
                        error = BattleDisableReason.EXIST_UNCOMPLETE_CPU_BATTLE;
                    }
                    else if (BattleStatusHelper.StatusToPvP)
                    {
                        error = BattleDisableReason.PVP_PENALTY_RESULT;
                    }
                    else if (BattleStatusHelper.IsPvPPenalty)
                    {
                        error = BattleDisableReason.PVP_PENALTY_NOW;
                    }
                    else
                    {
                        error = CheckUserStatus(requireStamina);
                    }
                    callback(error);
                }));

            UnityUtils.StartCoroutine(routine);
        }

        public static BattleDisableReason CheckUserStatus(int needStamina)
        {
            // STAMINA_SHORT means even full stamina cannot cover the cost, and it is checked
            // before box slots. For example, need 60 with current 10 and max 50 gives
            // STAMINA_SHORT. Need 30 with current 10 and max 50 passes here, then gives
            // MAX_BOX_SLOT if a box is over its limit, otherwise STAMINA_CONSUMED.
            if (UserManager.Instance.User.CurrentStamina < needStamina &&
                UserManager.Instance.User.MaxStamina < needStamina)
            {
                return BattleDisableReason.STAMINA_SHORT;
            }
            if (UserManager.Instance.User.IsOverMaxNormalBoxSlot || UserManager.Instance.User.IsOverMaxReinforceBoxSlot)
            {
                return BattleDisableReason.MAX_BOX_SLOT;
            }
            if (UserManager.Instance.User.CurrentStamina < needStamina)
            {
                return BattleDisableReason.STAMINA_CONSUMED;
            }
            return BattleDisableReason.OK;
        }

        private static IEnumerator CheckPenalty()
        {
            // Stays true until the polling callback fires. When the first-play flow is not
            // completed it is cleared at once, so the loop below never yields.
            var checking = true;
            if (FirstPlayHelper.Completed)
            {
                BattleStatusHelper.StartPollingUntilNewStatus((TransitionStatus newStatus) =>
                {
                    checking = false;
                }, 5);
            }
            else
            {
                checking = false;
            }
            while (checking)
            {
                yield return null;
            }
            // Reached in both branches, so polling is stopped after the first new status arrives.
            BattleStatusHelper.StopPolling();
        }
    }
}
