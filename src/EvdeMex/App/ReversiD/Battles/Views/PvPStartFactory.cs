/*
 * Chooses the PvP start view for the current device. If the device model matches an entry in the
 * static-data list, the 2-layer view is built, otherwise the 3-layer view. If the chosen Create
 * returns null, an EmptyPvPStartView is used, so callers always get a usable object.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    /// <summary>
    /// PvP開始ビューのファクトリ.
    /// </summary>
    public class PvPStartFactory : MonoBehaviour
    {
        /// <summary>
        /// 機種名が有効かどうか.
        /// </summary>
        /// <returns><c>true</c>, if device model valid was ised, <c>false</c> otherwise.</returns>
        private static bool Is2LayersEnable
        {
            // Matching is a lowercase, hyphen-free substring test: device "AB-12C" becomes
            // "ab12c", which contains list entry "ab-12" after it becomes "ab12".
            get { return StaticData.Instance.PvPCutin2Layer.SystemInfoModelList.Any(x => SystemInfo.deviceModel.ToLowerInvariant().Replace("-", string.Empty).IndexOf(x.DeviceModel.ToLowerInvariant().Replace("-", string.Empty)) >= 0); }
        }

        /// <summary>
        /// PvP開始ビュー制作.
        /// </summary>
        /// <returns></returns>
        public static IPvPStartView CreatePvPStartView()
        {
            var View =Is2LayersEnable ? PvPStartView2Layers.Create() : PvPStartView3Layers.Create();

            if(View == null)
            {
                // Fallback so callers never receive null.
                View = new EmptyPvPStartView();
            }

            return View;
        }
    }
}
