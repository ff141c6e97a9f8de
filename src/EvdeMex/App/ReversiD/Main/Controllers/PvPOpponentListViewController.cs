/*
 * Shows the opponents found for a PvP match and lets the player open an opponent's leader card or
 * invite that opponent. When the screen appears, it loads the FRIEND SWF bundle before it builds
 * the list view, and it registers the hardware back key. The reserved matching ticket passed to
 * the constructor is released in Remove, which runs on both Disappear and Destroy and also tears
 * down the view and the back-key handler.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.PvP;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class PvPOpponentListViewController : AbstractPvPReadyViewController
	{
		private string mReservedTicket;

        private PvPBattleOpponentListModel mOpponents;
		private OpponentListView mOpponentListView_mc;

        /// <summary>
        /// The list model and the ticket are only held here; they are read when the view is built
        /// and when the ticket is released.
        /// </summary>
        public PvPOpponentListViewController(DisplayObjectContainer container, PvPReadyType readyType, PvPBattleOpponentListModel list, string reservedTicket)
            : base(container)
		{
            Content = Content.PVP_BATTLE_OPPONENT_LIST;

            Title = "對戰對手一覽";

            ReadyType = readyType;

            mOpponents = list;

            mReservedTicket = reservedTicket;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // The list view is added by the appear task only after the bundle load, so the view's
            // assets exist when it is built.
            RunAppearTask(LoadSwfBundles(LinkageSWF.FRIEND), Routine.Func(AddOpponentListView));

            HardKeyInputService.Instance.RegisterBackEvent(OnBackEvent);
        }

        public override void Disappear(bool animated)
        {
            Remove();

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            Remove();

            base.Destroy();
        }

		/// <summary>
		/// Any existing list view is removed first, so appearing again replaces the view instead of
		/// stacking a second copy.
		/// </summary>
		private void AddOpponentListView()
		{
			RemoveOpponentListView();

			mOpponentListView_mc = new OpponentListView(ReadyType, mOpponents,
				(int index, bool isLeaderCard) =>
				{
					if (isLeaderCard)
                    {
                        var card = mOpponents[index].LeaderCard.CopyAsMutableCardModel();

                        PresentOthersCardDetail(card);
                    }
					else
                    {
                        PushInvite(ReadyType, mOpponents[index]);
                    }
				},
				() =>
				{
					CancelReady();
				},
				() =>
				{
                    NavigationController.PopViewController();
				}
			);

            mView_mc.addChild(mOpponentListView_mc);
		}

		/// <summary>
		/// Does nothing when no view exists, so it can be called several times.
		/// </summary>
		private void RemoveOpponentListView()
		{
			if (mOpponentListView_mc == null)
			{
				return;
			}

			mOpponentListView_mc.Destroy();
			mView_mc.removeChild(mOpponentListView_mc);
			mOpponentListView_mc = null;
		}

        private void PushInvite(PvPReadyType readyType, PvPBattleOpponentModel opponent)
		{
			var viewController = new PvPInviteViewController(
				mContainer_mc,
				readyType,
				opponent,
				30
			);

            NavigationController.PushViewController(viewController);
		}

		private void OnBackEvent(object sender, HardKeyBackEventArgs args)
		{
			if (!HardKeyBackable.BackablePvPReadyNavigation())
			{
				return;
			}

			CancelReady();
		}

		private void Remove()
		{
			// A null controller or null ready info gives a null group instead of throwing, so the
			// ticket is still released while tearing down.
			var pvpGroup = Controller == null || Controller.ReadyInfo == null
				? default(string) : Controller.ReadyInfo.PvPGroup;

			PvPReadyHelper.LeaveMatchingTicket(ReadyType, mReservedTicket, pvpGroup);

			RemoveOpponentListView();

			HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);
		}
	}
}
