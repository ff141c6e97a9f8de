/*
 * Shows card possession through a CardPossessionView: normal and reinforce card counts against the
 * box slot limit, redrawn on each user data update.
 */
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarRightItemCard : NavigationBarRightItem
	{
		private CardPossessionView mCardPossssion_mc;

		public NavigationBarRightItemCard()
		{
			AddChildren();
			// Must run after AddChildren, because the handler uses the possession view.
			OnUpdateUserData(null, null);
		}

		public override void Destroy()
		{
			// Removes the view before the base class tears down the asset.
			RemovePossision();
			base.Destroy();
		}

		protected override void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args)
		{
			int maxCardSlot = UserManager.Instance.User.MaxBoxSlot;
			int currentNormalCard = UserManager.Instance.User.CurrentNormalCard;
			int currentReinforceSCard = UserManager.Instance.User.CurrentReinforceCard;
			mCardPossssion_mc.Update(currentNormalCard, currentReinforceSCard, maxCardSlot);
			// Anchors the view's right edge at the asset origin; the view's width depends on the
			// counts, so this is redone on each update.
			mCardPossssion_mc.x = -mCardPossssion_mc.width;
			mCardPossssion_mc.y = -24;
		}

		private void AddChildren()
		{
			AddAsset();
			mCardPossssion_mc = new CardPossessionView();
			mAsset_mc.addChild(mCardPossssion_mc);
		}

		private void RemovePossision()
		{
			if(mCardPossssion_mc != null)
			{
				mCardPossssion_mc.Destroy();
				removeChild(mCardPossssion_mc);
				mCardPossssion_mc = null;
			}
		}
	}
}
