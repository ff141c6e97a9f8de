/*
 * These classes drive the custom battle screens: the battle-term screen that starts a match, the
 * create screen, the entry detail screen used to join, and radio-button menus for bet type,
 * capacity and deck cost. Each full screen follows the same path: Appear locks input and registers
 * an appear task, the task loads SWF bundles, and its last step unlocks input and builds header,
 * footer and scroll content. The menu controllers turn a value list into RadioButtonInfo rows and
 * store the picked value in a public property. Their opener reads that property in its
 * CompleteCallback. The create and join screens collect input, confirm it with alerts and then
 * send an API call, routing success and error results back through the navigation stack.
 */
using System.Collections;
using System.Collections.Generic;

using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;

using pumpkin.display;

using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	// カスタムバトルターム画面のViewController
	public class CustomBattleBattleTermViewController : AbstractCustomBattleViewController
	{
		// カスタムバトル情報
		private CustomBattleAreaModel mBattleArea;

		// フッター
		private BattleStartFooterView mFooter_mc;


		// コンストラクタ.
		public CustomBattleBattleTermViewController(DisplayObjectContainer container, CustomBattleAreaModel battleArea) : base(container)
		{
			// The Content value tags this controller on the navigation stack; other screens here
			// return by the same kind of value, as in
			// PopToViewController(Content.CUSTOM_BATTLE_TOP).
			this.Content = Content.CUSTOM_BATTLE_BATTLE_TERM;
			// カスタムバトル情報
			mBattleArea = battleArea;
		}


		/// <summary>
		/// The base Appear runs first, then the appear task starts; footer and scroll view only
		/// exist once that task's final step has run, not when Appear returns.
		/// </summary>
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			// タスク開始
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


		protected override float GetContentBottomMargin()
		{
			// Reads mFooter_mc.BaseHeight, so it depends on the footer already existing; AddViews
			// creates the footer before AddScrollView, and if the margin were asked for earlier
			// the footer reference would be null.
			return LayoutUtils.TAB_BAR_H + mFooter_mc.BaseHeight;
		}


		/// <summary>
		/// The view's button callback re-checks the term before moving on, so a screen left open
		/// after the battle term ends shows the out-of-term alert instead of calling
		/// PushRaningViewController with the area Id.
		/// </summary>
		protected override DisplayObjectContainer CreateScrollContentView()
		{
			// ビューの生成
			var view = new CustomBattleBattleTermView(mBattleArea, () =>
			{
				// タームチェック
				if(ValidateTerm() == true)
				{
					// 戦闘画面へ遷移する
					PushRaningViewController(mBattleArea.Id);
				}
			});

			return view;
		}

		// ビューを破棄する
		protected override void RemoveViews()
		{
			// フッター破棄
			RemoveFooterView();

			// The footer lives directly in mView_mc, outside the scroll content, so it is
			// destroyed and detached here before the base removes the remaining views.
			base.RemoveViews();
		}


		// 表示処理開始
		private void StartAppearTask()
		{
			// 操作不能にする
			MainScene.Instance.Lock(true);


			// 既存の表示タスクを停止する
			StopAppearTask();


			// 表示タスクを登録する
			RunAppearTask(
				//----------------------------
				// リソースを読み込みする
				LoadSwfBundles(new string[][]{
					// 共通セレクトメニュー
					LinkageSWF.COMMON_SELECT_MENU,
					// カスタムバトル詳細
					LinkageSWF.CUSTOM_BATTLE_DETAIL,
				}),


				//----------------------------
				// 画面の生成
				Routine.Func(() =>
				{
					// 操作可能に戻す
					MainScene.Instance.Unlock();

					// ビューの生成
					AddViews();
				})
			);
		}


		//---------------------------------
		// ビュー表示

		// ビューの生成
		private void AddViews()
		{
			// ヘッダー生成
			AddHeaderView(mBattleArea);

			// フッターの追加
			AddFooterView();

			// スクロールビュー生成
			AddScrollView();
		}


		// フッタービューの追加
		private void AddFooterView()
		{
			// スタミナを取得
			int stamina = BattleAreaHelper.GetBattleStaminaNow(mBattleArea);

			// インスタンス化
			mFooter_mc = new BattleStartFooterView(DeckType.NORMAL,
			// 編成ボタン
			() =>
			{
				// 編成されたデッキ一覧へ遷移する
				PresentDeckListViewController(mBattleArea, null);
			},
			// 対戦ボタン
			() =>
			{
				// 戦闘開始
				StartBattle();
			},
			// SNS性格診断はなし
			false);

			// 表示コストボタン更新
			mFooter_mc.Update(stamina, 0);

			// フッター追加
			mView_mc.addChild(mFooter_mc);
		}


		// フッタービューの破棄
		private void RemoveFooterView()
		{
			// The null check lets RemoveFooterView run when no footer was built, for example when
			// views are removed before the appear task reached AddViews, and lets it run twice
			// without error.
			if(mFooter_mc != null)
			{
				// 破棄
				mFooter_mc.Destroy();

				// 表示から削除
				mView_mc.removeChild(mFooter_mc);

				// 参照を削除
				mFooter_mc = null;
			}
		}


		// バトル開始
		private void StartBattle()
		{
			// タームチェック
			if(ValidateTerm() == false)
			{
				// No stamina check happens out of term; ValidateTerm has already queued the alert
				// that returns to the custom battle top.
				return;
			}

			// バトルに参加できない理由をチェックしましょ
			CheckCanPlayBattle(BattleAreaHelper.GetBattleStaminaNow(mBattleArea),
			(BattleDisableReason newReason) =>
			{
				// バトルに参加可能か
				if (newReason == BattleDisableReason.OK)
				{
					// カスタムバトルの対戦準備情報モデル
					var info = new CustomBattleReadyInfoModel(mBattleArea);

					// 戦闘前準備処理を行う
					PvPReadyHelper.StartCustomBattle(info);
				}
				else
				{
					// No battle: the live socket is opened again, as a stamina recovery or box slot
					// purchase screen may have closed it (the other battle screens do the same)
					ConnectPvP();
				}
			});
		}


		// ターム内か確認
		private bool ValidateTerm()
		{
			// 現在時刻を取り直し
			mBattleArea.UpdateAll();

			// 戦闘期ですか？
			bool inTerm = mBattleArea.CurrentScheduleTerm == BattleScheduleTerm.BATTLE;

			// The alert does not block: ValidateTerm returns false at once while the alert stays
			// up, and only its button press pops back to the custom battle top.
			if( ! inTerm )
			{
				// アラートを表示
				Alert.Create(CameraHelper.AlertLayer, null, "這個大會不在戰鬥期間內。",
				(IAlert alert, int index) =>
				{
					// カスタムバトルトップへ戻る
					NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP);
				}, "關閉", "sfx_sys005");
			}

			// Because UpdateAll refreshes the area's current time first, the result reflects the
			// term at the moment of the check, not when the screen was opened.
			return inTerm;
		}
	}


	// カスタムバトル対戦種別メニュー画面のViewController
	public class CustomBattleBetTypeMenuViewController : RadioButtonMenuViewController
	{
		// 種別リスト
		private System.Array mList;


		/// <summary>
		/// 対戦種別
		/// </summary>
		public CustomBattleBetType ActiveType { get; private set; }


		// コンストラクタ.
		public CustomBattleBetTypeMenuViewController(
			DisplayObjectContainer container_mc, CustomBattleBetType activeType
		) : base(container_mc)
		{
			// タイトル
			this.Title = "對戰類型";

			// リスト
			mList = System.Enum.GetValues(typeof(CustomBattleBetType));

			// 選択中の種別
			this.ActiveType = activeType;

			// リストデータの生成
			this.SelectMenuInfoList = CreateList();

			// 完了ボタン
			this.FooterType = SelectMenuFooterType.COMPLETE;
		}


		//----------------------------------
		// イベントハンドラ等
		//----------------------------------

		//メニュー選択イベント
		protected override void OnSelectMenuCell( SelectMenuCell cell )
		{
			// Row order matches mList order, since CreateList walks mList from index 0, so the
			// cell index maps straight back to the enum value; the property is set before the base
			// call so anything the base triggers already sees the new type.
			this.ActiveType = (CustomBattleBetType)mList.GetValue(cell.Index);

			base.OnSelectMenuCell(cell);
		}


		// アイコンを生成する
		protected override DisplayObject CreateTitleIconAt(int index)
		{
			// Enum.GetValues yields the members sorted by their underlying value, the same order
			// CreateList used for the rows; any member without a case here gets a null icon.
			switch((CustomBattleBetType)mList.GetValue(index))
			{
				case CustomBattleBetType.UNKNOWN:
					return SelectMenuIconFactory.NA();

				case CustomBattleBetType.FREE:
					return SelectMenuIconFactory.Free();

				case CustomBattleBetType.COIN:
					return SelectMenuIconFactory.BattleCoin();

				default:
					return null;
			}
		}


		//リストデータの作成
		private List<ISelectMenuInfo> CreateList()
		{
			// One row per enum value, titled by GetTypeName and selected when it equals
			// ActiveType; if ActiveType matches no member, no row starts selected.
			var list = new List<ISelectMenuInfo>();

			// 種別毎
			for (int i = 0; i < mList.Length; i++)
			{
				// 種類
				var type = (CustomBattleBetType)mList.GetValue(i);

				// 種類名
				string title = type.GetTypeName();

				// 選ばれているか
				bool selected = (type == ActiveType);

				// データを追加
				var data = new RadioButtonInfo(title, selected);
				list.Add(data);
			}

			return list;
		}
	}


	// カスタムバトル人数選択メニュー
	public class CustomBattleCapacityMenuViewController : RadioButtonMenuViewController
	{
		// 人数リスト
		private int[] mList;


		/// <summary>
		/// 選択中の人数
		/// </summary>
		public int ActiveCapacity { get; private set; }


		// コンストラクタ.
		public CustomBattleCapacityMenuViewController(
			DisplayObjectContainer container_mc, int[] capacityList, int activeCapacity
		) : base(container_mc)
		{
			// タイトル
			this.Title = "最大參加人數";

			// リスト
			mList = capacityList;

			// 選択中の人数
			this.ActiveCapacity = activeCapacity;

			// リストデータの生成
			this.SelectMenuInfoList = CreateList();

			// 完了ボタン
			this.FooterType = SelectMenuFooterType.COMPLETE;
		}

		//----------------------------------
		// イベントハンドラ等
		//----------------------------------

		//メニュー選択イベント
		protected override void OnSelectMenuCell( SelectMenuCell cell )
		{
			// Indexes the caller's capacity array with the cell index, which lines up with the
			// rows CreateList built in the same order.
			this.ActiveCapacity = mList[cell.Index];

			base.OnSelectMenuCell(cell);
		}

		// アイコンを生成する
		protected override DisplayObject CreateTitleIconAt(int index)
		{
			// Every row gets the same people icon; the index is ignored.
			return SelectMenuIconFactory.People();
		}

		//リストデータの作成
		private List<ISelectMenuInfo> CreateList()
		{
			// Example: capacityList {2, 4, 8} with activeCapacity 4 gives rows "2", "4"
			// (selected), "8"; a value repeated in the list would mark each of its rows selected.
			var list = new List<ISelectMenuInfo>();

			// 人数毎
			for (int i = 0; i < mList.Length; i++)
			{
				// 種類名
				string title = mList[i].ToString();

				// 選ばれているか
				bool selected = (mList[i] == ActiveCapacity);

				// データを追加
				var data = new RadioButtonInfo(title, selected);
				list.Add(data);
			}

			return list;
		}
	}


	// カスタムバトル作成画面のViewController
	public class CustomBattleCreateViewController : AbstractCustomBattleViewController
	{
		// 作成時の入力情報
		private CustomBattleAreaInputModel mInput;
		// 訪問先情報
		private CustomBattleInfoModel mInfo;


		// 背景
		private PaperBackgroundView mPaperBg_mc;
		// 入力ビュー
		private CustomBattleCreateView mCreateView_mc;
		// フッター
		private CustomBattlePriceFooterView mFooter_mc;

		// 造る限制取得用のフィルターデータ
		private CustomBattleFilterInfoDeckMaster mDeckMasterFilterInfo;


		// コンストラクタ.
		public CustomBattleCreateViewController(DisplayObjectContainer container, CustomBattleInfoModel info) : base(container)
		{
			// The input model starts from the user's MaxCost, the FUN tag and the board ids
			// offered by mInfo. The deck-master filter is built once here from DECKMASTER_LIST,
			// and the same object is passed to every opening of the filter menu.
			this.Content = Content.CUSTOM_BATTLE_CREATE;

			// 訪問先情報
			mInfo = info;

			// 入力情報
			mInput = new CustomBattleAreaInputModel(UserManager.Instance.User.MaxCost, CustomBattleTagType.FUN, mInfo.BoardIdList);

			// 造る限制フィルターデータ
			mDeckMasterFilterInfo = new CustomBattleFilterInfoDeckMaster(CustomBattleAreaInputModel.DECKMASTER_LIST);
		}


		/// <summary>
		/// As in the other screens, the appear task must finish before the footer and input view
		/// exist.
		/// </summary>
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			// タスク開始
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


		protected override float GetScrollTopPadding()
		{
			return  base.GetScrollTopPadding() + 35f;
		}


		protected override float GetContentBottomMargin()
		{
			// Depends on mFooter_mc; AddViews calls AddFooter before AddScrollView, so the footer
			// is already present when the layout asks for this margin.
			return LayoutUtils.TAB_BAR_H + mFooter_mc.BaseHeight;
		}


		/// <summary>
		/// Each input row gets an opener or change callback, and then an Update call pushes the
		/// current mInput value into the view, so view and model start in step; the method also
		/// calls into mFooter_mc, so the footer must already exist.
		/// </summary>
		protected override DisplayObjectContainer CreateScrollContentView()
		{
			// ビューの生成
			mCreateView_mc = new CustomBattleCreateView();
			{
				// 対戦タイプ
				mCreateView_mc.AddBetTypeCallback((int betType) =>
				{
					// 対戦タイプを更新
					mInput.BetBattleCoin = betType;

					// 作るボタン更新
					mFooter_mc.UpdatePrice(betType);
				});
				// The bet-type callback's int is stored as BetBattleCoin and passed to the footer
				// as the price, so the tab value and the displayed coin price are the same number.
				mCreateView_mc.UpdateBetTypeTab(mInput.BetBattleCoin);
				mFooter_mc.UpdatePrice(mInput.BetBattleCoin);

				// カスタムバトル名
				mCreateView_mc.AddNameCallback((bool isValid) =>
				{
					// 作るボタンの状態
					mFooter_mc.ToDarken(!isValid);
				});
				// The create button starts darkened; only the name callback reporting isValid true
				// lightens it, and an invalid name darkens it again.
				mFooter_mc.ToDarken(true);

				// エントリー期間メニュー開く
				mCreateView_mc.AddEntryDurationCallback(PresentEntryDurationViewController);
				// The Present methods wired here write their result into mInput and call the
				// matching Update method, so a row changes only through that round trip.
				mCreateView_mc.UpdateEntryDuration(mInput.EntryDuration);

				// デッキコストメニューを開く
				mCreateView_mc.AddDeckCostCallback(PresentDeckCostViewController);
				mCreateView_mc.UpdateDeckCost(mInput.MaxDeckCost);

				// 造る限制
				mCreateView_mc.AddDeckTypeCallback(PresentDeckMasterViewController);
				mCreateView_mc.UpdateDeckType(mInput.DeckMasterList);

				// タグメニューを開く
				mCreateView_mc.AddTagCallback(PresentTagViewController);
				mCreateView_mc.UpdateTag(mInput.Tag);

				// ボードメニューを開く
				mCreateView_mc.AddBoardCellsCallback(PresentBoardModalViewController);
				// The board cells first show mInput.BoardIdList, which the constructor filled from
				// mInfo.BoardIdList.
				mCreateView_mc.UpdateBoardCells(mInput.BoardIdList);
			}

			return mCreateView_mc;
		}

		// スクロール位置が更新
		protected override void OnScroll( float scrollY )
		{
		}

		// ビューを破棄する
		protected override void RemoveViews()
		{
			// The paper background and the footer are both children of mView_mc, not of the scroll
			// content, so they are removed separately after the base has removed its views.
			base.RemoveViews();

			// 和紙破棄
			RemovePaparBg();

			// フッター破棄
			RemoveFooter();
		}

		// 表示処理開始
		private void StartAppearTask()
		{
			// 操作不能にする
			MainScene.Instance.Lock(true);


			// 既存の表示タスクを停止する
			StopAppearTask();


			// 表示タスクを登録する
			RunAppearTask(
				//----------------------------
				// リソースを読み込みする
				LoadSwfBundles(new string[][]{
					// 共通背景
					LinkageSWF.MENU,
					// カスタムバトル詳細
					LinkageSWF.CUSTOM_BATTLE_DETAIL,
					// 共通セレクトメニュー
					LinkageSWF.COMMON_SELECT_MENU,
				}),


				//----------------------------
				// 画面の生成
				Routine.Func(() =>
				{
					// 操作可能に戻す
					MainScene.Instance.Unlock();

					// ビューの生成
					AddViews();
				})
			);
		}


		//---------------------------------
		// ビュー表示

		// ビューの生成
		private void AddViews()
		{
			// フッター生成
			AddFooter();

			// スクロールビュー生成
			AddScrollView();

			// 和紙
			AddPaperBg();
		}


		// 和紙追加
		private void AddPaperBg()
		{
			// インスタンス化
			mPaperBg_mc = new PaperBackgroundView(LayoutUtils.STAGE_W, LayoutUtils.STAGE_H);

			// 表示に追加
			mView_mc.addChildAt(mPaperBg_mc, 0);
		}
		// 和紙破棄
		private void RemovePaparBg()
		{
			// Unlike the footer, the background gets no Destroy call; it is only detached and its
			// reference cleared, and the null check allows a call before AddPaperBg has run.
			if(mPaperBg_mc != null)
			{
				// 表示から破棄
				mView_mc.removeChild(mPaperBg_mc);

				// 参照を削除
				mPaperBg_mc = null;
			}
		}


		// フッター生成
		private void AddFooter()
		{
			// 破棄
			RemoveFooter();

			// 生成
			mFooter_mc = new CustomBattlePriceFooterView(ConfirmCreate);

			// 表示に追加
			mView_mc.addChild(mFooter_mc);
		}


		// フッター破棄
		private void RemoveFooter()
		{
			// AddFooter calls RemoveFooter first, so building the views a second time replaces the
			// footer instead of stacking a second one in mView_mc.
			if(mFooter_mc != null)
			{
				// 破棄
				mFooter_mc.Destroy();

				// 表示から削除
				mView_mc.removeChild(mFooter_mc);

				// 参照を削除
				mFooter_mc = null;
			}
		}


		// 生成確認
		private void ConfirmCreate()
		{
			// キーボードを閉じる
			mCreateView_mc.CloseActiveKeyboard();

			// UIの入力値を入力情報に追加
			mInput.Name = mCreateView_mc.Name;
			// Name, password and capacity are copied from the view only here. Until the create
			// button is pressed, edits to those fields live only in the view, unlike the
			// menu-driven fields that update mInput right away.
			mInput.Password = mCreateView_mc.Password;
			// GetInvalidReasons, checked against the user's current BattleCoin, returns null when
			// the input is acceptable. A non-null string is shown as the error alert, and Create
			// runs only after the positive button on the confirm alert.
			mInput.SetMaxCapacity(mCreateView_mc.Capacity);


			// 内容をチェックする
			string message = mInput.GetInvalidReasons(UserManager.Instance.User.BattleCoin);

			// 有効ですか？
			if (message == null)
			{
				// 確認アラート表示
				Alert.Create(CameraHelper.AlertLayer, "自訂大會設定", mInput.GetConfirmMessage(), null, null,
				(IAlert sender, int index) =>
				{
					// 「はい」が選択されていたか
					if (sender.IsSelectPositive)
					{
						// カスタムバトル作成処理
						Create();
					}
				}, "sfx_sys005");
			}
			else
			{
				// 内容に問題があるアラート表示
				Alert.Create(CameraHelper.AlertLayer, "設定錯誤", message, null, "關閉", "sfx_sys005");
			}
		}


		// エントリー期間メニュー表示
		private void PresentEntryDurationViewController()
		{
			// エントリー期間メニュー
			var controller = new CustomBattleEntryDurationMenuViewController(CameraHelper.ModalLayer, CustomBattleAreaInputModel.DURATIONS, mInput.EntryDuration);

			// 完了イベント登録
			controller.CompleteCallback = () =>
			{
				// 時間更新
				mInput.EntryDuration = controller.ActiveDuration;
				// The chosen duration goes to the model first and the row is refreshed from the
				// model, so the row always shows what mInput holds.
				mCreateView_mc.UpdateEntryDuration(mInput.EntryDuration);

				// 破棄
				controller.Destroy();
				// Clearing the captured variable drops the lambda's reference to the destroyed
				// menu once it has finished.
				controller = null;
			};

			// 表示
			controller.Appear(true);
		}

		// デッキコストメニュー表示
		private void PresentDeckCostViewController()
		{
			// デッキコストメニュー
			var controller = new CustomBattleDeckCostMenuViewController(CameraHelper.ModalLayer, CustomBattleAreaInputModel.COST_LIST, mInput.MaxDeckCost, CustomBattleAreaInputModel.LIMIT_COST);

			// 完了イベント登録
			controller.CompleteCallback = () =>
			{
				// コスト更新
				mInput.SetMaxDeckCost(controller.ActiveCost);
				// The cost goes through SetMaxDeckCost and the row then reads MaxDeckCost back, so
				// it displays whatever value the setter actually stored.
				mCreateView_mc.UpdateDeckCost(mInput.MaxDeckCost);

				// 破棄
				controller.Destroy();
				controller = null;
			};

			// 表示
			controller.Appear(true);
		}

		// デッキ種別メニュー表示
		private void PresentDeckMasterViewController()
		{
			// 種別指定メニュー
			var controller = new FilterViewController(CameraHelper.ModalLayer, "屬性限制", mDeckMasterFilterInfo);

			// 完了イベント登録
			controller.CompleteCallback = () =>
			{
				// 種別更新
				mInput.DeckMasterList = mDeckMasterFilterInfo.Filter();
				// Filter() is read from the shared filter object, and that same object is handed
				// to the next FilterViewController, so earlier choices appear again when the menu
				// reopens.
				mCreateView_mc.UpdateDeckType(mInput.DeckMasterList);

				// 破棄
				controller.Destroy();
				controller = null;
			};

			// 表示
			controller.Appear(true);
		}

		// カスタムバトルタグメニュー表示
		private void PresentTagViewController()
		{
			// カスタムバトルタグメニュー
			var controller = new CustomBattleTagMenuViewController(CameraHelper.ModalLayer, mInput.Tag, false);

			// 完了イベント登録
			controller.CompleteCallback = () =>
			{
				// タグ更新
				mInput.Tag = controller.ActiveTag;
				// The tag menu's ActiveTag replaces the model tag, and the row is redrawn from the
				// model value.
				mCreateView_mc.UpdateTag(mInput.Tag);

				// 破棄
				controller.Destroy();
				controller = null;
			};

			// 表示
			controller.Appear(true);
		}


		// モーダルのボード選択画面へ遷移する
		private void PresentBoardModalViewController()
		{
			// モーダル通知バーを生成
			var modal = new ModalNavigationController(CameraHelper.ModalLayer, true);

			// 表示
			modal.Appear(true);

			// ボード選択コントローラー
			SelectBoardsViewController controller = null;

			// ボード選択コントローラー
			controller = new SelectBoardsViewController(modal.ContentView, 3, mInput.BoardIdList, mInfo.BoardIdList,
			() =>
			{
				// ボードIDリストを更新
				mInput.BoardIdList = controller.GetSelectedBoardIdList();

				// ボード選択のセルを更新する
				mCreateView_mc.UpdateBoardCells(mInput.BoardIdList);


				// モーダル通知バーを解除
				modal.Disappear(true);

				// モーダル通知バーを破棄
				modal.Destroy();
				// The completion callback refers to controller, which is why it was declared as
				// null before construction. It stores the selected board ids, redraws the cells,
				// then hides and destroys the modal that hosts the selection screen.
				modal = null;
			});


			// 階層に登録
			modal.PushViewController(controller);
		}


		//---------------------------------
		// 生成コマンド
		//---------------------------------
		// 生成処理
		private void Create()
		{
			// 操作不能にする
			MainScene.Instance.Lock(true);


			// 通信APIを生成する
			var api = new CustomBattleCreateAPI(UserManager.Instance.Session);

			// 通信完了時のコールバックを登録
			api.RegisterCallback((AppAPI sender, ImmutableDistRewardsModel result) =>
			{
				// 操作可能に戻す
				MainScene.Instance.Unlock();


				// 新規対戦報酬情報を更新
				UserManager.Instance.MergeDistRewards(result, true);


				// カスタムバトルトップ画面に遷移
				NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP, Content.CUSTOM_BATTLE_ENTRY_TERM);
			},
			(AppAPI sender, APIError apiError) =>
			{
				// API通信エラー処理（失敗時は強制ログアウト）
				OnAPIError(apiError);
			});


			// 通信を開始する
			api.Send(mInput);
		}
	}


	// 最大総コスト選択メニュー
	public class CustomBattleDeckCostMenuViewController : RadioButtonMenuViewController
	{
		// 値リスト
		private int[] mList;

		// 制限値
		private int mLimitCost;

		/// <summary>
		/// 現在選択中のコスト
		/// </summary>
		public int ActiveCost { get; private set; }


		// コンストラクタ.
		public CustomBattleDeckCostMenuViewController(
			DisplayObjectContainer container_mc, int[] costList, int activeCost, int limitCost = -1
		) : base(container_mc)
		{
			// タイトル
			this.Title = "最大編組COST";

			// リスト
			mList = costList;

			// 現在選んでいるコスト
			this.ActiveCost = activeCost;

			// 制限値
			mLimitCost = limitCost;

			// リストデータの生成
			this.SelectMenuInfoList = CreateList();

			// 完了ボタン
			this.FooterType = SelectMenuFooterType.COMPLETE;
		}


		//----------------------------------
		// イベントハンドラ等
		//----------------------------------

		//メニュー選択イベント
		protected override void OnSelectMenuCell( SelectMenuCell cell )
		{
			// The cell index maps into the cost array in the same order CreateList used.
			this.ActiveCost = mList[cell.Index];

			base.OnSelectMenuCell(cell);
		}


		// アイコンを生成する
		protected override DisplayObject CreateTitleIconAt(int index)
		{
			// An entry equal to mLimitCost gets the NA icon; any other entry gets a cost icon for
			// its number. With the default limit of -1, no entry matches unless the list itself
			// contains -1.
			int cost = mList[index];

			// インスタンス化
			return (cost == mLimitCost) ? SelectMenuIconFactory.NA() : SelectMenuIconFactory.CostBy(cost);
		}


		//リストデータの作成
		private List<ISelectMenuInfo> CreateList()
		{
			// Example with costList {100, 150, 999} and limitCost 999: rows "100" and "150" show
			// their numbers and the 999 row shows the special no-limit title; a row is selected
			// when its value equals ActiveCost.
			var list = new List<ISelectMenuInfo>();

			// コスト毎
			for (int i = 0; i < mList.Length; i++)
			{
				// 種類名
				string title = (mList[i] == mLimitCost) ? "無指定" : mList[i].ToString();

				// 選ばれているか
				bool selected = (mList[i] == ActiveCost);

				// データを追加
				var data = new RadioButtonInfo(title, selected);
				list.Add(data);
			}

			return list;
		}
	}


	// カスタムバトル参加確認画面のViewController
	public class CustomBattleEntryDetailViewController : AbstractCustomBattleViewController
	{
		// フッター
		private CustomBattlePriceFooterView mFooter_mc;

		// カスタムバトル情報
		private CustomBattleAreaModel mBattleArea;
		// 自動対戦種別
		private BattleSearchType mSearchType;

		// Ticker情報
		private List<ITicker> mTickerList;


		// コンストラクタ.
		public CustomBattleEntryDetailViewController(DisplayObjectContainer container, CustomBattleAreaModel battleArea, BattleSearchType searchType) : base(container)
		{
			// Unlike the other screens here, this one sets its own Title in the constructor.
			this.Content = Content.CUSTOM_BATTLE_ENTRY_DETAIL;

			// タイトル
			this.Title = "大會詳細";


			// カスタムバトル情報
			mBattleArea = battleArea;

			// 自動対戦種別
			mSearchType = searchType;
		}


		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			// タスク開始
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


		protected override float GetContentBottomMargin()
		{
			// Like the other screens, this reads the footer's height, so the footer must be added
			// before the scroll view asks for the margin.
			return LayoutUtils.TAB_BAR_H + mFooter_mc.BaseHeight;
		}


		/// <summary>
		/// mTickerList is set only by RetrieveTickerUpdate's success callback, which comes before
		/// the view-building step in the appear task; the two button callbacks open the share modal
		/// and push the member list for this area.
		/// </summary>
		protected override DisplayObjectContainer CreateScrollContentView()
		{
			// ビューの生成
			var view = new CustomBattleEntryDetailView(mBattleArea,
			(UIButton sender) =>
			{
				// シェアモーダルを表示
				PresentShareModalViewController(mBattleArea);
			},
			(UIButton sender) =>
			{
				// メンバー一覧へ遷移する
				PushMemberListViewController(mBattleArea);
			});

			// ユーザー名の隣に表示するticker
			view.UpdateTicker(mTickerList);

			return view;
		}

		// ビューを破棄する
		protected override void RemoveViews()
		{
			// フッター破棄
			RemoveFooterView();

			base.RemoveViews();
		}


		// 表示処理開始
		private void StartAppearTask()
		{
			// 操作不能にする
			MainScene.Instance.Lock(true);


			// 既存の表示タスクを停止する
			StopAppearTask();


			// 表示タスクを登録する
			RunAppearTask(
				//----------------------------
				// リソースを読み込みする
				LoadSwfBundles(new string[][]{
					// 共通セレクトメニュー
					LinkageSWF.COMMON_SELECT_MENU,
					// カスタムバトル詳細
					LinkageSWF.CUSTOM_BATTLE_DETAIL,
				}),
				//----------------------------
				// Ticker情報の取得
				RetrieveTickerUpdate(),


				//----------------------------
				// 画面の生成
				Routine.Func(() =>
				{
					// 操作可能に戻す
					MainScene.Instance.Unlock();

					// ビューの生成
					AddViews();
				})
			);
		}


		// Ticker情報の取得
		private IEnumerator RetrieveTickerUpdate()
		{
			// The coroutine yields once per frame while waiting is true, and only the success
			// callback clears it. On an error, OnAPIError runs and waiting stays true, so the task
			// does not move on to building the view.
			bool waiting = true;

			// Ticker情報更新APIを生成する
			var api = new CustomBattleTickerUpdateAPI(UserManager.Instance.Session);

			// 通信完了時のコールバックを登録
			api.RegisterCallback((AppAPI sender, List<ITicker> list) =>
			{
				// 待機を解除
				waiting = false;

				// 退避する
				mTickerList = list;
			},
			(AppAPI sender, APIError apiError) =>
			{
				// API通信エラー処理（失敗時は強制ログアウト）
				OnAPIError(apiError, true);
			});


			// 通信を開始する
			api.Send(mBattleArea.Id);


			// 待機が解除されるまで回帰
			while(waiting){ yield return null; }
		}


		//---------------------------------
		// ビュー表示

		// ビューの生成
		private void AddViews()
		{
			// ヘッダー生成
			AddHeaderView(mBattleArea);

			// フッターの追加
			AddFooterView();

			// スクロールビュー生成
			AddScrollView();
		}


		// フッタービューの追加
		private void AddFooterView()
		{
			// Pressing the footer asks for a password first when the area has one; otherwise it
			// goes straight to the join confirmation with a null password.
			mFooter_mc = new CustomBattlePriceFooterView(() =>
			{
				// パスワードがあるか
				if(mBattleArea.ExistsPassword)
				{
					// パスワード入力アラート
					ShowInputPasswordAlert(AlertDefinition.Message.BATTLE_PASSWORD_INPUT);
				}
				else
				{
					// 参加確認アラート表示
					ShowConfirmJoinAlert(null);
				}
			});

			// The footer shows the join label, the area's BetBattleCoin as the entry price, and a
			// lock icon when the area is password-protected.
			mFooter_mc.UpdateTextType(CustomBattlePriceFooterView.TextType.JOIN);
			mFooter_mc.UpdatePrice(mBattleArea.BetBattleCoin);
			mFooter_mc.UpdateLockIcon(mBattleArea.ExistsPassword);

			// フッター追加
			mView_mc.addChild(mFooter_mc);
		}


		// フッタービューの破棄
		private void RemoveFooterView()
		{
			// The null check lets this run when the footer was never built or was already removed.
			if(mFooter_mc != null)
			{
				// 破棄
				mFooter_mc.Destroy();

				// 表示から削除
				mView_mc.removeChild(mFooter_mc);

				// 参照を削除
				mFooter_mc = null;
			}
		}


		// パスワード入力アラート表示
		private void ShowInputPasswordAlert(AlertDefinition.Message messageType)
		{
			// A positive answer reads the typed password from the InputPasswordAlert and passes it
			// to the join confirmation; a negative answer closes without joining.
			AlertsFactory.CreateInputPasswordAlert(
				CameraHelper.AlertLayer, messageType,
				(IAlert sender, int index) =>
				{
					// 「はい」選択時
					if(sender.IsSelectPositive)
					{
						string password = (sender as InputPasswordAlert).Password;

						// 対戦確認メッセージ表示
						ShowConfirmJoinAlert(password);
					}
				}
			);
		}


		// 参加確認アラート表示
		private void ShowConfirmJoinAlert(string password)
		{
			// The confirmation shows the area name and its coin stake; a positive answer calls
			// Join with the password collected earlier, or with null for an open area.
			AlertsFactory.CreateBattleJoin(
				CameraHelper.AlertLayer, mBattleArea.Name, mBattleArea.BetBattleCoin,
				(IAlert sender, int index) =>
				{
					// 参加
					if(sender.IsSelectPositive)
					{
						// Join locks input; it is unlocked by OnJoinSuccess, by the
						// invalid-password branch of OnJoinError, or through OnAPIError's
						// handling.
						Join(password);
					}
				}
			);
		}


		// カスタムバトル参加処理
		private void Join(string password)
		{
			// 操作不能にする
			MainScene.Instance.Lock(true);


			// 通信APIを生成する
			var api = new CustomBattleJoinAPI(UserManager.Instance.Session);

			// 通信完了時のコールバックを登録
			api.RegisterCallback(
				// 成功時
				(AppAPI sender, ImmutableDistRewardsModel reward) =>
				{
					OnJoinSuccess(reward);
				}
				// 失敗時
				, (AppAPI sender, APIError apiError) =>
				{
					// OnJoinError handles a wrong password itself: it stops the appear task,
					// unlocks input and shows the retry password alert, so the user can try again
					// without leaving. Any other status goes to OnAPIError with a follow-up
					// callback.
					OnJoinError(apiError);
				}
			);

			// 通信を開始する
			api.Send(mBattleArea.Id, password, mSearchType);
		}


		// 参加成功時
		private void OnJoinSuccess(ImmutableDistRewardsModel reward)
		{
			// 操作可能に戻す
			MainScene.Instance.Unlock();


			// 新規対戦報酬情報を更新
			UserManager.Instance.MergeDistRewards(reward, true);


			// カスタムバトルトップ画面に遷移
			NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP, Content.CUSTOM_BATTLE_ENTRY_TERM);
		}


		// 参加エラー時
		private void OnJoinError(APIError apiError)
		{
			// エラーの種類
			var apiState = apiError.Status;


			// パスワード無効時
			if(apiState == APIStatus.ERRORS_CUSTOMBATTLE_INVALIDPASSWORD)
			{
				// 通信タスク停止
				StopAppearTask();

				// 操作可能に戻す
				MainScene.Instance.Unlock();

				// パスワード入力アラート
				ShowInputPasswordAlert(AlertDefinition.Message.BATTLE_PASSWORD_RETRY);
			}
			// その他のエラー
			else
			{
				// API通信エラー処理（失敗時は強制ログアウト）
				OnAPIError(apiError, false, () =>
				{
					// This runs as OnAPIError's follow-up, after its own error handling, and picks
					// where to navigate based on the status saved before the call.
					switch(apiState)
					{
						// 参加される前に対戦期を抜ける場合、募集はすでにキャンセルされる又は定員以上になっている場合
						case APIStatus.ERRORS_CUSTOMBATTLE_ENTRYOUTOFSCHEDULE:
						// An entry that is out of schedule, already cancelled or already full pops
						// back one screen, to whichever screen pushed this detail.
						case APIStatus.ERRORS_CUSTOMBATTLE_ALREADYCANCELED:
						case APIStatus.ERRORS_CUSTOMBATTLE_ALREADYFULL:
							NavigationController.PopViewController();
							break;

						// 他のエラーの場合カスタムバトルトップ画面に遷移
						case APIStatus.ERRORS_CUSTOMBATTLE_CANNOTJOIN:
						// Being unable to join, having already joined, or being short of battle
						// coin returns to the custom battle top.
						case APIStatus.ERRORS_CUSTOMBATTLE_ALREADYJOIN:
						case APIStatus.ERRORS_CONSUMEBATTLECOIN_SHORTAGEBATTLECOIN:
							NavigationController.PopToViewController(Content.CUSTOM_BATTLE_TOP);
							break;

						// Any other status leaves the user on this screen.
						default:
							break;
					}
				});
			}
		}
	}
}
