/*
 * Shows one custom battle area during its result-posting term as a header plus a scrolling result
 * view. Appearing locks the scene and loads the select-menu and detail swf bundles. It then
 * unlocks and adds the header and scroll view, both fed by the battle area passed to the
 * constructor. Disappearing stops the task and removes the views before the base class runs.
 */
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Controllers;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// カスタム対戦結果掲載期間ビュー処理を扱います。
	/// </summary>
	public class CustomBattleResultTermViewController : AbstractCustomBattleViewController
	{
		// -------------------------------------------------
		// private fields
		// -------------------------------------------------

		private CustomBattleAreaModel mBattleArea;

		// -------------------------------------------------
		// public methods
		// -------------------------------------------------
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public CustomBattleResultTermViewController(DisplayObjectContainer container, CustomBattleAreaModel battleArea) : base(container)
		{
			Content = Content.CUSTOM_BATTLE_RESULT_TERM;

			mBattleArea = battleArea;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			// Stopping the appear task first keeps its last step from adding views after they have
			// been removed here.
			StopAppearTask();

			RemoveViews();

			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}
		// -------------------------------------------------
		// protected methods
		// -------------------------------------------------

		protected override DisplayObjectContainer CreateScrollContentView()
		{
			// The view's single callback pushes the ranking screen keyed by this battle area's id.
			CustomBattleResultTermView view = new CustomBattleResultTermView(mBattleArea, ()=>
					{
						PushRaningViewController(mBattleArea.Id);
					}
				);

			return view;
		}

		protected override void RemoveViews()
		{
			base.RemoveViews();
		}

		// -------------------------------------------------
		// private methods
		// -------------------------------------------------

		private void StartAppearTask()
		{
			// The lock is released only by the task's last step, once both bundles have loaded.
			MainScene.Instance.Lock(true);


			StopAppearTask();

			IEnumerator[] emulations = new IEnumerator[]{
				LoadSwfBundles(new string[][]{
						LinkageSWF.COMMON_SELECT_MENU,
						LinkageSWF.CUSTOM_BATTLE_DETAIL
					}),
				Routine.Func(() =>
					{

						// モーダルレイヤー(ロックモードOFF)
						MainScene.Instance.Unlock();

						AddViews();
					}
				)
			};

			RunAppearTask(emulations);
		}

		private void AddViews()
		{
			AddHeaderView(mBattleArea);
			AddScrollView();
		}
	}
}
