/*
 * Collects a birth year and month through an alert whose buttons open a year menu (0), open a
 * month menu (1), confirm (2) or cancel (any other index). Each menu, on completing, shows the
 * alert again with its new value and the other value kept as before. The values are carried only
 * through method parameters, not fields. The result goes out once through the dismiss callback as
 * completed flag, year and month.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class PurchaseInputBirthdayController : AppViewController
	{
		// ==================================================
		// Variable
		// ==================================================
		protected Action<bool, int, int>  mDismissCallback;

		public PurchaseInputBirthdayController(DisplayObjectContainer container, Action<bool, int, int> dismissCallback) : base(container)
		{
			mDismissCallback = dismissCallback;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, Models.INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			ShowInputBirthdayAlert();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		private void ShowInputBirthdayAlert(int year = 0, int month = 0)
		{
			var alert = new SakashoSetBirthdayAlert((sender, index) => {
				switch (index) {
				case 0:
					PresentYearMenuViewController(year, month);
					break;
				case 1:
					PresentMonthMenuViewController(year, month);
					break;
				case 2:
					CompleteInput(year, month);
					break;
				default:
					Dismiss(false, 0, 0);
					break;
				}
			});
			// A value of 0 means not chosen and is shown as an empty field.
			alert.Year = year > 0 ? year.ToString() : string.Empty;
			alert.Month = month > 0 ? month.ToString() : string.Empty;
			alert.ShowAt(mContainer_mc.stage, "sfx_sys005");
		}

		private void CompleteInput(int year, int month)
		{
			Dismiss(true, year, month);
		}

		private void PresentYearMenuViewController(int year = 0, int month = 0)
		{
			var controller = new SakashoSetBirthdayYearMenuViewController(mContainer_mc.stage, year);
			controller.CompleteCallback = () => {
				// The alert is shown again with the chosen year before the menu is destroyed; the
				// month passes through unchanged.
				ShowInputBirthdayAlert(controller.ActiveYear, month);
				controller.Destroy();
				controller = null;
			};
			controller.Appear(true);
		}

		private void PresentMonthMenuViewController(int year = 0, int month = 0)
		{
			var controller = new SakashoSetBirthdayMonthMenuViewController(mContainer_mc.stage, month);
			controller.CompleteCallback = () => {
				ShowInputBirthdayAlert(year, controller.ActiveMonth);
				controller.Destroy();
				controller = null;
			};
			controller.Appear(true);
		}

		/// <summary>
		/// The callback is cleared after use, so only the first confirm or cancel reports.
		/// </summary>
		private void Dismiss(bool inputCompleted, int year = 0, int month = 0)
		{
			if (mDismissCallback != null) {
				mDismissCallback(inputCompleted, year, month);
			}
			mDismissCallback = null;
		}
	}
}
