/*
 * Shows the match-found screen and runs a completion callback when the player confirms. The
 * callback is given once in the constructor and is cleared both after it runs and on Destroy, so
 * it fires at most once.
 */
using pumpkin.display;

using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using System;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class ReadyCompletedViewController : AbstractPvPReadyViewController
	{
		private Action mCompleteCallback;

		private ReadyCompletedView mCompleted_mc;

		public ReadyCompletedViewController(DisplayObjectContainer container, PvPReadyType readyType, Action completeCallback)
			: base(container)
		{
            Content = Content.PVP_READY_COMPLETED;

            Title = "對戰成立";

			ReadyType = readyType;

			mCompleteCallback = completeCallback;
		}

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

			AddCompletedView();
		}

        public override void Disappear(bool animated)
        {
            RemoveCompletedView();

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveCompletedView();

            mCompleteCallback = null;

            base.Destroy();
        }

		/// <summary>
		/// The previous view is removed first, so appearing again does not add a duplicate.
		/// </summary>
		private void AddCompletedView()
		{
			RemoveCompletedView();

			mCompleted_mc = new ReadyCompletedView(() =>
			{
				Complete();
			});

            mView_mc.addChild(mCompleted_mc);
		}

		private void RemoveCompletedView()
		{
			if (mCompleted_mc == null)
			{
				return;
			}

			mView_mc.removeChild(mCompleted_mc);
			mCompleted_mc = null;
		}

		/// <summary>
		/// Nulling the callback after the call makes repeated taps do nothing.
		/// </summary>
		private void Complete()
		{
			if (mCompleteCallback != null)
			{
				mCompleteCallback();
			}
			mCompleteCallback = null;
		}
	}
}
