/*
 * Base class for the stock deck screens. It holds the deck validator, the deck that a stock deck
 * would be loaded into, and a once-only dismiss delegate. It provides alert-then-API flows for
 * rename, comment change, removal, favorite toggling and applying a stock deck. Each API flow
 * locks MainScene before sending and unlocks in its callbacks. Successful removal and favorite
 * calls push the new StockDeckStatus into the validator, when there is one. Dismiss passes the
 * stock deck to load, or null, to the delegate, and later calls do nothing.
 */
using System;
using System.Linq;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Events;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using TouchScript;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Assets;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public abstract class StockDeckBaseViewController : AppViewController
	{
		#region Variables

		/// <summary>
		/// 画面を破棄する直前に実行されます。
		/// </summary>
		protected Action<StockDeckModel> mDismissCallback;

		/// <summary>
		/// デッキの検証に使用する<see cref="DeckValidator"/>。
		/// </summary>
		protected DeckValidator mDeckValidator;

		/// <summary>
		/// 対象のデッキ。
		/// </summary>
		protected ICardDeck mTargetCardDeck;
		#endregion

		#region Constructors

		/// <summary>
		/// 新しく<see cref="StockDeckBaseViewController"/>のインスタンスを初期化します。
		/// </summary>
		/// <param name="container">表示コンテナ。</param>
		/// <param name="deckValidator">読込み時の検証用オブジェクト。</param>
		/// <param name="targetCardDeck">読込先のデッキ。</param>
		/// <param name="dismissCallback">画面を破棄する直前のデリゲート。</param>
		public StockDeckBaseViewController(DisplayObjectContainer container, DeckValidator deckValidator, ICardDeck targetCardDeck, Action<StockDeckModel> dismissCallback)
			: base(container)
		{
			this.Title = "編組倉庫";
			this.mDeckValidator = deckValidator;
			this.mTargetCardDeck = targetCardDeck;
			this.mDismissCallback = dismissCallback;
		}

		#endregion

		#region Virtual Methods
		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			return NavigationBarStyle.BROWN;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.STOCKDECK;
		}

		public override bool PreferredNavigationBarShadowHidden()
		{
			return true;
		}

		public override string PreferredNavigationBarSubTitle()
		{
			return null;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			// Clearing the delegate here makes any Dismiss that arrives after Destroy, such as
			// from a late alert, a no-op.
			this.mDismissCallback = null;

			//----------------
			base.Destroy();
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// 画面を破棄します。
		/// </summary>
		/// <param name="targetReadStockDeck">読み込まれる倉庫編成, nullの場合は読込まれなかったことになってしまいます</param>
		protected void Dismiss(StockDeckModel targetReadStockDeck = null)
		{
			// The delegate is cleared after its first call. A second Dismiss cannot report another
			// deck. A null argument tells the receiver that nothing was loaded.
			if (this.mDismissCallback != null)
			{
				this.mDismissCallback(targetReadStockDeck);
				this.mDismissCallback = null;
			}
		}

		/// <summary>
		/// コメント編集のアラートを表示します。
		/// </summary>
		protected void ShowChangeDeckCommentAlert(StockDeckModel deck, Action<bool> resultCallback)
		{
			// The variable is declared before it is assigned so the lambda can read alert.Comment.
			// The lambda runs only after the factory has returned.
			InputCommentAlert alert = null;
			//----------------
			alert = AlertsFactory.CreateStockDeckChangeComment(CameraHelper.AlertLayer,
				(sender, index) =>
				{
					// On a negative choice nothing happens. resultCallback is not invoked at all,
					// so callers get no result when the user cancels.
					if (alert.IsSelectPositive)
					{
						this.ChangeDeckComment(deck, alert.Comment, resultCallback);
					}
				}
			);
		}

		/// <summary>
		/// デッキ名を変更するためのメッセージを表示します。
		/// </summary>
		/// <param name="deck">変更対象のデッキ。</param>
		/// <param name="resultCallback">結果を通知する<see cref="Action"/>。</param>
		protected void ShowChangeDeckNameAlert(StockDeckModel deck, Action<bool> resultCallback)
		{
			InputDeckNameAlert alert = null;
			//----------------
			alert = AlertsFactory.CreateChangeDeckName(CameraHelper.AlertLayer, deck.DeckName,
				(sender, index) =>
				{
					// Like the comment alert, a cancel leaves resultCallback uncalled. The new
					// name is read from the alert after the user confirms.
					if (sender.IsSelectPositive)
					{
						this.ChangeDeckName(deck, alert.DeckName, resultCallback);
					}
				}
			);
		}

		/// <summary>
		/// APIエラー時に呼ばれます。
		/// </summary>
		/// <param name="apiError">エラー。</param>
		/// <param name="isDismiss">true の場合はアラートを閉じた後に画面を破棄し、false の場合は破棄しません。</param>
		protected void OnAPIError(APIError apiError, bool isDismiss = false)
		{
			// Each API flow here locks MainScene before sending, so the error path must release
			// it. StopAppearTask also halts an appear sequence that is waiting on the failed
			// request.
			MainScene.Instance.Unlock();
			this.StopAppearTask();

			AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError,
				(alert, index) =>
				{
					// Every call in this class and its subclass uses the default false, so the
					// screen stays open after the error alert.
					if (isDismiss)
					{
						this.Dismiss();
					}
				},
				"關閉");
		}

		/// <summary>
		/// 編組削除の確認アラートを表示します。
		/// </summary>
		/// <param name="deck">削除対象の倉庫編成。</param>
		/// <param name="successCallback">削除成功時のコールバック。</param>
		protected void ShowConfirmRemoveStockDeckAlert(StockDeckModel deck, Action successCallback)
		{
			Alert.Create(CameraHelper.AlertLayer, "編組刪除", "確定要刪除這個編組嗎？", "是", "否",
				(alert, index) =>
				{
					if (alert.IsSelectPositive)
					{
						this.RemoveStockDeck(deck, successCallback);
					}
				},
				"sfx_sys005");
		}

		/// <summary>
		/// 編組削除が完了したアラートを表示します。
		/// </summary>
		/// <param name="deck">削除された倉庫編成。</param>
		/// <param name="successCallback">アラートを閉じる時のコールバック。</param>
		protected void ShowCompleteRemoveStockDeckAlert(StockDeckModel deck, Action successCallback)
		{
			Alert.Create(CameraHelper.AlertLayer, "編組刪除", "已成功刪除編組。",
				(alert, index) =>
				{
					// Not null-checked, so callers must pass a delegate. It runs only when the
					// user closes the completion alert, so any navigation after removal waits for
					// that tap.
					successCallback();
				},
				"關閉",
				"sfx_sys005");
		}

		/// <summary>
		/// 倉庫編成削除 API の結果を処理します。
		/// </summary>
		/// <param name="stockDeck">倉庫編成。</param>
		/// <param name="successCallback">成功時の遷移後処理。</param>
		protected void RemoveStockDeck(StockDeckModel stockDeck, Action successCallback)
		{
			// Locked until either callback fires. Both paths unlock, the error path through
			// OnAPIError as well.
			MainScene.Instance.Lock(true);
			ImmutableSessionModel session = UserManager.Instance.Session;

			StockDeckRemoveAPI api = new StockDeckRemoveAPI(session);
			api.RegisterCallback((sender, deck, newStockDeckStatus) =>
			{
				MainScene.Instance.Unlock();

				// Alert: 削除完了
				this.ShowCompleteRemoveStockDeckAlert(deck, successCallback);

				// **********
				// 倉庫編成適用状態の変更通知
				// **********
				if (this.mDeckValidator != null)
				{
					// The validator is optional here. Without one, the new status is simply
					// dropped.
					this.mDeckValidator.StockDeckStatus = newStockDeckStatus;
				}

			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				this.OnAPIError(apiError);
			});
			api.Send(stockDeck);
		}

		/// <summary>
		/// Makes sure the stock deck has cards, fetching its detail if needed, and then chooses
		/// among three outcomes. These are a removal prompt, loading the deck directly, or a
		/// confirmation before replacing the target deck. Loading is reported through
		/// Dismiss(stockDeck), and removal through removedCallback.
		/// </summary>
		protected void ShowApplyStockDeckAlert(StockDeckModel stockDeck, Action removedCallback)
		{
			this.RetrieveStockDeckDetailIfRequired(stockDeck, (detailStockDeck) =>
			{
				// mDeckValidator is used without a null check here, so this flow requires one.
				List<string> cardNameList = this.mDeckValidator.GetNotExistCardNames(stockDeck.ToList());

				// 全部NGは削除を促す
				if (cardNameList.Count == 16)
				{
					AlertsFactory.CreateStockDeckRemove(CameraHelper.AlertLayer,
					(sender, index) =>
					{
						if (sender.IsSelectPositive)
						{
							this.RemoveStockDeck(stockDeck, removedCallback);
						}
					});
				}
				// 戦闘前の編成が未設定の場合
				else if (this.mTargetCardDeck.IsEmpty())
				{
					this.Dismiss(stockDeck);
				}
				// 戦闘前の編成を変更する場合
				else
				{
					AlertsFactory.CreateStockDeckRead(CameraHelper.AlertLayer, DeckHelper.GetDeckTypeName(this.mTargetCardDeck.Type), this.mTargetCardDeck.DeckName, stockDeck.DeckName,
					(sender, index) =>
					{
						if (sender.IsSelectPositive)
						{
							// Cancelling this confirmation leaves the screen open and reports
							// nothing.
							this.Dismiss(stockDeck);
						}
					});
				}
			});
		}

		protected void SwitchFavoriteStockDeck(StockDeckModel stockDeck, Action successCallback)
		{
			MainScene.Instance.Lock(true);
			ImmutableSessionModel session = UserManager.Instance.Session;

			StockDeckFavoriteAPI api = new StockDeckFavoriteAPI(session);
			api.RegisterCallback((sender, changedStockDeck, newStockDeckStatus) =>
			{
				MainScene.Instance.Unlock();
				// **********
				// 倉庫編成適用状態の変更通知
				// **********
				if (this.mDeckValidator != null)
				{
					this.mDeckValidator.StockDeckStatus = newStockDeckStatus;
				}
				// Unlike the completion alert in the removal flow, this success callback is
				// optional.
				if (successCallback != null) successCallback();
			}, (sender, apiError) =>
			{
				// No Unlock here, because OnAPIError performs it.
				this.OnAPIError(apiError);
			});
			// Sends the opposite of the current flag. A deck with Favorite true is sent with
			// false.
			api.Send(stockDeck, !stockDeck.Favorite);
		}

		/// <summary>
		/// A deck that already holds cards is passed straight through, with no lock and no request.
		/// Otherwise the screen is locked, the detail is fetched and the response is passed on. On
		/// failure successCallback is never called.
		/// </summary>
		private void RetrieveStockDeckDetailIfRequired(StockDeckModel stockDeck, Action<StockDeckModel> successCallback)
		{
			if (stockDeck.Count > 0)
			{
				successCallback(stockDeck);
				return;
			}

			MainScene.Instance.Lock(true);
			StockDeckDetailAPI api = new StockDeckDetailAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, stockDeckDetail) =>
			{
				MainScene.Instance.Unlock();
				successCallback(stockDeckDetail);
			}, (sender, apiError) =>
			{
				this.OnAPIError(apiError);
			});
			api.Send(stockDeck);
		}

		/// <summary>
		/// デッキ名を変更し、必要であれば Web API を呼び出します。
		/// </summary>
		/// <param name="deck">デッキ名を変更するデッキ</param>
		/// <param name="newDeckName">変更したデッキ名。</param>
		/// <param name="resultCallback">結果を通知する<see cref="Action"/>。</param>
		private void ChangeDeckName(StockDeckModel deck, string newDeckName, Action<bool> resultCallback)
		{
			MainScene.Instance.Lock(true);

			StockDeckChangeNameAPI api = new StockDeckChangeNameAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, stockDeck) =>
			{
				MainScene.Instance.Unlock();
				// true reports that the server accepted the name. The caller then refreshes its
				// view.
				resultCallback(true);
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				// resultCallback(false) fires only after the user closes the error alert. This
				// path does not use OnAPIError, so the appear sequence is not stopped and the
				// screen is not dismissed.
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError,
					(alert, index) =>
					{
						resultCallback(false);
					},
					"關閉");
			});
			api.Send(deck, newDeckName);
		}
		/// <summary>
		/// デッキコメントを変更し、必要であれば Web API を呼び出します。
		/// </summary>
		/// <param name="deck">デッキコメントを変更するデッキ</param>
		/// <param name="newDeckComment">変更したデッキコメント。</param>
		/// <param name="resultCallback">結果を通知する<see cref="Action"/>。</param>
		private void ChangeDeckComment(StockDeckModel deck, string newDeckComment, Action<bool> resultCallback)
		{
			MainScene.Instance.Lock(true);

			// Same lock, send, unlock and report pattern as ChangeDeckName, carrying the comment
			// instead of the name.
			StockDeckChangeCommentAPI api = new StockDeckChangeCommentAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, stockDeck) =>
			{
				MainScene.Instance.Unlock();
				resultCallback(true);
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError,
					(alert, index) =>
					{
						resultCallback(false);
					},
					"關閉");
			});
			api.Send(deck, newDeckComment);
		}
		#endregion
	}
}
