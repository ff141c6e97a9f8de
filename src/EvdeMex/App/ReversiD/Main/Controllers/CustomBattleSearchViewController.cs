/*
 * Builds the custom battle search form and hands its conditions to an entry list screen. The
 * conditions live in mInput, created once in the constructor, so they survive leaving and
 * returning to this screen. CreateScrollContentView copies them into a new form view and wires
 * each field's callback. Each field opens a menu controller on the modal layer whose complete
 * callback writes the choice into mInput, refreshes that field and destroys the menu. The ID
 * button and the detail search button both push CustomBattleEntryListViewController with mInput,
 * as an ID search or a condition search.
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
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// カスタム対戦検索ビュー処理を扱います。
	/// </summary>
	public class CustomBattleSearchViewController : AbstractCustomBattleViewController
	{
		// -------------------------------------------------
		// private fields
		// -------------------------------------------------

		private CustomBattleAreaInputModel mInput;
		private CustomBattleInfoModel mInputCustomBattle;

		private PaperBackgroundView mPaperBg_mc;
		private CustomBattleSearchView mSearchView_mc;

		/// <summary>
		/// Built once in the constructor and reused by every filter menu, so checks made in one
		/// visit show again in the next.
		/// </summary>
		private CustomBattleFilterInfoDeckMaster mDeckMasterFilterInfo;

		// -------------------------------------------------
		// public methods
		// -------------------------------------------------
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public CustomBattleSearchViewController(DisplayObjectContainer container) : base(container)
		{
			Content = Content.CUSTOM_BATTLE_SEARCH;

			Title = "依條件尋找";

			mInput = new CustomBattleAreaInputModel();

			mDeckMasterFilterInfo = new CustomBattleFilterInfoDeckMaster(CustomBattleAreaInputModel.DECKMASTER_LIST);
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
		// -------------------------------------------------
		// protected methods
		// -------------------------------------------------


		protected override float GetScrollTopPadding()
		{
			return base.GetScrollTopPadding() + 35;
		}

		protected override DisplayObjectContainer CreateScrollContentView()
		{
			// A new form view is made on each build and filled from mInput, so a rebuilt form
			// shows the last saved conditions.
			mSearchView_mc = new CustomBattleSearchView();

			mSearchView_mc.Name = mInput.Name;
			mSearchView_mc.BattleId = mInput.BattleId;

			mSearchView_mc.AddIdSearchCallback((id)=>
					{
						PushEntryListViewController(id);
					}
				);

			mSearchView_mc.AddDetailSearchCallback(()=>
					{
						PushEntryListViewController();
					}
				);

			mSearchView_mc.AddBetTypeCallback(()=>
					{
						PresentBetTypeViewController();
					}
				);
			mSearchView_mc.UpdateBetType(mInput.BetType);

			mSearchView_mc.AddMinCapacityCallback(()=>
					{
						PresentCapacityViewController(false);
					}
				);
			mSearchView_mc.UpdateMinCapacity(mInput.MinCapacity);

			mSearchView_mc.AddMaxCapacityCallback(()=>
					{
						PresentCapacityViewController(true);
					}
				);
			mSearchView_mc.UpdateMaxCapacity(mInput.MaxCapacity);

			mSearchView_mc.AddMinDeckCostCallback(()=>
					{
						PresentDeckCostViewController(false);
					}
				);
			mSearchView_mc.UpdateMinDeckCost(mInput.MinDeckCost);

			mSearchView_mc.AddMaxDeckCostCallback(()=>
					{
						PresentDeckCostViewController(true);
					}
				);
			mSearchView_mc.UpdateMaxDeckCost(mInput.MaxDeckCost);

			mSearchView_mc.AddDeckTypeCallback(()=>
					{
						PresentDeckMasterViewController();
					}
				);
			mSearchView_mc.UpdateDeckType(mInput.DeckMasterList);

			mSearchView_mc.AddTagCallback(()=>
					{
						PresentTagViewController();
					}
				);
			mSearchView_mc.UpdateTag(mInput.Tag);

			mSearchView_mc.AddEntryRemainCallback(()=>
					{
						PresentEntryRemainViewController();
					}
				);
			mSearchView_mc.UpdateEntryRemain(mInput.EntryRemainMinutes);

			mSearchView_mc.IsBonus = mInput.IsBonus;

			return mSearchView_mc;
		}

		protected override void OnScroll(float scrollY)
		{
		}

		protected override void RemoveViews()
		{
			// Base views are removed first, then the paper background that AddPaperBg placed in
			// mView_mc.
			base.RemoveViews();

			RemovePaparBg();
		}

		// -------------------------------------------------
		// private methods
		// -------------------------------------------------

		private void StartAppearTask()
		{
			MainScene.Instance.Lock(true);

			StopAppearTask();

			IEnumerator[] emulations = new IEnumerator[]{
				LoadSwfBundles(new string[][]{ LinkageSWF.MENU, LinkageSWF.CUSTOM_BATTLE_DETAIL, LinkageSWF.COMMON_SELECT_MENU }),
				Retrieve(),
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

		private IEnumerator Retrieve()
		{
			bool waiting = true;
			waiting = false;

			while(waiting) yield return null;
		}

		private void AddViews()
		{
			AddScrollView();
			AddPaperBg();
		}

		private void AddPaperBg()
		{
			mPaperBg_mc = new PaperBackgroundView(LayoutUtils.STAGE_W, LayoutUtils.STAGE_H);
			// Index 0 places the background beneath every child already in mView_mc, including the
			// scroll view added just before it.
			mView_mc.addChildAt(mPaperBg_mc, 0);
		}

		private void RemovePaparBg()
		{
			// The null check lets RemoveViews run when no background was added. Clearing the field
			// stops a second call from removing it twice.
			if (mPaperBg_mc != null)
			{
				mView_mc.removeChild(mPaperBg_mc);
				mPaperBg_mc = null;
			}
		}

		private void PushEntryListViewController(string id)
		{
			// A null or empty id shows an alert and pushes nothing, leaving mInput unchanged.
			if (string.IsNullOrEmpty(id))
			{
				Alert.Create(CameraHelper.AlertLayer, null, "未輸入大會ID。", null, Constants.ALERT_BUTTON_CLOSE, SE.DIALOG);
				return;
			}

			// An ID search updates only BattleId; the form's Name and IsBonus edits are not copied
			// here.
			mInput.BattleId = id;

			CustomBattleEntryListViewController controller = new CustomBattleEntryListViewController(mContainer_mc, BattleSearchType.ID, mInput);

			NavigationController.PushViewController(controller);
		}

		private void PushEntryListViewController()
		{
			// Name and IsBonus are read from the form here because, unlike the menu fields, no
			// callback writes them into mInput when they change.
			mInput.Name = mSearchView_mc.Name;

			mInput.IsBonus = mSearchView_mc.IsBonus;

			CustomBattleEntryListViewController controller = new CustomBattleEntryListViewController(mContainer_mc, BattleSearchType.SEARCH, mInput);

			NavigationController.PushViewController(controller);
		}

		private void PresentBetTypeViewController()
		{
			CustomBattleBetTypeMenuViewController controller = new CustomBattleBetTypeMenuViewController(CameraHelper.ModalLayer, mInput.BetType);

			// The callback reads ActiveType before destroying the menu. Nulling the captured
			// variable drops the lambda's reference to the finished controller, and every other
			// menu below follows the same pattern.
			controller.CompleteCallback = () =>
				{
					mInput.BetType = controller.ActiveType;

					mSearchView_mc.UpdateBetType(mInput.BetType);

					controller.Destroy();
					controller = null;
				};

			controller.Appear(true);
		}

		private void PresentCapacityViewController(bool state)
		{
			// A state of true edits the maximum: the menu opens on MaxCapacity and the choice goes
			// to SetMaxCapacity. A state of false does the same for the minimum.
			CustomBattleCapacityMenuViewController controller = new CustomBattleCapacityMenuViewController(CameraHelper.ModalLayer, CustomBattleAreaInputModel.CAPACITIES, state ? mInput.MaxCapacity : mInput.MinCapacity);

			controller.CompleteCallback = () =>
				{
					if (state)
					{
						mInput.SetMaxCapacity(controller.ActiveCapacity);
					} else
					{
						mInput.SetMinCapacity(controller.ActiveCapacity);
					}

					// Both bounds are redrawn after either one is set, so the form shows whatever
					// mInput holds for each afterwards.
					mSearchView_mc.UpdateMaxCapacity(mInput.MaxCapacity);
					mSearchView_mc.UpdateMinCapacity(mInput.MinCapacity);

					controller.Destroy();
					controller = null;
				};

			controller.Appear(true);
		}

		private void PresentDeckCostViewController(bool state)
		{
			// Uses the same min/max choice by state as the capacity menu, over COST_LIST.
			CustomBattleDeckCostMenuViewController controller = new CustomBattleDeckCostMenuViewController(CameraHelper.ModalLayer, CustomBattleAreaInputModel.COST_LIST, state ? mInput.MaxDeckCost : mInput.MinDeckCost, -1);

			controller.CompleteCallback = () =>
				{
					if (state)
					{
						mInput.SetMaxDeckCost(controller.ActiveCost);
					} else
					{
						mInput.SetMinDeckCost(controller.ActiveCost);
					}

					mSearchView_mc.UpdateMaxDeckCost(mInput.MaxDeckCost);
					mSearchView_mc.UpdateMinDeckCost(mInput.MinDeckCost);

					controller.Destroy();
					controller = null;
				};

			controller.Appear(true);
		}

		private void PresentDeckMasterViewController()
		{
			FilterViewController controller = new FilterViewController(CameraHelper.ModalLayer, "屬性限制", mDeckMasterFilterInfo);

			controller.CompleteCallback = () =>
				{
					// The deck master list is recomputed from the shared filter info after the
					// menu completes, rather than read from the menu controller.
					mInput.DeckMasterList = mDeckMasterFilterInfo.Filter(null);

					mSearchView_mc.UpdateDeckType(mInput.DeckMasterList);

					controller.Destroy();
					controller = null;
				};

			controller.Appear(true);
		}

		private void PresentTagViewController()
		{
			// Passing true keeps the first tag value in the menu's list.
			CustomBattleTagMenuViewController controller = new CustomBattleTagMenuViewController(CameraHelper.ModalLayer, mInput.Tag, true);

			controller.CompleteCallback = () =>
				{
					mInput.Tag = controller.ActiveTag;

					mSearchView_mc.UpdateTag(mInput.Tag);

					controller.Destroy();
					controller = null;
				};

			controller.Appear(true);
		}

		private void PresentEntryRemainViewController()
		{
			CustomBattleEntryRemainMenuViewController controller = new CustomBattleEntryRemainMenuViewController(CameraHelper.ModalLayer, CustomBattleAreaInputModel.ENTRY_REMAIN_MINUTES_LIST, mInput.EntryRemainMinutes);

			controller.CompleteCallback = () =>
				{
					mInput.EntryRemainMinutes = controller.ActiveMinutes;

					mSearchView_mc.UpdateEntryRemain(mInput.EntryRemainMinutes);

					controller.Destroy();
					controller = null;
				};

			controller.Appear(true);
		}
	}
}
