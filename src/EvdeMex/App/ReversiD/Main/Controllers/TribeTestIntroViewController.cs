/*
 * Shows the tribe-test intro and reports when the player finishes it. Appear logs the
 * TRIBE_TEST_START first-play event and adds a TribeTestIntroView whose completion calls the
 * stored Action. Disappear and Destroy remove the view, and Destroy also clears the callback.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using System;
    using pumpkin.display;

    using EvdeMex.App.ReversiD.Main.Views;
    using EvdeMex.App.ReversiD.Main.Helpers;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Main.Models;

    public class TribeTestIntroViewController : AppViewController
    {
        private Action mCompleteCallback;

        private TribeTestIntroView mIntroView_mc;

        public TribeTestIntroViewController(DisplayObjectContainer container, Action callback) : base(container)
        {
            mCompleteCallback = callback;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // Logged on every Appear before the view is added, so coming back to this screen logs
            // the start again.
            FirstPlayHelper.Log(FirstPlayLogId.TRIBE_TEST_START);

            AddIntroView();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            RemoveIntroView();
        }

        public override void Destroy()
        {
            RemoveIntroView();

            mCompleteCallback = null;

            base.Destroy();
        }

        private void AddIntroView()
        {
            // The view's completion goes through Callback, so events that arrive after Destroy are
            // dropped.
            mIntroView_mc = new TribeTestIntroView(() =>
            {
                Callback();
            });
            mView_mc.addChild(mIntroView_mc);
        }

        private void RemoveIntroView()
        {
            if (mIntroView_mc != null)
            {
                mIntroView_mc.Destroy();
                mView_mc.removeChild(mIntroView_mc);
            }
            // Reset even when nothing was added, so a Destroy after Disappear does not destroy or
            // remove the view twice.
            mIntroView_mc = null;
        }

        private void Callback()
        {
            // Null after Destroy, so the owner is not called once this controller is torn down.
            if (mCompleteCallback != null)
            {
                mCompleteCallback();
            }
        }
    }
}
