/*
 * Base for tutorial overlays. A subclass first calls LoadTutorialBundles to load the tutorial
 * bundles and then show its view. When the step is done it calls Progress to record it on the
 * server, then Complete to hand control back through the action given at construction. The stage
 * stays locked while bundles load and while the progress request runs, and every path unlocks it
 * before any follow-up action runs. Disappear stops a pending load, so its after action cannot
 * fire once the controller has left the screen.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using System;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public abstract class AbstractTutorialController : AppViewController, ITutorialController
    {
        private Action mCompleteCallback;
        protected TutorialStatusBit mStatusBit;

        protected string mTutorialStatusValue;
        
        public AbstractTutorialController(DisplayObjectContainer container, TutorialStatusBit statusBit, Action completeCallback) : base(container)
        {
            mStatusBit = statusBit;
            mCompleteCallback = completeCallback;
            // Sent with mStatusBit on every Progress call. The field is protected, so a subclass
            // can set another value before calling Progress.
            mTutorialStatusValue = "1";
        }
        
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated)
        {
            StopAppearTask();

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected void LoadTutorialBundles(Action after, Action before = null)
        {
            // Locks the stage for the whole load sequence. UnlockStage in the last routine is the
            // only matching unlock.
            ApplicationUtils.LockStage(mContainer_mc.stage, false, false);

            // Cancels any earlier load still running, so two load sequences never overlap.
            StopAppearTask();

            // The routines run in order: before, then both bundle lists, then unlock and after.
            // after therefore only ever sees the bundles already loaded.
            RunAppearTask(new System.Collections.IEnumerator[]
            { 
                Routine.Func(() =>
                {
                    if (before != null)
                    {
                        before();
                    }
                }),

                LoadSwfBundles(new string[][]{ LinkageSWF.TUTORIAL, LinkageSWF.FIRST_PLAY }),

                Routine.Func(() =>
                {
                    // Unlocks before after runs, so after starts with the stage already usable.
                    ApplicationUtils.UnlockStage(mContainer_mc.stage);

                    if (after != null)
                    {
                        after();
                   }
                })
            });
        }

        protected void Progress(Action<ImmutableTutorialProgressModel> callback = null)
        {
            ApplicationUtils.LockStage(mContainer_mc.stage, true, true);

            // On success the stage is unlocked and callback receives the progress model. On an API
            // error an alert is shown, and callback receives null only after that alert is closed.
            // Callers must accept a null model.
            UserManager.Instance.ProgressTutorialStatus(mStatusBit, mTutorialStatusValue,
              (progress) =>
              {
                  ApplicationUtils.UnlockStage(mContainer_mc.stage);

                  if (callback != null)
                  {
                      callback(progress);
                  }
              },
              (apiError) =>
              {
                  ApplicationUtils.UnlockStage(mContainer_mc.stage);

                  AlertsFactory.CreateAPIError(mContainer_mc, apiError, (alert, index) =>
                  {
                      if (callback != null)
                      {
                          callback(null);
                      }
                  }, "關閉");
              }
            );
        }

        /// <summary>
        /// In the shown subclasses this action destroys the controller, so nothing should use the
        /// controller after Complete returns.
        /// </summary>
        protected void Complete()
        {
            if (mCompleteCallback != null)
            {
                mCompleteCallback();
            }
        }
    }
}
