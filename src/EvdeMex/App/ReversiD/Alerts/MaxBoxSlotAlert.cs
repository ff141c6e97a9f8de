/*
 * Builds an alert shown when a card box has reached its slot limit. It offers to add a box, power
 * up, sell or close. The constructor stores the normal and reinforce counts and the limit.
 * InitBody then picks which box label to show, fills the message and creates the four buttons on
 * named clips of the "MaxBoxSlotAlertView" body, all before Layout is called. AlignAssets stacks
 * those buttons below the message and reads the fields InitBody sets, so it can only work once
 * InitBody has run.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Alerts {

public class MaxBoxSlotAlert : AbstractAlert {
	/// <summary>
	/// Indexes passed to AddAlertButton, one per choice button; the pressed button's index is what
	/// the alert reports.
	/// </summary>
	public const int ADD_CARD_BOX  = 0;
	public const int POWER_UP      = 1;
	public const int SALE          = 2;

	// ------------------------------------------------
	// properties
	// ------------------------------------------------
	private int    mCurrentNormalCard;
	private int    mCurrentReinforceCard;
	private int    mMaxBoxSlot;
	private string mMaxBoxCardType;

	private AlertButton mAddCard_btn;
	private AlertButton mPowerUp_btn;
	private AlertButton mSale_btn;
	private AlertButton mClose_btn;

	// ------------------------------------------------
	// construct/destruct
	// ------------------------------------------------
	public MaxBoxSlotAlert(int currentNormalCard, int currentReinforceCard, int maxBoxSlot, Action<IAlert, int> callback)
		: base(callback) {
		mCurrentNormalCard    = currentNormalCard;
		mCurrentReinforceCard = currentReinforceCard;
		mMaxBoxSlot           = maxBoxSlot;
		InitBody();
		Layout();
	}

	// ------------------------------------------------
	// protected methods
	// ------------------------------------------------
	protected override MovieClip CreateBody() {
		var view = Linkage("MaxBoxSlotAlertView");
		return view.getChildByName<MovieClip>("body_mc");
	}

	protected override void AlignAssets() {
		AlignTitleLine();
		// The second divider sits 60 below the bottom of the message, so a longer message pushes
		// the whole button stack down.
		mHLine_2_mc.y         = mMessage_mc.y + mMessage_mc.TextHeight + 60f;
		mAddCard_btn.Button.SetY(mHLine_2_mc.y + 50f);
		// Power-up and sell get the same y, 20 below the add-card button's bottom; only their y is
		// set here, not their x.
		mPowerUp_btn.Button.SetY(mAddCard_btn.y + mAddCard_btn.height + 20);
		mSale_btn.Button.SetY(mAddCard_btn.y + mAddCard_btn.height + 20);
		// The close button is placed 20 below the sell button's bottom.
		mClose_btn.Button.SetY(mSale_btn.y + mSale_btn.height + 20f);
	}

	private void InitBody() {
		InitLines();

		var title = AlertDefinition.EnumToTitle(AlertDefinition.Title.CARD_HAVE_COUNT);
		var message = AlertDefinition.EnumToMessage(AlertDefinition.Message.MAX_BOX_SLOT);

		AddTitle(title, titleSize:53);
		// A box counts as full when its count is at least the limit. For example, normal 100,
		// reinforce 40 and limit 100 pick the normal-box label only, and "?" is used when neither
		// box is full.
		if (mCurrentNormalCard >= mMaxBoxSlot && mCurrentReinforceCard >= mMaxBoxSlot) {
			mMaxBoxCardType = "通常箱&強化箱";
		} else if (mCurrentNormalCard >= mMaxBoxSlot) {
			mMaxBoxCardType = "通常箱";
		} else if (mCurrentReinforceCard >= mMaxBoxSlot) {
			mMaxBoxCardType = "強化箱";
		} else {
			mMaxBoxCardType = "?";
		}
		// The format arguments are, in order: the box label, the normal count and limit, then the
		// reinforce count and limit.
		AddMessage(string.Format(message,
		                         mMaxBoxCardType,
								 mCurrentNormalCard,    mMaxBoxSlot,
								 mCurrentReinforceCard, mMaxBoxSlot),
		           textWidth: 320f);


		var powerUp   = AlertDefinition.EnumToLabel(AlertDefinition.Label.POWER_UP);
		var sale      = AlertDefinition.EnumToLabel(AlertDefinition.Label.SELL);
		var addCard   = AlertDefinition.EnumToLabel(AlertDefinition.Label.ADD_CARD_BOX);

		mAddCard_btn = AddAlertButton(ADD_CARD_BOX,
		                              addCard,
		                              AlertButtonStyle.DARK_BROWN_1,
		                              mBody_mc.AsMovieClip("addCardBox_btn"));
		mPowerUp_btn = AddAlertButton(POWER_UP,
									  powerUp,
		                              AlertButtonStyle.DARK_BROWN_2,
		                              mBody_mc.AsMovieClip("powerUp_btn"));
		mSale_btn    = AddAlertButton(SALE,
									  sale,
									  AlertButtonStyle.DARK_BROWN_2,
									  mBody_mc.AsMovieClip("sale_btn"));
		// Unlike the other alerts, the close button is not centred; it is bound to the body's
		// close_btn clip.
		mClose_btn   = AddCloseButton(style:AlertButtonStyle.LIGHT_BROWN_2,
		                              asset:mBody_mc.AsMovieClip("close_btn"),
		                              center:false,
		                              label:CLOSE_LABEL);

	}
}

}
