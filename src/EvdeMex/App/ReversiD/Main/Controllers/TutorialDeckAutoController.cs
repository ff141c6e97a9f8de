/*
 * Tutorial step that records TutorialStatusBit.DECK_AUTO. Create builds the controller on
 * CameraHelper.ModalLayer and shows it at once. Appear loads the tutorial bundles and only then
 * adds a TutorialDeckAutoView placed by the given rectangle. When the view reports it is done,
 * Progress records the step and Complete runs the action built in Create, which destroys the
 * controller and then calls the caller's callback.
 */
using pumpkin.display;
using UnityEngine;

using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class TutorialDeckAutoController : AbstractTutorialController
    {
        private TutorialDeckAutoView mDeck_mc;
        private Rect mAutoButtonRect;

        private TutorialDeckAutoController(DisplayObjectContainer container, Rect autoButtonRect, System.Action completeCallback) : base(container, TutorialStatusBit.DECK_AUTO, completeCallback)
        {
            mAutoButtonRect = autoButtonRect;
        }

        public static TutorialDeckAutoController Create(DisplayObjectContainer container, Rect autoButtonRect, System.Action completeCallback = null)
        {
            TutorialDeckAutoController controller = null;

            // controller is captured by the completion lambda. It is assigned before Appear, so
            // the lambda can destroy it later.
            controller = new TutorialDeckAutoController(CameraHelper.ModalLayer, autoButtonRect, () =>
            {
                // The tutorial tears itself down before the caller's callback runs, so that
                // callback sees it already destroyed.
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

            LoadTutorialBundles(() =>
            {
                AddView();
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

            base.Destroy();
        }

        #region Local
        private void AddView()
        {
            mDeck_mc = new TutorialDeckAutoView(mAutoButtonRect, ()=>
            {
                // Complete runs even when progress is null after an API error, so the tutorial
                // always finishes once the view reports done.
                Progress((progress)=>
                {
                    Complete();
                });
            });
            mView_mc.addChild(mDeck_mc);
        }

        private void RemoveView()
        {
            // Disappear and Destroy both call this, and the null check makes the second call a
            // no-op.
            if (mDeck_mc != null)
            {
                mView_mc.removeChild(mDeck_mc);
                mDeck_mc.Destroy();
                mDeck_mc = null;
            }
        }
        #endregion
    }
}
