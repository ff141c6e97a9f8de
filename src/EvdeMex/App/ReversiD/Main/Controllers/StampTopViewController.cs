/*
 * Shows the player's stamp sets along with buttons that open the order, change-all and stamp box
 * screens. On the first Appear it locks the scene, fetches the stamp set through StampListAPI and
 * loads two SWF bundles as one appear task, then builds the views. Later Appears reuse the fetched
 * mStampSet and only rebuild the views. Disappear saves the selected tab in the static
 * LAST_TAB_INDEX, stops any running task and removes every view, so views exist only between
 * Appear and Disappear. Destroy resets the saved tab to 0.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using System;
    using System.Collections;
    using EvdeMex.App.ReversiD.Alerts;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Common.Models;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.UIControls;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;
    using UnityEngine;
    using Common.Interfaces;
    using Main.Helpers;

    public class StampTopViewController : AppViewController
    {
        /// <summary>
        /// Static, so the selected tab outlives this controller instance until Destroy puts it back
        /// to 0.
        /// </summary>
        public static int LAST_TAB_INDEX = 0;

        /// <summary>
        /// Layout height of the stamp set view before scaling; it is multiplied by mResizedScale
        /// when the view is centered vertically.
        /// </summary>
        private static readonly float PSD_VIEW_HEIGHT = 1067;

        private StampSetModel mStampSet;

        private StampSetView mStampSetView_mc;
        private MovieClip mButtons_mc;

        private UIShiftDownButton mSwap_btn;
        private UIShiftDownButton mChangeAll_btn;
        private UIShiftDownButton mList_btn;

        private Rect mContentRect;
        private float mResizedScale;

        /// <summary>
        /// Set only when the appear task finishes; an API error stops the task first, so the next
        /// Appear starts the fetch and loads again.
        /// </summary>
        private bool mIsCompletedAppearTask;

        public StampTopViewController(DisplayObjectContainer container) : base(container)
        {
            Content = Content.STAMP_TOP;
            Title = "貼圖設定";
            mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
            // Scale that fits a 1024-wide layout into the content rect; for example, a 768-wide
            // rect gives 0.75.
            mResizedScale = mContentRect.width / 1024f;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            NavigationController.NavigationBar.HiddenDetail = true;

            if (mIsCompletedAppearTask)
            {
                OnCompleteAppearTask();
            }
            else
            {
                StartAppearTask();
            }
        }

        public override void Disappear(bool animated)
        {
            // Read before RemoveViews nulls the view; if no view was built, the previously saved
            // tab is kept.
            if (mStampSetView_mc != null) LAST_TAB_INDEX = mStampSetView_mc.TabIndex;

            StopAppearTask();

            RemoveViews();

            // Closes any detail popup opened through the set view's second callback.
            StampDetailViewController.Dissmiss();

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            LAST_TAB_INDEX = 0;

            base.Destroy();
        }

        private void StartAppearTask()
        {
            StopAppearTask();
            // The lock is released either by the final step below or by OnAPIError.
            MainScene.Instance.Lock(true);
            RunAppearTask(RetrieveStampSet(), LoadSwfBundles(LinkageSWF.COMMON_STAMP_UI, LinkageSWF.STAMP_BOX), Routine.Func(() =>
            {
                MainScene.Instance.Unlock();
                OnCompleteAppearTask();
                // Set after the views are built; later Appears go straight to OnCompleteAppearTask
                // and skip both the fetch and the bundle loads.
                mIsCompletedAppearTask = true;
            }));
        }

        private IEnumerator RetrieveStampSet()
        {
            // An already fetched set is reused, so a restarted appear task does not request it
            // again.
            if (mStampSet != null)
            {
                yield break;
            }

            var waiting = true;

            ImmutableSessionModel session = UserManager.Instance.Session;
            StampListAPI api = new StampListAPI(session);
            api.RegisterCallback(
                (AppAPI sender, StampSetModel stampSet) =>
                {
                    waiting = false;
                    mStampSet = stampSet;
                },
                (AppAPI sender, APIError apiError) =>
                {
                    OnAPIError(apiError);
                }
            );
            api.Send();
            // Waits one frame at a time until the success callback clears waiting; an error never
            // clears it, and the wait ends only because OnAPIError stops the appear task.
            while (waiting) { yield return null; }
        }

        protected void OnAPIError(APIError apiError)
        {
            StopAppearTask();
            MainScene.Instance.Unlock();
            // The alert has no close handler, so nothing retries here; the completed flag is still
            // false, so the next Appear runs the whole task again.
            AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
        }


        private void OnCompleteAppearTask()
        {
            AddViews();

            // Restores the tab saved at the last Disappear before the view is filled.
            mStampSetView_mc.TabIndex = LAST_TAB_INDEX;
            // Each StampModel is converted to IStamp for the view, and SetCount must hold at least
            // two entries because indexes 0 and 1 are passed as separate counts.
            mStampSetView_mc.Update(mStampSet.StampList.ConvertAll((StampModel stamp) => (IStamp)stamp), mStampSet.SetCount[0], mStampSet.SetCount[1]);
        }

        private void AddViews()
        {
            AddStampSetView();
            AddButtons();
        }

        private void AddStampSetView()
        {
            // The first handler pushes the solo change screen for the tapped slot and set index;
            // the second opens a detail popup for the stamp.
            mStampSetView_mc = new StampSetView((int[] setIndex, IStamp stamp) =>
            {
                StampChangeSoloViewController controller = new StampChangeSoloViewController(setIndex, stamp as StampModel, NavigationController.ContentView, mStampSet);
                NavigationController.PushViewController(controller);
            },
            (int[] setIndex, IStamp stamp) =>
            {
                StampDetailViewController.Create(stamp as StampModel);
            });

            mStampSetView_mc.EnableEmptyButton = true;
            mStampSetView_mc.scaleX = mStampSetView_mc.scaleY = mResizedScale;

            mView_mc.addChild(mStampSetView_mc);
            // Centered horizontally by its scaled width and vertically by the scaled layout
            // height; for example, rect height 900 at scale 0.75 gives (900 - 800.25) * 0.5 =
            // 49.875 below the rect top.
            mStampSetView_mc.x = mContentRect.x + (mContentRect.width - mStampSetView_mc.width) * 0.5f;
            mStampSetView_mc.y = mContentRect.y + (mContentRect.height - PSD_VIEW_HEIGHT * mResizedScale) * 0.5f;
        }

        private void AddButtons()
        {
            mButtons_mc = LinkageSWF.CreateMovieClip(LinkageSWF.STAMP_BOX, "StampTopButtons");
            MovieClip swap_btn = mButtons_mc.getChildByName<MovieClip>("swap_btn");
            mSwap_btn = new UIShiftDownButton(swap_btn, (UIButton btn) =>
            {
                NavigationController.PushViewController(new StampOrderViewController(mContainer_mc, mStampSet, mStampSetView_mc.y));
            });
            MovieClip changeall_btn = mButtons_mc.getChildByName<MovieClip>("changeall_btn");
            mChangeAll_btn = new UIShiftDownButton(changeall_btn, (UIButton btn) =>
            {
                // The change-all screen receives the tab that is showing when the button is
                // pressed.
                StampChangeAllViewController controller = new StampChangeAllViewController(mStampSetView_mc.TabIndex, NavigationController.ContentView, mStampSet);
                NavigationController.PushViewController(controller);
            });
            MovieClip list_btn = mButtons_mc.getChildByName<MovieClip>("stamplist_btn");
            mList_btn = new UIShiftDownButton(list_btn, (UIButton btn) =>
            {
                StampBoxViewController controller = new StampBoxViewController(NavigationController.ContentView, mStampSet);
                NavigationController.PushViewController(controller);
            });

            mButtons_mc.scaleX = mButtons_mc.scaleY = mResizedScale;
            mButtons_mc.x = mStampSetView_mc.x;
            // Placed directly under the set view using its scaled height, so AddStampSetView must
            // run before this.
            mButtons_mc.y = mStampSetView_mc.y + mStampSetView_mc.height;

            mView_mc.addChild(mButtons_mc);
        }

        /// <summary>
        /// Each part is destroyed and nulled under its own check, so calling this when the views
        /// were never built or were already removed does nothing.
        /// </summary>
        private void RemoveViews()
        {
            if (mStampSetView_mc != null)
            {
                mStampSetView_mc.Destroy();
                mView_mc.removeChild(mStampSetView_mc);
                mStampSetView_mc = null;
            }

            if (mSwap_btn != null)
            {
                mSwap_btn.Destroy();
                mSwap_btn = null;
            }
            if (mChangeAll_btn != null)
            {
                mChangeAll_btn.Destroy();
                mChangeAll_btn = null;
            }
            if (mList_btn != null)
            {
                mList_btn.Destroy();
                mList_btn = null;
            }
            if (mButtons_mc != null)
            {
                // The clip is only detached here; the button wrappers around its children were
                // destroyed above.
                mView_mc.removeChild(mButtons_mc);
                mButtons_mc = null;
            }
        }
    }
}
