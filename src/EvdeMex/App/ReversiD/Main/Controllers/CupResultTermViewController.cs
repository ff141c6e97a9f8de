/*
 * Shows the result term of a cup. On appear it locks the scene, loads the CUP bundle, shows any
 * pending result messages and waits for them to be closed. It then updates the battle area model,
 * unlocks and adds a CupResultTermView whose callbacks open the description page or push the
 * ranking screen. mStarted limits the view's entry animation to the first time this controller
 * appears.
 */
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class CupResultTermViewController : AbstractCupTermViewController
    {
        /// <summary>
        /// False until the first AddCupTermView; every later call passes false to StartAnimation.
        /// </summary>
        private bool mStarted;

		public CupResultTermViewController(DisplayObjectContainer container, CupInfoModel cupInfo)
            : base(container, BattleScheduleTerm.RESULT, cupInfo)
        {
        }

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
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

        protected void StartAppearTask()
        {
            // The lock is held through loading and message display and released only in the last
            // step, after UpdateBattleAreaModel.
            MainScene.Instance.Lock(true);
            RunAppearTask(
				LoadSwfBundles(LinkageSWF.CUP),
                PresentCupResultDisplayIfExists(),
                Routine.Func(() => 
                {
                    UpdateBattleAreaModel();
                    MainScene.Instance.Unlock();
                    AddViews();
                })
            );
        }

        protected override void AddViews()
        {
            base.AddViews();
            AddCupTermView();
        }

        protected override void RemoveViews()
        {
            base.RemoveViews();
        }

        private void AddCupTermView()
        {
            UnityEngine.Rect scrollRect = GetContentRect();
			// The title id is taken from the cup's current battle area progress.
			CupTitleId titleId = BattleAreaHelper.GetProgressCupTitleId(mCupInfo.BattleArea);
            mCupTermView_mc = new CupResultTermView(scrollRect, titleId, mCupInfo);
            mCupTermView_mc.SetDetailCallback(() =>
            {
                PresentDescription(mCupInfo.BattleArea.DescriptionURL);
            });
            mCupTermView_mc.SetTop100Callback(() =>
            {
                PushRankingViewController();
            });
            mView_mc.addChild(mCupTermView_mc);
            // StartAnimation gets true only on the first call, then mStarted turns it off for
            // later appearances.
            mCupTermView_mc.StartAnimation(!mStarted);
            mStarted = true;
        }

        private IEnumerator PresentCupResultDisplayIfExists()
        {
            ResultMessageListModel messageList = mCupInfo.ResultMessageList;
            // A null or empty message list skips the result screen and lets the task go on at
            // once.
            if (messageList == null || messageList.IsEmptyMessage)
            {
                yield break;
            }
            bool wating = true;
            ResultMessagesViewController.Create(messageList, delegate(Content toContent)
            {
                // On close the cup's result messages are cleared and the scene is locked again;
                // the Unlock in StartAppearTask's last step releases it.
                mCupInfo.ClearResultMessageList();
                MainScene.Instance.Lock(true);
                wating = false;
            });
            while (wating)
            {
                yield return null;
            }
        }
    }
}
