/*
 * Shows the custom battle reports the user took part in as a list, and opens a report's detail
 * screen when a cell is tapped. Appearing locks the scene, loads the swf bundle and fetches the
 * list through the report API. Only after that does it unlock and build the list view, which reads
 * the loaded list through the count and area overrides. Tapping a cell fetches that report's
 * detail, writes it back into the shared list, and pushes a totalization or result view chosen by
 * the battle area's current schedule term.
 */
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Controllers;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// カスタム対戦大会レポートリストビュー処理を扱います。
	/// </summary>
	public class CustomBattleReportListViewController : AbstractCustomBattleListViewController
	{
		// -------------------------------------------------
		// private fields
		// -------------------------------------------------

		private CustomBattleReportListModel mReportList;

		// -------------------------------------------------
		// public methods
		// -------------------------------------------------

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public CustomBattleReportListViewController(DisplayObjectContainer container) : base(container)
		{
			Content = Content.CUSTOM_BATTLE_REPORT_LIST;

			Title = "曾經參加的大會";
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			StartAppearTask();
		}

		// -------------------------------------------------
		// protected methods
		// -------------------------------------------------

		protected override int GetBattleTotalCount()
		{
			// Returns 0 while mReportList is null, which is the case before the list API has
			// answered and after the list is cleared for a reload.
			return mReportList == null ? 0 : mReportList.Count;
		}

		protected override CustomBattleAreaModel GetBattleAreaAt(int index)
		{
			CustomBattleReportModel report = mReportList[index];

			return report.BattleArea;
		}

		protected override void OnSelectCell(int index)
		{
			CustomBattleReportModel report = mReportList[index];

			UnityUtils.StartCoroutine(RetrieveDetail(report));

		}

		protected override MovieClip GetEmptyLabel()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "EmptyResultList");
		}

		// -------------------------------------------------
		// private methods
		// -------------------------------------------------

		private void StartAppearTask()
		{
			StopAppearTask();


			// モーダルレイヤー(ロックモードON)
			MainScene.Instance.Lock(true);

			IEnumerator[] emulations = new IEnumerator[]{
				LoadSwfBundles(new string[][]{ LinkageSWF.CUSTOM_BATTLE_DETAIL }),
				RetrieveList(),
				Routine.Func(() =>
					{
						// モーダルレイヤー(ロックモードOFF)
						MainScene.Instance.Unlock();

						AddListView();
					}
				)
			};

			RunAppearTask(emulations);
		}

		private IEnumerator RetrieveList()
		{
			CustomBattleReportAPI api = new CustomBattleReportAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, list) =>
			{
				mReportList = list;
			},
			(sender, apiError) =>
			{
				OnAPIError(apiError);
			});
			// Send returns before the answer arrives. The loop below yields each frame until the
			// success callback sets mReportList, which holds the appear task's next step back.
			api.Send();

			while(mReportList == null) yield return null;
		}

		private IEnumerator RetrieveDetail(CustomBattleReportModel report)
		{
			MainScene.Instance.Lock(true);

			bool waiting = true;

			CustomBattleReportDetailAPI api = new CustomBattleReportDetailAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, detail) =>
			{
				mReportList.Update(detail);

				// Rebinding report to the fresh detail makes the term check below read the
				// detail's schedule term rather than the one from the list entry.
				report = detail;

				waiting = false;
			},
			(sender, apiError) =>
			{
				OnAPIError(apiError);
			});
			api.Send(report.BattleArea.Id);

			while(waiting) yield return null;

			MainScene.Instance.Unlock();

			AppViewController controller = null;
			BattleScheduleTerm term = report.BattleArea.CurrentScheduleTerm;
			// Only the totalization and result terms have a screen. Any other term shows an alert
			// naming the term and leaves controller null, so nothing is pushed.
			if (term == BattleScheduleTerm.TOTALIZATION)
			{
				controller = new CustomBattleTotalizationTermViewController(mContainer_mc, report.BattleArea);

			} else if (term == BattleScheduleTerm.RESULT)
			{
				controller = new CustomBattleResultTermViewController(mContainer_mc, report.BattleArea);
			} else {

				Alert.Create(CameraHelper.AlertLayer, null, "集計・結果掲載期間外です。\n\n[" + term + "]", (alert, index) =>
					{
						// Clearing the list is needed for the reload, because RetrieveList waits
						// only while mReportList is null; a stale list would end its wait at once.
						mReportList = null;
						StartAppearTask();
					}, Constants.ALERT_BUTTON_CLOSE, SE.DIALOG
				);
			}

			if (controller == null) yield break;

			NavigationController.PushViewController(controller);
		}
	}
}
