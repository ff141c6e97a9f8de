/*
 * Shows a tutorial panel for whatever status bit it is given, after an optional delay, on the
 * container passed in. The panel's finish action and the device back key both lead to the private
 * Progress. That method unregisters the back key, records the step on the server, and then calls
 * Complete. The action built in Create then destroys the controller and calls the caller's
 * callback. The back key is registered only once the bundles have loaded.
 */
using pumpkin.display;
using System;

using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Services;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class TutorialPanelViewController : AbstractTutorialController
    {
        private TutorialPanelView mPanel_mc;
        private float mDelay;

        private TutorialPanelViewController(DisplayObjectContainer container, TutorialStatusBit statusBit, float delay, System.Action completeCallback) : base(container, statusBit, completeCallback)
        {
            mDelay = delay;
        }

        /// <summary>
        /// delay defaults to 0.5 and is handed to TutorialPanelView unchanged.
        /// </summary>
        public static TutorialPanelViewController Create(DisplayObjectContainer container, TutorialStatusBit bit, System.Action completeCallback, float delay = 0.5f)
        {
            TutorialPanelViewController controller = null;

            controller = new TutorialPanelViewController(container, bit, delay, ()=>{
                controller.Destroy();
                controller = null;

                if(completeCallback != null)
                {
                    completeCallback();
                }
            });

            controller.Appear(true);

            return controller;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            LoadTutorialBundles(()=>
            {
                AddView();
                // Registered after the view exists, so back cannot progress a tutorial that is
                // still loading.
                HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);
            });
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            RemoveView();
        }

        public override void Destroy()
        {
            RemoveView();

            // Unregisters again in case the controller is destroyed without Progress having run.
            HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);
            base.Destroy();
        }

        #region Local
        private void AddView()
        {
            mPanel_mc = new TutorialPanelView(mStatusBit, mDelay, () =>
            {
                Progress();
            });
            mView_mc.addChild(mPanel_mc);
        }

        private void RemoveView()
        {
            if(mPanel_mc != null)
            {
                mView_mc.removeChild(mPanel_mc);
                mPanel_mc.Destroy();
                mPanel_mc = null;
            }
        }

        /// <summary>
        /// Calls with no argument resolve to this overload, not the base Progress.
        /// </summary>
        private void Progress()
        {
            // Unregistered first, so further back presses cannot start a second progress request
            // while this one runs.
            HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);

            Progress((progress) =>
            {
                // Called whether progress is a model or null after an error, so the panel always
                // completes.
                Complete();
            });
        }
        #endregion

        #region Callbacks
        private void OnHardKeyBackEvent(object sender, HardKeyBackEventArgs args)
        {
            Progress();
        }
        #endregion
    }
}
