/*
 * Shows one stock deck with favorite, trash and load buttons. Appear starts a sequence that loads
 * the DECK SWF bundle and fetches the deck detail when the deck has no cards. It then unlocks the
 * scene, builds the views and refreshes them. Disappear stops that sequence and tears down the
 * views and any open deck menu. Button handlers use the base class flows. After removal it runs
 * mRemoveCallback and pops back one screen. After a favorite toggle or rename it refreshes through
 * OnUpdateStockDeck, which needs the views to exist.
 */
using System;
using System.Collections;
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
	public class StockDeckDetailViewController : StockDeckBaseViewController
	{
		#region Variables

		/// <summary>
		/// 入力対象となる倉庫編成。
		/// </summary>
		private StockDeckModel mStockDeck;

		/// <summary>
		/// デッキビュー。
		/// </summary>
		private StockDeckView mStockDeckView_mc;

		/// <summary>
		/// ボタン領域。
		/// </summary>
		private MovieClip mButtons_mc;
		/// <summary>
		/// Kept apart from its button so OnUpdateStockDeck can switch its frame to show the
		/// favorite state.
		/// </summary>
		private MovieClip mFavorite_mc;
		private UIShiftDownButton mFavorite_btn;
		private UIShiftDownButton mTrash_btn;
		private UIShiftDownButton mLoad_btn;

		/// <summary>
		/// 倉庫編成削除時に呼ばれます。
		/// </summary>
		private Action mRemoveCallback;

		/// <summary>
		/// デッキのメニューを表示するビューコントローラー。
		/// </summary>
		private DeckMenuViewController mDeckMenuViewController;
		#endregion

		#region Constructors

		/// <summary>
		/// 新しく<see cref="StockDeckDetailViewController"/>のインスタンスを初期化します。
		/// </summary>
		/// <param name="container">親にしたい<see cref="DisplayObjectContainer"/>。</param>
		/// <param name="deckValidator">読込み時の検証用オブジェクト。</param>
		/// <param name="targetCardDeck">読込先のデッキ。</param>
		/// <param name="stockDeck">読込対象の倉庫編成。</param>
		/// <param name="removeCallback">倉庫編成削除時のデリゲート。</param>
		/// <param name="dismissCallback">画面を破棄する直前のデリゲート。</param>
		public StockDeckDetailViewController(DisplayObjectContainer container, DeckValidator deckValidator, ICardDeck targetCardDeck, StockDeckModel stockDeck, Action removeCallback, Action<StockDeckModel> dismissCallback)
			: base(container, deckValidator, targetCardDeck, dismissCallback)
		{
			this.Content = Content.STOCK_DECK_DETAIL;
			this.Title = "編組倉庫";
			this.mRemoveCallback = removeCallback;
			this.mStockDeck = stockDeck;
		}

		#endregion

		#region Virtual Methods

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			// Starts only after base.Appear. The sequence locks the scene until the views are
			// built.
			this.StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			// Stops the sequence first, so its final step cannot add views to a screen that has
			// already disappeared.
			this.StopAppearTask();

			this.RemoveViews();

			base.Disappear(animated);
		}

		public override void Destroy()
		{
			this.mStockDeck = null;
			this.mRemoveCallback = null;

			//----------------
			base.Destroy();
		}

		#endregion

		#region Tasks

		/// <summary>
		/// 倉庫編成詳細を読み込み、成功後に再表示処理を開始します。
		/// </summary>
		private void StartAppearTask()
		{
			MainScene.Instance.Lock(true);
			// Stopping any earlier run keeps two sequences from building views twice on a repeated
			// Appear.
			this.StopAppearTask();

			this.RunAppearTask(new IEnumerator[]
			{
				this.LoadSwfBundles(LinkageSWF.DECK),
				this.RetrieveStockDeckDetail(),
				Routine.Func(()=>
				{
					// Unlock, AddViews and then OnUpdateStockDeck must stay in this order.
					// OnUpdateStockDeck reads mFavorite_mc and mStockDeckView_mc, which AddViews
					// creates.
					MainScene.Instance.Unlock();
					this.AddViews();
					this.OnUpdateStockDeck();
				})
			});
		}

		/// <summary>
		/// 倉庫編成詳細を取得し、UI を現在の最新状態に更新します。
		/// </summary>
		/// <returns>終了を待つ IEnumerator。</returns>
		private IEnumerator RetrieveStockDeckDetail()
		{
			// A deck that already has cards needs no request, and the sequence moves on at once.
			if (this.mStockDeck.Count > 0)
			{
				yield break;
			}

			bool waiting = true;

			ImmutableSessionModel session = UserManager.Instance.Session;
			StockDeckDetailAPI api = new StockDeckDetailAPI(session);
			api.RegisterCallback((sender, stockDeck) =>
			{
				// Only success clears the flag. On failure the loop below keeps waiting, and it
				// ends because OnAPIError calls StopAppearTask.
				waiting = false;
			}, (sender, apiError) =>
			{
				this.OnAPIError(apiError);
			});
			api.Send(this.mStockDeck);

			while (waiting)
			{
				yield return null;
			}
		}
		#endregion

		/// <summary>
		/// View を追加します。
		/// </summary>
		private void AddViews()
		{
			this.AddDeckView();
			this.AddButtons();
		}

		/// <summary>
		/// View を削除します。
		/// </summary>
		private void RemoveViews()
		{
			// The menu is closed first so it is not left on the modal layer after the views go
			// away.
			this.DestroyDeckMenuViewController();

			this.RemoveDeckView();
			this.RemoveButtons();
		}

		/// <summary>
		/// デッキビューを追加します。
		/// </summary>
		private void AddDeckView()
		{
			this.mStockDeckView_mc = new StockDeckView(
				(sender) =>
				{
					this.ShowChangeDeckNameAlert();
				},
				(sender) =>
				{
					this.PresentDeckMenuViewController();
				},
				(sender, selectedCard, isLongTouch) =>
				{
					// The index is looked up by UqId in mStockDeck, so the card passed on comes
					// from the model rather than the view's instance.
					int cardIndex = this.mStockDeck.SearchIndexByUqId(selectedCard.UqId);
					// コピーを渡す
					MutableCardModel card = this.mStockDeck[cardIndex].CopyAsMutableCardModel();
					this.PresentOthersCardDetail(card, null);
				},
				(sender) => { },
				(sender) => { });

			this.mView_mc.addChild(this.mStockDeckView_mc);

			// サイズ調整
			Rect contentRect = LayoutUtils.CalculateContentRect(LayoutUtils.NAV_BAR_H, LayoutUtils.FOOTER_CLOSE_H);
			this.mStockDeckView_mc.ContainInRect(contentRect, 145);
		}

		/// <summary>
		/// デッキビューを削除します。
		/// </summary>
		private void RemoveDeckView()
		{
			if (this.mStockDeckView_mc != null)
			{
				// The null check lets RemoveViews run when Disappear comes before the appear
				// sequence has built anything.
				this.mStockDeckView_mc.Destroy();
				this.mView_mc.removeChild(this.mStockDeckView_mc);
				this.mStockDeckView_mc = null;
			}
		}

		/// <summary>
		/// ボタン領域を追加します。
		/// </summary>
		private void AddButtons()
		{
			this.mButtons_mc = LinkageSWF.CreateMovieClip(LinkageSWF.STOCKDECK, "StockDeckDetailButtons");
			this.mView_mc.addChild(this.mButtons_mc);
			// The buttons take the deck view's scale so both stay aligned.
			float scaleFactor = this.mStockDeckView_mc.scaleX;

			this.mButtons_mc.x = this.mStockDeckView_mc.x;
			// Example: deck view y 100, height 500 and scale 0.8 give 100 + 500 − 25 × 0.8 = 580.
			this.mButtons_mc.y = this.mStockDeckView_mc.y + this.mStockDeckView_mc.height - 25 * scaleFactor;
			this.mButtons_mc.scaleX = this.mButtons_mc.scaleY = scaleFactor;

			// ボタンの作成
			this.mFavorite_mc = this.mButtons_mc.getChildByName<MovieClip>("fav_btn");
			this.mFavorite_btn = new UIShiftDownButton(this.mFavorite_mc, (sender) =>
			{
				this.SwitchFavorite();
			});

			MovieClip trashButton_mc = this.mButtons_mc.getChildByName<MovieClip>("trash_btn");
			this.mTrash_btn = new UIShiftDownButton(trashButton_mc, (sender) =>
			{
				this.StartRemoveStockDeck();
			});

			MovieClip applyButton_mc = this.mButtons_mc.getChildByName<MovieClip>("load_btn");
			this.mLoad_btn = new UIShiftDownButton(applyButton_mc, (sender) =>
			{
				this.StartApplyStockDeck();
			});
			// The button is hidden when there is no target deck. ShowApplyStockDeckAlert calls
			// mTargetCardDeck.IsEmpty, which needs a deck.
			this.mLoad_btn.Visible = this.mTargetCardDeck != null;
		}

		/// <summary>
		/// 編組読込を開始します。
		/// </summary>
		private void StartApplyStockDeck()
		{
			this.ShowApplyStockDeckAlert(this.mStockDeck, () =>
			{
				this.OnRemovedStockDeck();
			});
		}

		/// <summary>
		/// 編組削除を開始します。
		/// </summary>
		private void StartRemoveStockDeck()
		{
			this.ShowConfirmRemoveStockDeckAlert(this.mStockDeck, () =>
			{
				this.OnRemovedStockDeck();
			});
		}

		/// <summary>
		/// 削除完了時に呼ばれます。
		/// </summary>
		private void OnRemovedStockDeck()
		{
			// The callback is optional. The pop happens either way.
			if (this.mRemoveCallback != null)
			{
				this.mRemoveCallback();
			}
			// 削除後は１枚前の画面に戻して終了
			this.NavigationController.PopViewController();
		}

		/// <summary>
		/// お気に入り処理.
		/// </summary>
		private void SwitchFavorite()
		{
			this.SwitchFavoriteStockDeck(this.mStockDeck, () =>
			{
				// The callback runs only after the API succeeds, so the star frame changes only
				// once the server has confirmed.
				this.OnUpdateStockDeck();
			});

		}

		/// <summary>
		/// ボタン領域を削除します。
		/// </summary>
		private void RemoveButtons()
		{
			// Each part is checked separately, so teardown works after a partial build or a
			// repeated RemoveViews.
			if (this.mButtons_mc != null)
			{
				this.mView_mc.removeChild(this.mButtons_mc);
				this.mButtons_mc = null;
			}

			if (this.mFavorite_btn != null)
			{
				this.mFavorite_btn.Destroy();
				this.mFavorite_btn = null;
				this.mFavorite_mc = null;
			}

			if (this.mTrash_btn != null)
			{
				this.mTrash_btn.Destroy();
				this.mTrash_btn = null;
			}

			if (this.mLoad_btn != null)
			{
				this.mLoad_btn.Destroy();
				this.mLoad_btn = null;
			}
		}

		/// <summary>
		/// 倉庫編成が変更されたとき、UI に反映します。
		/// </summary>
		private void OnUpdateStockDeck()
		{
			// Frame 2 is shown for a favorite deck and frame 1 otherwise.
			this.mFavorite_mc.gotoAndStop(this.mStockDeck.Favorite ? 2 : 1);
			this.mStockDeckView_mc.Update(this.mStockDeck);
		}

		#region Deck Menu

		/// <summary>
		/// デッキメニューを開きます。
		/// </summary>
		private void PresentDeckMenuViewController()
		{
			this.mDeckMenuViewController = new DeckMenuViewController(CameraHelper.ModalLayer, this.mStockDeck);
			this.mDeckMenuViewController.Appear(true);
			// The callbacks are attached after Appear(true). The menu cannot report a selection
			// before they exist.
			this.mDeckMenuViewController.SelectMenuCellCallback = (index, selectedInfo) =>
			{
				this.SelectDeckMenuCell(selectedInfo);
			};
			this.mDeckMenuViewController.CloseCallback = () =>
			{
				this.DestroyDeckMenuViewController();
			};
		}

		/// <summary>
		/// デッキのメニューでタップされたときの処理を行います。
		/// </summary>
		/// <param name="info">タップされたセルの情報を保持するオブジェクト。</param>
		private void SelectDeckMenuCell(ISelectMenuInfo info)
		{
			switch (info.DestinationContent)
			{
				case Content.DECK_CHANGE_NAME:
					this.ShowChangeDeckNameAlert();
					break;
			}

			// Runs for every selection, including contents the switch does not handle, so the menu
			// always closes after a tap.
			this.DestroyDeckMenuViewController();
		}

		/// <summary>
		/// デッキのメニューを破棄します。
		/// </summary>
		private void DestroyDeckMenuViewController()
		{
			if (this.mDeckMenuViewController != null)
			{
				// Disappear runs before Destroy, and the field is cleared so a second call does
				// nothing.
				this.mDeckMenuViewController.Disappear(true);
				this.mDeckMenuViewController.Destroy();
				this.mDeckMenuViewController = null;
			}
		}
		#endregion

		/// <summary>
		/// デッキ名を変更するアラートを表示し、変更後に再表示処理を行います。
		/// </summary>
		private void ShowChangeDeckNameAlert()
		{
			this.ShowChangeDeckNameAlert(this.mStockDeck, (result) =>
			{
				// A failed or cancelled rename leaves the view as it was.
				if (result)
				{
					this.OnUpdateStockDeck();
				}
			});
		}
	}
}
