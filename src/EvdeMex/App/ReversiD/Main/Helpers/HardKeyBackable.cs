/*
 * Answers whether the hardware back key may act right now. One check covers the main scene's
 * navigation and one covers the PvP ready screen, and each returns false while any of its blocking
 * states is active.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// ハードキーバックが可能かどうかバリデートするヘルパークラス
    /// </summary>
    public static class HardKeyBackable
    {
        /// <summary>
        /// メインシーン上でアクティブなナビゲーションでハードキーバックが可能かどうかを取得
        /// </summary>
        public static bool BackableMainSceneNavigation(AppNavigationController controller)
        {
            // アンドロイドのハードキーバック対応時
            if (MainScene.Instance == null || controller == null || controller.NavigationBar == null)
            {
                // The null checks come first, so the NavigationBar.Locked read below never runs on
                // a missing controller or bar.
                return false;
            }
            if (MainSceneHelper.Busy || controller.NavigationBar.Locked || LoginBonusController.IsActive)
            {
                return false;
            }
            return true;
        }

        public static bool BackablePvPReadyNavigation()
        {
            return !Alert.IsActive && !MainSceneHelper.LockedFrontStage && !MainSceneHelper.PresentedModalLayer;
        }
    }
}
