/*
 * Tutorial step that records TutorialStatusBit.DECK_LEADER, using rectangles for the leader and
 * the deck. Create builds the controller on CameraHelper.ModalLayer and calls Appear straight
 * away. The view is added only after LoadTutorialBundles finishes. When the view reports done,
 * Progress records the step, and Complete runs the action from Create, which destroys the
 * controller before calling the caller's callback.
 */
using pumpkin.display;
using UnityEngine;

using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class TutorialDeckController : AbstractTutorialController
    {
        private Rect mLeaderRect;
        private Rect mDeckRect;

        private TutorialDeckView mDeck_mc;

        private TutorialDeckController(DisplayObjectContainer container, Rect leaderRect, Rect deckRect, System.Action completeCallback) : base(container, TutorialStatusBit.DECK_LEADER, completeCallback)
        {
            mLeaderRect = leaderRect;
            mDeckRect = deckRect;
        }

        public static TutorialDeckController Create(DisplayObjectContainer container, Rect leaderRect, Rect deckRect, System.Action completeCallback)
        {
            TutorialDeckController controller = null;

            // The lambda captures controller, which is assigned before Appear runs, so completion
            // can destroy the same instance.
            controller = new TutorialDeckController(CameraHelper.ModalLayer, leaderRect, deckRect, () =>
            {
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

            // AddView runs only after the bundles load and the stage is unlocked.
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
            mDeck_mc = new TutorialDeckView(mLeaderRect, mDeckRect, ()=>
            {
                // The progress result is ignored, so Complete also runs after a failed request
                // once its alert is closed.
                Progress((progress)=>
                {
                    Complete();
                });
            });
            mView_mc.addChild(mDeck_mc);
        }

        private void RemoveView()
        {
            // Detached from mView_mc before being destroyed. Reached from both Disappear and
            // Destroy, so the second call does nothing.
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
