using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// The deck storage as a full-screen modal: the stored deck list, and the details pushed from
	/// it. It reports once, on closing, the stored deck chosen for loading into the target deck, or
	/// null when the player closed it without one.
	/// </summary>
	public class StockDeckModalNavigationController : ModalNavigationController
	{
		private DeckValidator mDeckValidator;
		private ICardDeck mTargetCardDeck;
		private Action<StockDeckModel> mDismissCallback;

		StockDeckModalNavigationController(DisplayObjectContainer container, DeckValidator deckValidator, ICardDeck targetCardDeck, Action<StockDeckModel> dismissCallback) : base(container, true)
		{
			mDeckValidator = deckValidator;
			mTargetCardDeck = targetCardDeck;
			mDismissCallback = dismissCallback;
		}

		/// <summary>
		/// Opens the storage for browsing only: with no target deck there is nothing to load into.
		/// </summary>
		public static StockDeckModalNavigationController Create()
		{
			return Create(null, null, null);
		}

		/// <summary>
		/// Opens the storage to load a stored deck into targetCardDeck. The controller destroys
		/// itself after dismissCallback has run.
		/// </summary>
		public static StockDeckModalNavigationController Create(DeckValidator deckValidator, ICardDeck targetCardDeck, Action<StockDeckModel> dismissCallback)
		{
			StockDeckModalNavigationController controller = null;
			controller = new StockDeckModalNavigationController(CameraHelper.ModalLayer, deckValidator, targetCardDeck, (targetReadStockDeck) =>
			{
				controller.Disappear(true);
				if (dismissCallback != null)
				{
					dismissCallback(targetReadStockDeck);
				}
				controller.Destroy();
				controller = null;
			});

			controller.AddCloseButton();
			controller.Appear(true);

			return controller;
		}

		public override void Destroy()
		{
			mDismissCallback = null;
			mDeckValidator = null;
			mTargetCardDeck = null;
			base.Destroy();
		}

		protected override AppViewController CreateTopViewController(Content destinationContent)
		{
			return new StockDeckListViewController(ContentView, mDeckValidator, mTargetCardDeck, (targetReadStockDeck) =>
			{
				DismissWith(targetReadStockDeck);
			});
		}

		protected override void Dismiss()
		{
			DismissWith(null);
		}

		/// <summary>
		/// Reports once; later calls do nothing.
		/// </summary>
		private void DismissWith(StockDeckModel targetReadStockDeck)
		{
			if (mDismissCallback != null)
			{
				var callback = mDismissCallback;
				mDismissCallback = null;
				callback(targetReadStockDeck);
			}
		}
	}
}
