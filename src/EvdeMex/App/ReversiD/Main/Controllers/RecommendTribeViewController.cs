/*
 * Shows the recommendation screen for one tribe-test result and passes the character view the
 * player picks back to its owner. Appear builds a TribeTestRecommendView bound to the stored
 * result and sends a first-play log with that result's Id. Disappear and Destroy take the view
 * down, and Destroy also drops the callback so a late view event reaches nobody.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using System;
    using pumpkin.display;

    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Main.Views;
    using EvdeMex.App.ReversiD.Common.Models;

    public class RecommendTribeViewController : AppViewController
    {
       /// <summary>
       /// Receives the CharacterView chosen on the recommend view; Destroy sets it to null, which
       /// is why Complete checks it before calling.
       /// </summary>
       private Action<CharacterView> mCompleteCallback;

        private TribeTestResult mRecommendResult;

        private TribeTestRecommendView mRecommend_mc;

        public RecommendTribeViewController(DisplayObjectContainer container, TribeTestResult recommendResult, Action<CharacterView> completeCallback) : base(container)
        {
            mRecommendResult = recommendResult;
            mCompleteCallback = completeCallback;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            AddRecommendView();

            // ファーストプレイログ送信
            FirstPlayLogAPI api = new FirstPlayLogAPI(UserManager.Instance.Session);
            // mRecommendResult is dereferenced here, so the constructor must be given a non-null
            // result; the log is sent on every Appear, including a return to this screen.
            api.SendWithTribeTestResult(mRecommendResult.Id);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            RemoveRecommendView();
        }

        public override void Destroy()
        {
            RemoveRecommendView();

            mCompleteCallback = null;

            base.Destroy();
        }

        private void AddRecommendView()
        {
            // The view's completion is routed through Complete, so nothing is forwarded once
            // Destroy has cleared the callback.
            mRecommend_mc = new TribeTestRecommendView(mRecommendResult, (CharacterView character_mc) =>
            {
                Complete(character_mc);
            });
            mView_mc.addChild(mRecommend_mc);
        }

        private void RemoveRecommendView()
        {
            if (mRecommend_mc != null)
            {
                mRecommend_mc.Destroy();
                mView_mc.removeChild(mRecommend_mc);
            }
            // Reset even when no view was added, so a Destroy that follows Disappear finds null
            // and does not destroy or remove the view a second time.
            mRecommend_mc = null;
        }

        private void Complete(CharacterView character_mc)
        {
            if (mCompleteCallback != null)
            {
                mCompleteCallback(character_mc);
            }
        }
    }
}
