/*
 * Lists the stored decks on the deck storage screen. Each Appear locks the scene, loads the
 * storage and card box swfs and fetches the decks from the server; once all three finish in order,
 * it unlocks the scene and builds the header and list. Disappear stops a pending load and tears
 * the views down, so the next Appear fetches and builds afresh. The list view reads rows by index
 * from mStockDeckList, so each re-sort goes through AddViews, which rebuilds header and list
 * together. The sort menu is kept to one instance, and the detail screen is pushed on the
 * navigation controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// The deck storage: the stored decks, fetched on each Appear and listed in the player's sort
	/// order under a header with the count and the sort button. A row opens the deck's detail,
	/// from which it can be loaded into the target deck (when there is one), marked or deleted.
	/// </summary>
	public class StockDeckListViewController : StockDeckBaseViewController
	{
		/// <summary>
		/// Null until the fetch succeeds; each sort replaces it with a new sorted list, and the
		/// cells index into whatever it holds.
		/// </summary>
		private List<StockDeckModel> mStockDeckList;
		private StockDeckListHeader mHeader_mc;
		private ListView<StockDeckCell> mListView_mc;
		/// <summary>
		/// The open sort menu, or null when none is shown.
		/// </summary>
		private StockDeckSortViewController mSortViewController;

		public StockDeckListViewController(DisplayObjectContainer container, DeckValidator deckValidator, ICardDeck targetCardDeck, Action<StockDeckModel> dismissCallback)
			: base(container, deckValidator, targetCardDeck, dismissCallback)
		{
			this.Content = Content.STOCK_DECK_LIST;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			this.StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			// The task is stopped before the views go, so a pending load cannot go on to unlock
			// the scene and add views to a hidden screen.
			this.StopAppearTask();
			this.RemoveViews();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			this.RemoveViews();
			this.mStockDeckList = null;
			base.Destroy();
		}

		private void StartAppearTask()
		{
			MainScene.Instance.Lock(true);
			this.RunAppearTask(
				this.LoadSwfBundles(LinkageSWF.STOCKDECK, LinkageSWF.CARD_BOX),
				this.RetrieveStockDeckList(),
				Routine.Func(() =>
				{
					MainScene.Instance.Unlock();
					this.AddViews();
				}));
		}

		private IEnumerator RetrieveStockDeckList()
		{
			// The coroutine yields every frame until the success callback clears this flag, which
			// keeps AddViews from running before the list has arrived.
			bool waiting = true;
			StockDeckListAPI api = new StockDeckListAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, list) =>
			{
				this.mStockDeckList = list;
				waiting = false;
			}, (sender, apiError) =>
			{
				// OnAPIError stops the appear task, which ends this wait.
				this.OnAPIError(apiError, true);
			});
			api.Send();

			while (waiting)
			{
				yield return null;
			}
		}

		private void AddViews()
		{
			// Clears any previous header, list and sort menu, so rebuilding after a sort does not
			// stack a second set of views.
			this.RemoveViews();

			StockDeckSort sort = UserPrefs.GetStockDeckSort();
			this.SortList(sort);

			this.mHeader_mc = new StockDeckListHeader(() => { this.PresentSortViewController(); });
			this.mHeader_mc.SetNumber(this.mStockDeckList.Count);
			this.mHeader_mc.SetStockDeckSort(sort);
			this.mView_mc.addChild(this.mHeader_mc);

			// The list starts right below the header's body, leaving out its shadow, and fills the
			// content area above the close footer.
			float top = this.mHeader_mc.y + this.mHeader_mc.HeightExludeShadow;
			Rect listRect = LayoutUtils.CalculateContentRect(top, LayoutUtils.FOOTER_CLOSE_H);
			this.mListView_mc = new ListView<StockDeckCell>(null, this.CreateCell, this.UpdateCell);
			this.mListView_mc.UpdateTableRect(listRect, 0f, 20f, 20f, 0f);
			this.mListView_mc.UpdateCellCount(this.mStockDeckList.Count);
			// Inserted at index 0 so the header is drawn over the list.
			this.mView_mc.addChildAt(this.mListView_mc, 0);
		}

		private void RemoveViews()
		{
			this.DestroySortViewController();

			if (this.mListView_mc != null)
			{
				this.mListView_mc.Destroy();
				this.mView_mc.removeChild(this.mListView_mc);
				this.mListView_mc = null;
			}
			if (this.mHeader_mc != null)
			{
				this.mHeader_mc.Destroy();
				this.mView_mc.removeChild(this.mHeader_mc);
				this.mHeader_mc = null;
			}
		}

		private StockDeckCell CreateCell()
		{
			var cell = new StockDeckCell();
			cell.SelectCallback = (sender) =>
			{
				this.PushDetailViewController(sender.StockDeck);
			};
			return cell;
		}

		private void UpdateCell(StockDeckCell cell)
		{
			// cell.Index stays below the list's count because the cell count was set from this
			// same list in AddViews.
			cell.Update(this.mStockDeckList[cell.Index]);
		}

		/// <summary>
		/// Orders the list: newest first by date, favourites first, by deck type, by leader, in the
		/// server's (saved) order, or by name. Ties keep the newest first.
		/// </summary>
		private void SortList(StockDeckSort sort)
		{
			// A deferred query: it is only enumerated when the SAVE_DATE case calls ToList.
			var byDate = this.mStockDeckList.OrderByDescending(deck => deck.SaveTime);
			switch (sort)
			{
				case StockDeckSort.SAVE_DATE:
					this.mStockDeckList = byDate.ToList();
					break;
				case StockDeckSort.FAVORITE:
					this.mStockDeckList = this.mStockDeckList.OrderByDescending(deck => deck.Favorite).ThenByDescending(deck => deck.SaveTime).ToList();
					break;
				case StockDeckSort.TRIBE:
					this.mStockDeckList = this.mStockDeckList.OrderBy(deck => deck.DeckMaster).ThenByDescending(deck => deck.SaveTime).ToList();
					break;
				case StockDeckSort.LEADER:
					// Decks without a leader sort under the empty string, so they come before
					// every leader id; ordinal comparison puts "B" before "a".
					this.mStockDeckList = this.mStockDeckList.OrderBy(deck => deck.LeaderCard == null ? string.Empty : deck.LeaderCard.Id, StringComparer.Ordinal).ThenByDescending(deck => deck.SaveTime).ToList();
					break;
				case StockDeckSort.ALPHABET:
					this.mStockDeckList = this.mStockDeckList.OrderBy(deck => deck.DeckName, StringComparer.Ordinal).ThenByDescending(deck => deck.SaveTime).ToList();
					break;
				case StockDeckSort.SAVED_GROUP:
				// SAVED_GROUP and any other value keep the order the server returned.
				default:
					break;
			}
		}

		private void PushDetailViewController(StockDeckModel stockDeck)
		{
			// A cell with no deck opens nothing.
			if (stockDeck == null)
			{
				return;
			}
			var controller = new StockDeckDetailViewController(this.NavigationController.ContentView, this.mDeckValidator, this.mTargetCardDeck, stockDeck, null, (targetReadStockDeck) =>
			{
				// Loading from the detail closes the whole storage with that deck.
				this.Dismiss(targetReadStockDeck);
			});
			this.NavigationController.PushViewController(controller);
		}

		private void PresentSortViewController()
		{
			// Closes any menu still open, so a second tap on the sort button never leaves two
			// menus.
			this.DestroySortViewController();
			this.mSortViewController = new StockDeckSortViewController(CameraHelper.ModalLayer, UserPrefs.GetStockDeckSort());
			this.mSortViewController.Appear(true);
			this.mSortViewController.CompleteCallback = () =>
			{
				this.DestroySortViewController();
				// The sort was saved by the menu; the list is laid out again in the new order.
				this.AddViews();
			};
			this.mSortViewController.CloseCallback = () =>
			{
				this.DestroySortViewController();
			};
		}

		private void DestroySortViewController()
		{
			if (this.mSortViewController != null)
			{
				// Disappear, then Destroy, then null, so later calls, such as the one in
				// RemoveViews, do nothing.
				this.mSortViewController.Disappear(true);
				this.mSortViewController.Destroy();
				this.mSortViewController = null;
			}
		}
	}
}
