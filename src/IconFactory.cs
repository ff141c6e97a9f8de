/*
 * Builds ready-to-place icon display objects for the UI. Most methods create a named symbol from
 * the common icon library through LinkageSWF.CreateMovieClip, then may pick a frame from an enum
 * value and resize it. Sized icons either set width and height separately or set width and copy
 * scaleX to scaleY to keep the aspect ratio. Reward and CreateDeckMaster map model values onto the
 * simpler factories, while EventCoin and LeaderCard compose heavier views.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

public static class IconFactory
{
	public static MovieClip EventCoin(string eventCoinId, float size = 80f, float offsetX = 0f, float offsetY = 0f)
	{
		MovieClip movieClip = new MovieClip();

		// A white rectangle tinted with Color.clear stays invisible but gives the container a size
		// by size area at the offset, covering the coin image's box.
		MovieClip commonIconWindowBackGroundShadow = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
		commonIconWindowBackGroundShadow.width = size;
		commonIconWindowBackGroundShadow.height = size;
		commonIconWindowBackGroundShadow.colorTransform = Color.clear;
		movieClip.addChild(commonIconWindowBackGroundShadow);

		EventCoinImageView eventCoinImageView = new EventCoinImageView();
		// Fills the image view for eventCoinId at size by size.
		eventCoinImageView.Update(eventCoinId, "s", size, size, false);

		movieClip.addChild(eventCoinImageView);
		eventCoinImageView.x = offsetX;
		commonIconWindowBackGroundShadow.x = offsetX;
		eventCoinImageView.y = offsetY;
		commonIconWindowBackGroundShadow.y = offsetY;
		return movieClip;
	}

	public static MovieClip UpdateBadge(float width = 54f)
	{
		MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Update");
		movieClip.width = width;
		// Copying scaleX keeps the aspect ratio: a 108-wide asset set to width 54 gets scaleX 0.5,
		// so scaleY becomes 0.5 too.
		movieClip.scaleY = movieClip.scaleX;
		return movieClip;
	}

	/// <summary>
	/// Methods without a size argument return the symbol without resizing it.
	/// </summary>
	public static MovieClip Official()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Official");
	}

	public static MovieClip Frined()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Friend");
	}

	public static MovieClip Gold()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Gold");
	}

	public static MovieClip StarPiece()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_StarPiece");
	}

	public static MovieClip ReverseCoin_Square()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "ReverseCoin_Square");
	}

	public static MovieClip BattleCoin_Square()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "BattleCoin_Square");
	}

	public static MovieClip CupPoint_Square()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "CupPoint_Square");
	}

	public static MovieClip EventCoin_Square()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "EventCoin_Square");
	}

	public static MovieClip CupPoint_Circle(float size = 62f)
	{
		MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "CupPoint_Circle");
		movieClip.width = size;
		movieClip.scaleY = movieClip.scaleX;
		return movieClip;
	}

	public static MovieClip ReverseCoin_S(float size)
	{
		MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "ReverseCoin_S");
		movieClip.width = size;
		movieClip.scaleY = movieClip.scaleX;
		return movieClip;
	}

	public static MovieClip BattleCoin_Circle()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "BattleCoin_Circle");
	}

	public static MovieClip Gold_S(float size)
	{
		MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Gold_S");
		movieClip.width = size;
		movieClip.scaleY = movieClip.scaleX;
		return movieClip;
	}

	public static MovieClip Tribe(Tribe tribe, float size = 80f)
	{
		MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Tribe");
		// Returns null when the symbol is not created; otherwise the tribe's integer value selects
		// the frame.
		if (movieClip == null)
		{
			return null;
		}
		movieClip.gotoAndStop((int)tribe);
		// Width and height are set separately, so a non-square source is stretched to a square.
		movieClip.width = size;
		movieClip.height = size;
		return movieClip;
	}

	public static MovieClip EvoItem(EvolutionItemType type, float size = 80f)
	{
		MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_EvoItem");
		movieClip.gotoAndStop((int)type);
		movieClip.width = size;
		movieClip.height = size;
		return movieClip;
	}

	public static MovieClip Class(ClassMatchId id = ClassMatchId.UNKNOWN)
	{
		MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Class");
		// The class match id's integer value selects the frame; UNKNOWN is used when no id is
		// given.
		movieClip.gotoAndStop((int)id);
		return movieClip;
	}

	public static MovieClip Star(RarityStarStyle style)
	{
		// Only PLAIN and EMBOSS select a symbol name; any other style keeps the initial id.
		string id = string.Empty;
		switch (style)
		{
		case RarityStarStyle.PLAIN:
			id = "Icon_Star_1";
			break;
		case RarityStarStyle.EMBOSS:
			id = "Icon_Star_2";
			break;
		}
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, id);
	}

	public static MovieClip Reward(ImmutableRewardModel reward)
	{
		MovieClip result = null;
		// Maps each reward type onto a matching icon factory; a card reward shows its tribe icon
		// at the default 80 size.
		switch (reward.Type)
		{
		case RewardType.CARD:
			result = Tribe(reward.Card.Tribe);
			break;
		case RewardType.EVOITEM:
			result = EvoItem(reward.EvoItem.Type);
			break;
		case RewardType.GOLD:
			result = Gold();
			break;
		case RewardType.VC:
			result = StarPiece();
			break;
		case RewardType.REVERSE_COIN:
			result = ReverseCoin_Square();
			break;
		case RewardType.CUP_POINT:
			result = CupPoint_Square();
			break;
		case RewardType.BATTLE_COIN:
			result = BattleCoin_Square();
			break;
		case RewardType.EVENT_COIN:
			result = EventCoin_Square();
			break;
		default:
			// Unlisted types get a new empty MovieClip instead of null.
			result = new MovieClip();
			break;
		}
		return result;
	}

	public static MovieClip Lilia(float size = 72f)
	{
		MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Lilia");
		// Mouse input is disabled on the icon so it does not take pointer events.
		movieClip.mouseEnabled = false;
		movieClip.width = size;
		movieClip.scaleY = movieClip.scaleX;
		return movieClip;
	}

	public static MovieClip LiliaNavButton()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_LiliaNav");
	}

	public static MovieClip CardType(int type)
	{
		MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_CardType");
		if (movieClip == null)
		{
			return null;
		}
		// type is used directly as the frame number.
		movieClip.gotoAndStop(type);
		return movieClip;
	}

	public static MovieClip CupTitleId(CupTitleId id)
	{
		MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "CupTitleId");
		movieClip.gotoAndStop((int)id);
		return movieClip;
	}

	public static MovieClip CupRanking()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "CupRanking");
	}

	public static MovieClip CupStreak()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "CupStreak");
	}

	public static DisplayObject LeaderCard(ICardDeck deck, float size = 66f)
	{
		// Returns null when there is no deck or it has no leader card.
		if (deck == null)
		{
			return null;
		}
		ImmutableCardModel leaderCard = deck.GetLeaderCard();
		if (leaderCard == null)
		{
			return null;
		}
		CardThumbnail cardThumbnail = CardThumbnail.Create(null, false, false);
		// Width is set and scaleX copied to scaleY before Update fills the thumbnail with the
		// leader card.
		cardThumbnail.StatusHidden = true;
		cardThumbnail.width = size;
		cardThumbnail.scaleY = cardThumbnail.scaleX;
		cardThumbnail.Update(leaderCard, CardSort.GETTIME, 0f);
		return cardThumbnail;
	}

	public static MovieClip CreateDeckMaster(DeckMaster deckMaster, float size = 56f)
	{
		MovieClip movieClip = null;
		// The three deck styles reuse tribe icons, which Tribe first sizes to 80; the width and
		// height set after the switch override that in every branch.
		switch (deckMaster)
		{
		case DeckMaster.COMBINATION:
			movieClip = Tribe(EvdeMex.App.ReversiD.Common.Essentials.Tribe.GOD);
			break;
		case DeckMaster.CONTROL:
			movieClip = Tribe(EvdeMex.App.ReversiD.Common.Essentials.Tribe.DEMON);
			break;
		case DeckMaster.BEATDOWN:
			movieClip = Tribe(EvdeMex.App.ReversiD.Common.Essentials.Tribe.DRAGON);
			break;
		case DeckMaster.DECK:
			movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Deck_Mix");
			break;
		default:
			movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Deck_Normal");
			break;
		}
		movieClip.width = size;
		movieClip.height = size;
		return movieClip;
	}

	public static MovieClip CreateEvolutionTypeIcon(EvolutionType type, float width = 86f)
	{
		MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_EvolutionState");
		// The evolution type's integer value selects the frame, and the width sets the scale on
		// both axes.
		movieClip.gotoAndStop((int)type);
		movieClip.width = width;
		movieClip.scaleY = movieClip.scaleX;
		return movieClip;
	}

	public static MovieClip CreateWinTotal()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_WinTotal");
	}

	public static MovieClip Ambassador()
	{
		return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Ambassador");
	}
}
