/*
 * Builds the card detail header: a base frame chosen by tribe, a rarity icon, an evolution state
 * icon, labels for available normal and combat evolutions, a card type icon, a name and reference
 * number title, and a flavor-text button. The constructor binds the asset's named clips and
 * positions the added icons. SetCard switches frames and visibility from the card. UpdateDisplay
 * reads the card stored by SetCard, so it must come after it; it creates the title once and then
 * fills its texts. Reset hides the title and forgets the card, and UpdateRightIconPosition stacks
 * the right-side elements vertically.
 */
using System;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CardDetailViewHeader : AppDisplayObjectContainer
	{
		public const float	PSD_HEIGHT = 127.0f;

		/// <summary>
		/// The button reads this at each press, so it can be assigned or replaced after
		/// construction. While it is null, the button does nothing.
		/// </summary>
		public Action FlavorTextCallback;

		private ImmutableCardModel					mCard;
		// Left
		private CharacterNameText					mName_txt;
		private BitmapFontDisplay					mNo_txt;
		private MovieClip							mTitle_mc;
		// Right
		private MovieClip							mRarityIcon_mc;
		private MovieClip							mCanEvolutionLabel_mc;
		private MovieClip							mCanCombatLabel_mc;
		private MovieClip							mCardType_mc;
		// Header
		private MovieClip 							mBase_mc;
		private EvolutionStateIcon					mEvolutionStateIcon_mc;
		// Button
		private MovieClip							mFlavorText_btn;
		private UIButton							mFlavorTextButton;

		public CardDetailViewHeader(MovieClip asset) : base(asset)
		{
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			// The name text exists only after UpdateDisplay has run, hence the null check.
			if (mName_txt != null)
				mName_txt.Destroy();
			mCard				= null;
			mName_txt			= null;
			mNo_txt				= null;
			FlavorTextCallback	= null;
			mFlavorTextButton.Destroy();
			base.Destroy();
		}

		public void Reset()
		{
			if (mTitle_mc != null)
				mTitle_mc.visible = false;
			mCard				= null;
		}

		public void SetCard(ImmutableCardModel card)
		{
			mCard = card;
			// Frame numbers come straight from the enum values, so the tribe and rarity values
			// must match the clips' frame order.
			mBase_mc.gotoAndStop((int)mCard.Tribe);
			mRarityIcon_mc.gotoAndStop((int)mCard.RarityType);
			mEvolutionStateIcon_mc.Update(mCard.EvolutionState);
			// An UNKNOWN evolution state hides the icon.
			mEvolutionStateIcon_mc.visible		= mCard.EvolutionState == EvolutionType.UNKNOWN ? false : true;
			// Both labels are checked against the current API clock time, so the same card can
			// show different labels on later calls.
			mCanEvolutionLabel_mc.visible		= mCard.ExistEvolutionCardByType(APIClock.Instance.Now, EvolutionType.NORMAL);
			mCanCombatLabel_mc.visible			= mCard.ExistEvolutionCardByType(APIClock.Instance.Now, EvolutionType.COMBAT);
			AddCardType(card.CardType);
		}

		public void UpdateDisplay()
		{
			// After the first call AddTitle returns at once, so repeated updates only replace the
			// texts.
			AddTitle();
			mName_txt.Text			= mCard.Name_JP;
			mNo_txt.String			= "No." + mCard.ReferenceNo;
			mTitle_mc.visible		= true;
		}

		public void SetVisibleFlavorTextIcon(bool isActive)
		{
			mFlavorText_btn.visible = isActive;
			// Turning off mouse input together with visibility keeps a hidden button from taking
			// presses.
			mFlavorText_btn.mouseEnabled = isActive;
		}

		private void AddChildren()
		{
			// The whole asset is shifted up 2 units before its parts are bound.
			mAsset_mc.y = -2;
			AddBase();
			AddRarityIcon();
			AddEvolutionStateIcon();
			AddCanEvolutionLabel();
			AddCanCombatLabel();
			AddFlavorTextButton();
		}

		private void AddBase()
		{
			mBase_mc = AsMovieClip(mAsset_mc, "bases_mc");
			mBase_mc.stop();
			mBase_mc.mouseEnabled = false;
		}

		private void AddRarityIcon()
		{
			mRarityIcon_mc = AsMovieClip(mAsset_mc, "rarity_mc");
			mRarityIcon_mc.mouseEnabled = false;
		}

		private void AddEvolutionStateIcon()
		{
			mEvolutionStateIcon_mc				= new EvolutionStateIcon();
			// Added to this container rather than mAsset_mc, unlike the other header parts, at a
			// fixed position of 896, 348.
			addChild(mEvolutionStateIcon_mc);
			mEvolutionStateIcon_mc.alpha		= 0.81f;
			mEvolutionStateIcon_mc.x			= 896;
			mEvolutionStateIcon_mc.y			= 348;
		}

		private void AddCanEvolutionLabel()
		{
			mCanEvolutionLabel_mc				= AsMovieClip(mAsset_mc, "evolveLabel_mc");
			mCanEvolutionLabel_mc.mouseEnabled	= false;
		}

		private void AddCanCombatLabel()
		{
			mCanCombatLabel_mc					= AsMovieClip(mAsset_mc, "combatLabel_mc");
			mCanCombatLabel_mc.mouseEnabled		= false;
		}

		/// <summary>
		/// On the first call, the placeholder "type_mc" clip is replaced by a factory-made icon at
		/// the same position, and the placeholder is removed from its parent. Later calls only move
		/// that icon to the frame numbered by cardType.
		/// </summary>
		private void AddCardType(int cardType)
		{
			if (mCardType_mc == null)
			{
				MovieClip asset				= AsMovieClip(mAsset_mc, "type_mc");
				mCardType_mc				= IconFactory.CardType(cardType);
				mCardType_mc.x				= asset.x;
				mCardType_mc.y				= asset.y;
				mCardType_mc.mouseEnabled	= false;
				mAsset_mc.addChild(mCardType_mc);
				asset.parent.removeChild(asset);
			}
			else
				mCardType_mc.gotoAndStop(cardType);
		}

		/// <summary>
		/// The title container starts hidden, and UpdateDisplay shows it once the texts are filled.
		/// Each guard here creates its piece only once.
		/// </summary>
		private void AddTitle()
		{
			if (mTitle_mc != null)
				return;

			mTitle_mc						= new MovieClip();
			mAsset_mc.addChild(mTitle_mc);
			mTitle_mc.visible				= false;
			mTitle_mc.mouseEnabled			= false;

			AddTitleName();
			AddTitleReferenceNo();
		}

		private void AddTitleName()
		{
			if (mName_txt != null)
				return;

			// The name text is given the base clip's width as its width.
			mName_txt						= new CharacterNameText(mBase_mc.width, 44);
			mName_txt.x						= 110;
			mName_txt.y						= 39;
			mTitle_mc.addChild(mName_txt);
		}

		private void AddTitleReferenceNo()
		{
			if (mNo_txt != null)
				return;

			mNo_txt							= BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT, 1.0f);
			mNo_txt.Size					= 38;
			mNo_txt.x						= 981;
			mNo_txt.y						= 50;
			mTitle_mc.addChild(mNo_txt);
		}

		private void AddFlavorTextButton()
		{
			mFlavorText_btn					= AsMovieClip(mAsset_mc, "flavorText_btn");
			mFlavorText_btn.mouseEnabled 	= true;
			mFlavorTextButton				= new UIButton(mFlavorText_btn, sender => {if (FlavorTextCallback != null) FlavorTextCallback();});
		}

		/// <summary>
		/// Stacks the elements in this order: rarity, evolution state, normal evolution label,
		/// combat label, flavor button. The negative margins between the two evolution labels pull
		/// them closer together.
		/// </summary>
		public void UpdateRightIconPosition()
		{
			LayoutUtils.LayoutVertical(new LayoutUtils.VerticalLayoutInfo(mRarityIcon_mc, marginTop:0, marginBottom:0),
									   new LayoutUtils.VerticalLayoutInfo(mEvolutionStateIcon_mc, marginTop:5, marginBottom:5),
									   new LayoutUtils.VerticalLayoutInfo(mCanEvolutionLabel_mc, marginTop:1, marginBottom:-4),
									   new LayoutUtils.VerticalLayoutInfo(mCanCombatLabel_mc, marginTop:-4, marginBottom:1),
                                       new LayoutUtils.VerticalLayoutInfo(mFlavorText_btn, marginTop: 5, marginBottom:5)
			);
		}
	}
}
