/*
 * Lets the user pick up to six favorite cards from the card box. The constructor takes two copies
 * of the user's favorites: one is kept for restoring, and the other is edited. Every check,
 * uncheck or clear writes the edited list into UserManager at once, so sorting and thumbnails
 * follow it. The edits stay only if the set-favorite request succeeds; otherwise Dismiss writes
 * the kept copy back. Appear loads assets and the deck list before the status view, tabs and card
 * box are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class FavoriteCardBoxViewController : AbstractCardBoxViewController
	{
		public const int MAX_SELECT_CARDS = 6;

		Action mDismissCallback;
		bool mSetFavoriteSuccess;

		/// <summary>
		/// Favorites as they were when the controller was built. Dismiss restores this list unless
		/// registration succeeded, and then compares the current favorites against it.
		/// </summary>
		List<ImmutableCardModel> mRecoveryList;
		/// <summary>
		/// Working selection. It is given to the status view when that view is created, and it is
		/// pushed into UserManager on every change.
		/// </summary>
		List<ImmutableCardModel> mEdittingList;

		FavoriteCardBoxStatusView mStatus_mc;

		public FavoriteCardBoxViewController(DisplayObjectContainer container, Action dismissCallback) : base(container, DeckType.NORMAL)
		{
			Content = global::Content.FAVORITE;
			Title = "喜愛項目選擇";

			mRecoveryList = UserManager.Instance.User.Favorite.ToList();
			mEdittingList = UserManager.Instance.User.Favorite.ToList();
			mDismissCallback = dismissCallback;
		}

		public override void Appear(bool animated, global::Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			RemoveStatusView();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon() => NavigationBarTitleIcon.FAVORITE;

		/// <summary>
		/// Returns true when the favorites now differ from the kept list in count or in UqId order.
		/// For example, kept [A,B] and current [B,A] gives true at index 0. If registration never
		/// succeeded, the kept list is written back first, so the comparison runs against the
		/// restored favorites.
		/// </summary>
		public bool Dismiss()
		{
			if(!mSetFavoriteSuccess)
			{
				UserManager.Instance.ChangeFavorites(mRecoveryList);
			}

			List<ImmutableCardModel> currentFavorites = UserManager.Instance.User.Favorite.ToList();

			if(mRecoveryList.Count != currentFavorites.Count)
			{
				return true;
			}

			for(int i = 0; i < mRecoveryList.Count; i++)
			{
				if(mRecoveryList[i].UqId != currentFavorites[i].UqId)
				{
					return true;
				}
			}

			return false;
		}

		protected override bool ContentNavigationBarShadowRequired()
		{
			return false;
		}
		protected override CardSortInfo CreateCurrentCardSortInfo()
		{
			return CardSortInfoFactory.GetFavoriteCardBox(CurrentCardBoxStateType);
		}
		/// <summary>
		/// Reads the status view's y position, so mStatus_mc must already exist when the card box
		/// is laid out.
		/// </summary>
		protected override float GetCardBoxBottomMargin()
		{
			return LayoutUtils.STAGE_H - mStatus_mc.y - 10f;
		}
		protected override float GetContentBottomMargin()
		{
			return LayoutUtils.FOOTER_CLOSE_H;
		}

		/// <summary>
		/// A long touch opens the card detail. A plain tap toggles the card in or out of the
		/// selection.
		/// </summary>
		protected override void OnSelectCard(CardThumbnail thumb)
		{
			if(thumb.IsLongTouch)
			{
				PresentCardDetail(thumb);
			}
			else
			{
				if(thumb.Checked)
				{
					Uncheck(thumb.Card);
				}
				else
				{
					Check(thumb.Card);
				}
			}
		}
		protected override void DelegateAppearCard(int index, CardThumbnail thumb)
		{
			UpdateThumbnail(thumb);
		}

		protected override void UpdateThumbnail(CardThumbnail thumb)
		{
			base.UpdateThumbnail(thumb);

			// Both flags use the same UqId membership test, so a card still matches when a
			// different model object carries the same id.
			thumb.IsFavoriteCard = mEdittingList.Any(card => card.UqId == thumb.Card.UqId);
			thumb.Checked = mEdittingList.Any(card => card.UqId == thumb.Card.UqId);

			// Once six cards are selected, every refreshed thumbnail gets MAX_SELECTED, checked
			// ones included. Check separately refuses a seventh card.
			if(IsMaxSelected())
			{
				thumb.DisableReason = CardDisableReason.MAX_SELECTED;
			}
			else
			{
				thumb.DisableReason = CardDisableReason.OK;
			}
		}

		/// <summary>
		/// Locks input and stops any earlier appear task before starting a new one. The last step
		/// unlocks input, builds the views and sets the max-selection message.
		/// </summary>
		void StartAppearTask()
		{
			MainScene.Instance.Lock();

			StopAppearTask();
			RunAppearTask
			(
				LoadSwfBundles(LinkageSWF.CARD_BOX, LinkageSWF.FAVORITE_SELECTION),
				RetrieveDeckList(),
				Routine.Func(() =>
				{
					MainScene.Instance.Unlock();
					AddViews();
					UpdateMaxSelectMessage();
				})
			);
		}
		/// <summary>
		/// AddStatusView runs before AddCardBoxView, so mStatus_mc is set before
		/// GetCardBoxBottomMargin can read it.
		/// </summary>
		void AddViews()
		{
			AddStatusView();
			AddTabView();
			AddCardBoxView();
		}

		void AddStatusView()
		{
			mStatus_mc = new FavoriteCardBoxStatusView(mEdittingList, (sender) => RegisterFavorites(), (sender) => ClearSelectionCards());
			AddToBottomCenter(mStatus_mc, -15f);
		}
		void RemoveStatusView()
		{
			if(mStatus_mc == null)
			{
				return;
			}

			mStatus_mc.Destroy();
			mStatus_mc.parent.removeChild(mStatus_mc);
			mStatus_mc = null;
		}

		void PresentCardDetail(CardThumbnail thumb)
		{
			PresentPosessionCardDetail(thumb.Card as MutableCardModel, null, true, () =>
			{
				mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(thumb.Index);
			});
		}

		/// <summary>
		/// An empty selection only shows an alert and sends nothing. On success, the flag is set
		/// first so Dismiss will not restore the old list, then the list is committed and the
		/// dismiss callback runs. On failure, the selection stays editable.
		/// </summary>
		void RegisterFavorites()
		{
			if(0 == mEdittingList.Count)
			{
				AlertsFactory.CreateSelectFavoriteShort(CameraHelper.AlertLayer, null);
				return;
			}

			MainScene.Instance.Lock();
			CardBoxSetFavoriteAPI api = new CardBoxSetFavoriteAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender) =>
			{
				MainScene.Instance.Unlock();
				mSetFavoriteSuccess = true;
				UserManager.Instance.ChangeFavorites(mEdittingList);
				mDismissCallback();
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
			});
			api.Send(mEdittingList);
		}

		void ClearSelectionCards()
		{
			mEdittingList.Clear();
			mStatus_mc.ClearAll();
			Update();
		}

		/// <summary>
		/// At six selected cards, an alert is shown and both the list and the status view are left
		/// unchanged.
		/// </summary>
		void Check(ImmutableCardModel card)
		{
			if(mEdittingList.Count >= MAX_SELECT_CARDS)
			{
				AlertsFactory.CreateCantFavoriteForTooMany(CameraHelper.AlertLayer, MAX_SELECT_CARDS, null);
				return;
			}

			mEdittingList.Add(card);
			mStatus_mc.AddCard(card);
			Update();
		}
		void Uncheck(ImmutableCardModel card)
		{
			// Removes every entry with this UqId, not just the first one.
			mEdittingList.RemoveAll(item => item.UqId == card.UqId);
			mStatus_mc.RemoveCard(card);
			Update();
		}

		void Update()
		{
			// The working list is pushed into UserManager before re-sorting, so the favorite-order
			// sort sees the current selection.
			UserManager.Instance.ChangeFavorites(mEdittingList);

			if(GetCurrentCardSort() == CardSort.FAVORITE)
			{
				// お気に入り順でソート
				ResortCardBox();
			}
			else
			{
				// 個々の表示を更新
				var thumbnails = mCardBoxView_mc.GetVisibleThumbnails();
				// With any other sort, only the visible thumbnails are refreshed, which updates
				// their check and disable states.
				for(int i = 0, max = thumbnails.Length; i < max; i++)
				{
					UpdateThumbnail(thumbnails[i]);
				}
			}

			UpdateMaxSelectMessage();
		}
		void UpdateMaxSelectMessage()
		{
			// Shows the max-selection message key while six cards are chosen. Null clears the
			// message.
			mCardBoxView_mc.UpdateMessage(IsMaxSelected() ? "ErrorsMaxSelected_6" : null);
		}

		bool IsMaxSelected()
		{
			return mEdittingList.Count >= MAX_SELECT_CARDS;
		}
	}
}
