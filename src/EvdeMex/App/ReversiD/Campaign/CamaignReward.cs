/*
 * Turns a JSON campaign list into one coroutine: each child node becomes a LilliaRewardDialog
 * routine passed to Routine2.Serial, and null data gives an empty routine. Each dialog waits one
 * frame, shows the Lillia dialog only for Lillia-type campaigns, and then waits until the dialog
 * callback fires.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Campaign
{
    public static class CamaignReward 
    {
        public static IEnumerator LilliaRewardTask(JSONNode campaign, System.Action liliaTryCallback)
        {
            if (campaign == null || campaign.Childs == null)
            {
                return Routine2.Empty();
            }

            return Routine2.Serial(campaign.Childs.Select(child =>
            {
                return CamaignReward.LilliaRewardDialog(child, liliaTryCallback);
            }));
        }

        /// <summary>
        /// イベントに遭遇時のダイアログ
        /// </summary>
        /// <returns>The reward dialog.</returns>
        /// <param name="json">JSON.</param>
        private static IEnumerator LilliaRewardDialog(JSONNode json, System.Action callback)
        {
            yield return null;
            var campaign = new CamaignDataObject(json);
            // Starts true only for Lillia campaigns, so other entries end after the first frame.
            var waiting = campaign.IsLilliaCampaign;
            if (campaign.IsLilliaCampaign)
            {
                MainBattleBridge.ShowLilliaDialog(json, (Content toContent) =>
                {
                    waiting = false;
                    // Picking any destination other than the battle top calls the caller's
                    // callback and stores the destination in BattleNavigationHelper.ToMain.
                    if (toContent != Content.BATTLE_TOP)
                    {
                        callback();
                        BattleNavigationHelper.ToMain = toContent;
                    }
				});
			}
            while (waiting)
            {
                yield return null;
            }
        }

    }
}
