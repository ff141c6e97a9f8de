/*
 * Shows the totalization term of a cup. On appear it locks the scene, loads the CUP bundle,
 * updates the battle area model, unlocks and adds a CupTotalizationTermView. Unlike the result
 * term it shows no result messages, has no top-100 link and starts no animation.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class CupTotalizationTermViewController : AbstractCupTermViewController
    {
		public CupTotalizationTermViewController(DisplayObjectContainer container, CupInfoModel cupInfo)
            : base(container, BattleScheduleTerm.TOTALIZATION, cupInfo)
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
            // The lock covers the bundle load and is released in the final step, just before the
            // views are added.
            MainScene.Instance.Lock(true);
            RunAppearTask(
				LoadSwfBundles(LinkageSWF.CUP),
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

        private void AddCupTermView()
        {
            UnityEngine.Rect scrollRect = GetContentRect();
            // The view gets the content rect and the cup info; its only callback opens the battle
            // area's description page.
            mCupTermView_mc = new CupTotalizationTermView(scrollRect, mCupInfo);
			mCupTermView_mc.SetDetailCallback(() =>
            {
                PresentDescription(mCupInfo.BattleArea.DescriptionURL);
            });
            mView_mc.addChild(mCupTermView_mc);
        }
    }
}
