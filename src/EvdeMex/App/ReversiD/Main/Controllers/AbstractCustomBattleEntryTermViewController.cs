/*
 * Repeatedly asks the server for the state of one custom battle during its entry term. It stops
 * when the server returns result messages or one of two final errors, then shows the result
 * screens or an error alert. StartPolling swaps any running coroutine for a serial routine
 * wrapping Polling, and Disappear stops it, so polling only runs while this screen is shown. Each
 * successful poll writes the current user count into mBattleArea, refreshes the header cell and
 * then calls OnInfoUpdate for subclasses. The constructor does not start polling; a subclass has
 * to call StartPolling.
 */
using System.Collections;
using pumpkin.display;
using UnityEngine;
using SimpleJSON;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public abstract class AbstractCustomBattleEntryTermViewController : AbstractCustomBattleViewController
	{
		/// <summary>
		/// Wait between the end of one poll and the next request; it is skipped after the last
		/// poll.
		/// </summary>
		private const int POLLING_INTERVAL_SECONDS = 4;

		protected CustomBattleAreaModel mBattleArea;
		private Routine2 mPollingTask;

		public AbstractCustomBattleEntryTermViewController(DisplayObjectContainer container, CustomBattleAreaModel battleArea)
			: base(container)
		{
			Content = Content.CUSTOM_BATTLE_ENTRY_TERM;
			mBattleArea = battleArea;
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			StopPolling();
		}

		protected void StartPolling()
		{
			// Stopping first keeps at most one polling coroutine per controller, so a second
			// StartPolling call restarts polling instead of doubling the request rate.
			StopPolling();
			mPollingTask = Routine2.Serial(
				Polling()
			);
			UnityUtils.StartCoroutine(mPollingTask);
		}

		protected void StopPolling()
		{
			UnityUtils.StopCoroutine(mPollingTask);
			mPollingTask = null;
		}

		protected virtual void OnInfoUpdate()
		{
		}

		private IEnumerator Polling()
		{
			// These are declared outside the loop so the code after it can read what the final
			// poll produced.
			bool pollingRequired = true;
			APIError error = null;
			CustomBattleInfoUpdateModel updateInfo = null;
			while (pollingRequired)
			{
				// Both are reset each round; without this the wait below would end at once on the
				// previous round's values.
				updateInfo = null;
				error = null;

				// A new API object is built for every poll, each with its own pair of callbacks.
				CustomBattleInfoUpdateAPI api = new CustomBattleInfoUpdateAPI(UserManager.Instance.Session);
				api.RegisterCallback(delegate (AppAPI sender, CustomBattleInfoUpdateModel info)
				{
					updateInfo = info;
				}, delegate (AppAPI sender, APIError apiError)
				{
					error = apiError;
				});
				api.Send(mBattleArea.Id);

				// Yields one frame at a time until either the success or the error callback has
				// stored a value.
				while (updateInfo == null && error == null)
				{
					yield return null;
				}

				if (error != null)
				{
					// Only these two statuses end polling; any other error leaves pollingRequired
					// true, so the loop waits the interval and retries.
					bool hasCriticalError = (
						   error.Status == APIStatus.ERRORS_CUSTOMBATTLE_INFOUPDATEUNAVAILABLE
						|| error.Status == APIStatus.ERRORS_CUSTOMBATTLE_NOSUCHID);
					pollingRequired = !hasCriticalError;
				}
				else if (updateInfo != null)
				{
					// Polling continues while the result message list is empty; the first
					// non-empty list ends the loop, though that round still updates the count and
					// header.
					pollingRequired = updateInfo.ResultMessageList.MessageCount == 0;
					mBattleArea.UpdateCurrentUserNum(updateInfo.CurrentUserNum);
					HeaderCell.UpdateEntryNum(mBattleArea.CurrentUserNum, mBattleArea.NeedUserNum, mBattleArea.CapacityUserNum);
					OnInfoUpdate();
				}

				if (pollingRequired)
				{
					yield return new WaitForSeconds(POLLING_INTERVAL_SECONDS);
				}
			}

			while (MainSceneHelper.Busy)
			{
				yield return null;
			}

			// A non-null error here always carries one of the two final statuses, since other
			// errors keep the loop running; with isPop false, closing the alert pops back to
			// CUSTOM_BATTLE_TOP.
			if (error != null)
			{
				OnAPIError(error, false, delegate
				{
					NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP);
				});
				yield break;
			}

			if (updateInfo == null)
			{
				yield break;
			}

			bool waiting = true;
			var resultMessageList = updateInfo.ResultMessageList;
			ResultMessagesViewController.Create(resultMessageList, delegate (Content toContent)
			{
				// With no CUSTOM_BATTLE messages the coroutine is released; otherwise the first
				// message's status picks the navigation, statuses other than CANCEL and OPEN do
				// nothing, and waiting stays true until StopPolling ends the coroutine.
				var messageList = resultMessageList.GetMessageList(ResultMessageType.CUSTOM_BATTLE);
				if (messageList.Count == 0)
				{
					waiting = false;
					return;
				}

				switch (messageList[0].Status)
				{
					case ResultMessageStatus.CANCEL:
						NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP);
						break;
					case ResultMessageStatus.OPEN:
						NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP, Content.CUSTOM_BATTLE_BATTLE_TERM);
						break;
				}
			});
			while (waiting)
			{
				yield return null;
			}
		}
	}
}
