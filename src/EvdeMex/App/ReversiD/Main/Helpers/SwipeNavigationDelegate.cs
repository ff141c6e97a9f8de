/*
 * Turns horizontal swipe gestures on the main scene into navigation for one swipable view
 * controller. The constructor subscribes OnSwipeEvent to the scene's swipe recognizer, and Destroy
 * is the only place where it is removed. While a finger moves, the target view follows it
 * horizontally. A completed left or right swipe asks the target for the next controller and swaps
 * or pops the navigation stack; otherwise a displaced view slides back to x = 0. AppearBySwipe
 * plays a one-time slide-in from the side that matches a swipe direction.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// メイン画面・ショップ画面をスワイプナビゲーションで行き来できるようにする大変すばらしいクラス
    /// </summary>
    public class SwipeNavigationDelegate
    {
        /// <summary>
        /// ナビゲーションのコントローラ
        /// </summary>
        private AppNavigationController mNavigationController = null;

        /// <summary>
        /// スワイプしたときのターゲットとなるコントローラ
        /// </summary>
        private ISwipableViewController mTargetController = null;

        /// <summary>
        /// ターゲットのビューがアペアしたかのフラグ（？）
        /// </summary>
        private bool mIsAppeared = false;

		/// <summary>
		/// ナビゲーションデリゲートコンストラクタ
		/// </summary>
		public SwipeNavigationDelegate(AppNavigationController navigationController, ISwipableViewController targetController)
        {
            mNavigationController = navigationController;
            mTargetController = targetController;
            MainScene.Instance.SwipeRecognizer.Register(OnSwipeEvent);
        }

        /// <summary>
        /// ナビゲーションデリゲートを破棄
        /// </summary>
        public void Destroy()
        {
            MainScene.Instance.SwipeRecognizer.Unregister(OnSwipeEvent);
        }

        /// <summary>
        /// 指定したスワイプジェスチャーの方向でアペア（登場）させる
        /// </summary>
        public void AppearBySwipe(GestureType gestureType)
        {
            // One-shot: later calls do nothing, even if the first gesture type produced no
            // animation.
            if (mIsAppeared)
            {
                return;
            }
            mIsAppeared = true;

            float x_offset = 0f;
            // A right swipe starts the view one stage width to the left and a left swipe starts it
            // one width to the right, so it slides in the swipe's direction. Other gesture types
            // leave the offset at 0 and skip the tween.
            switch (gestureType)
            {
                case GestureType.SWIPE_TO_RIGHT:
                    x_offset = -LayoutUtils.STAGE_W;
                    break;
                case GestureType.SWIPE_TO_LEFT:
                    x_offset = LayoutUtils.STAGE_W;
                    break;
            }

            if (x_offset != 0)
            {
                mTargetController.View.x = x_offset;
                mTargetController.View.MoveTo(mTargetController.View, 0f, 0f, 0.2f, 0f, false, "easeOutExpo");
            }
        }

        /// <summary>
        /// スワイプナビゲーションが有効かを取得
        /// </summary>
        private bool GetSwipeEnabled()
        {
            // Vertical swipes never navigate or drag the view, and a busy main scene blocks both
            // as well.
            if (MainScene.Instance.SwipeRecognizer.IsVerticalSwipe)
            {
                return false;
            }
            return !MainSceneHelper.Busy;
        }

        /// <summary>
        /// スワイプイベントのコールバック
        /// </summary>
        /// <param name="sender">スワイプイベントのセンダー</param>
        /// <param name="args">スワイプジェスチャーイベントのパラメータ</param>
        private void OnSwipeEvent(object sender, SwipeGestureEventArgs args)
        {
            if (!GetSwipeEnabled())
            {
                return;
            }

            if (!mTargetController.GetSwipeEnabled())
            {
                return;
            }

            // Read before the switch, because a completed swipe that fails to navigate, or any
            // other gesture type, snaps the view back only if it was left displaced.
            var shouldSnapBack = mTargetController.View.x != 0; // x=0だとスナップバックの必要なし
            switch (args.Type)
            {
                case GestureType.SWIPE_TO_LEFT:
                case GestureType.SWIPE_TO_RIGHT:
                    {
                        // After a successful swap the method returns before the snap-back, leaving
                        // the view where the drag left it.
                        if (NavigateBySwipe(args.Type))
                        {
                            return;
                        }
                        break;
                    }
                case GestureType.MOVING_FINGER:
                    {
                        // While dragging, the target's views are locked and any running tween is
                        // removed so it cannot fight the drag. The view then follows the finger's
                        // horizontal value directly, and no snap-back happens during a drag.
                        mTargetController.LockViews(true);
                        mTargetController.View.RemoveTweens();
                        mTargetController.View.x = args.Direction.x;
                        shouldSnapBack = false;
                        break;
                    }
            }

            // スナップバック
            if (shouldSnapBack)
            {
                // Views are unlocked before the return tween, and OnComplete sets x to exactly 0
                // once the tween ends.
                mTargetController.LockViews(false);
                mTargetController.View.MoveTo(mTargetController.View, 0f, 0f, 0.1f, 0f, false, "easeOutExpo")
                    .OnComplete(() =>
                    {
                        mTargetController.View.x = 0f;
                    });
            }
        }

        /// <summary>
        /// スワイプした方向に対応するビューコントローラをナビゲーションコントローラにプッシュ
        /// </summary>
        /// <returns>プッシュ成功ならば true, それ以外は false</returns>
        private bool NavigateBySwipe(GestureType gestureType)
        {
            // A direction the target does not allow returns false, so the caller snaps back.
            if (!UsableGestureType(gestureType))
            {
                return false;
            }

            var controller = mTargetController.CreateNextSwipeViewController();
            if (controller == null)
            {
                // With no next controller, the current one is popped instead. False is still
                // returned, so the caller's snap-back also runs.
                mNavigationController.PopViewController();
            }
            else
            {
                var opts = new Models.NavigationOptions();
                opts.SwipedGestureType = gestureType;
                // The options carry the swipe direction along with the swap, and the sound plays
                // only for swaps, not for pops.
                mNavigationController.SwapNavigationController(controller, opts);
                AudioManager.PlayAudioEvent("sfx_sys006");
            }

            return (controller != null);
        }

        /// <summary>
        /// 指定したスワイプジェスチャーの方向が適合するかを返します。
        /// </summary>
        private bool UsableGestureType(GestureType gestureType)
        {
            // Bitmask test: every bit of gestureType must be set in the target's allowed mask. For
            // example, a mask that allows both left and right accepts SWIPE_TO_LEFT on its own.
            return (mTargetController.GetUsableGestureType() & gestureType) == gestureType;
        }
    }
}
