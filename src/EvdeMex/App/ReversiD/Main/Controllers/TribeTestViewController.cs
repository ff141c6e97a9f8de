/*
 * Runs the yes/no questions of a TribeTestModel and reports how the test ended. Each answer is
 * recorded in the model, which then either moves to the next question or, once it reports Ended,
 * completes with its Result. The skip button sends a skip log with the current question number and
 * completes with a null result. Both paths pass the model's CurrentNo to the owner.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using System;
    using pumpkin.display;

    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Main.Views;

    public class TribeTestViewController : AppViewController
    {
        private Action<int, TribeTestResult> mCompleteCallback;

        private TribeTestModel mTribeTest;
        private TribeTestView mTest_mc;

        public TribeTestViewController(DisplayObjectContainer container, TribeTestModel tribeTest, Action<int, TribeTestResult> completeCallback) : base(container)
        {
            mCompleteCallback = completeCallback;
            mTribeTest = tribeTest;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            AddTestView();

            // Sets the scene background to visible on every Appear.
            MainScene.Instance.HiddenBackground = false;
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            RemoveTestView();
        }

        public override void Destroy()
        {
            RemoveTestView();

            mCompleteCallback = null;

            base.Destroy();
        }

        private void AddTestView()
        {
            mTest_mc = new TribeTestView(mTribeTest.Questions, (bool isYes) =>
            {
                // The answer is recorded before Ended is checked, so the final answer counts
                // toward Result.
                mTribeTest.Answer(isYes);
                NextQuestion();
            }, () =>
            {
                FirstPlayLogAPI api = new FirstPlayLogAPI(UserManager.Instance.Session);
                // The log carries the question that was showing when the player skipped, and the
                // owner receives the same CurrentNo through Complete.
                api.SendWithTribeTestSkipQuestionNo(mTribeTest.CurrentNo);

                Complete(null);
            });
            mView_mc.addChild(mTest_mc);
        }

        private void RemoveTestView()
        {
            if (mTest_mc != null)
            {
                mTest_mc.Destroy();
                mView_mc.removeChild(mTest_mc);
            }
            mTest_mc = null;
        }

        private void NextQuestion()
        {
            if (mTribeTest.Ended)
            {
                TribeTestResult result = mTribeTest.Result;
                Complete(result);
            }
            else
            {
                // The model advances before the view is updated, so the view shows the new
                // CurrentNo.
                mTribeTest.Next();
                mTest_mc.Question(mTribeTest.CurrentNo);
            }
        }

        private void Complete(TribeTestResult result)
        {
            if (mCompleteCallback != null)
            {
                // On a finished test, CurrentNo is the number of the last question answered,
                // because Next is not called once Ended is true.
                mCompleteCallback(mTribeTest.CurrentNo, result);
            }
        }
    }
}
