/*
 * Shows the totalization term of a black-and-white team match. Appear locks the scene and runs an
 * appear task that first loads the CUP SWF bundle, then unlocks the scene and adds the views.
 * AddViews places a BWMatchTotalizationTermView in the content clip, and that view's detail button
 * opens the battle area's description page. RemoveViews tears this view down before the base
 * views.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{

    using pumpkin.display;
    using EvdeMex.App.ReversiD.Assets;
    using Routine = EvdeMex.App.ReversiD.Utils.Routine;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Main.Views;

    public class BWMatchTotalizationTermViewController : AbstractBWMatchTermViewController
    {
        /// <summary>
        /// Null when no term view is attached; RemoveBWMatchTermView checks this before cleanup.
        /// </summary>
        private BWMatchTotalizationTermView mBWMatchTermView;

        public BWMatchTotalizationTermViewController(
            DisplayObjectContainer container, BWMatchInfoModel bwMatchInfo)
            : base(container, BattleScheduleTerm.TOTALIZATION, bwMatchInfo)
        {
        }

        public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// 表示時の処理タスクを開始します.
        /// </summary>
        protected void StartAppearTask()
        {
            // The final step adds views without removing any first, so it expects that no term
            // view is attached yet.
            MainScene.Instance.Lock(true);
            RunAppearTask(
                LoadSwfBundles(LinkageSWF.CUP),
                Routine.Func(() =>
            {
                MainScene.Instance.Unlock();
                AddViews();
            }));
        }

        protected override void AddViews()
        {
            base.AddViews();
            AddBWMatchTermView();
        }

        protected override void RemoveViews()
        {
            RemoveBWMatchTermView();
            base.RemoveViews();
        }

        /// <summary>
        /// Gives the base class a fixed top padding of 70 for its scroll area.
        /// </summary>
        protected override float GetScrollPaddingTop()
        {
            return 70;
        }

        // ---------------------------------------------------------------------

        private void AddBWMatchTermView()
        {
            mBWMatchTermView = new BWMatchTotalizationTermView();
            mBWMatchTermView.SetDetailCallback(() =>
            {
                // The URL is read when the button is tapped, not when the view is built, so it
                // follows the current BattleArea.
                PresentDescription(mBWMatchInfo.BattleArea.DescriptionURL);
            });
            // This view goes into mContent_mc, not mView_mc.
            mContent_mc.addChild(mBWMatchTermView);
        }

        private void RemoveBWMatchTermView()
        {
            if (mBWMatchTermView != null)
            {
                // The view is destroyed, detached from its parent, and the field is cleared so a
                // repeat call does nothing.
                mBWMatchTermView.Destroy();
                mBWMatchTermView.parent.removeChild(mBWMatchTermView);
                mBWMatchTermView = null;
            }
        }
    }
}
