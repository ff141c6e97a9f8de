/*
 * Builds a two-choice alert with a title and message. The positive choice is the emphasised dark
 * button and the negative choice is the light button beneath it. Both report through the base
 * callback with POSITIVE_INDEX or NEGATIVE_INDEX. AlignAssets aligns the footer to the second
 * divider, placed 50 below the message.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Alerts {

public class PositiveEmphasisAlert : AbstractAlert {
	// ------------------------------------------------
	// properties
	// ------------------------------------------------
	private string mTitle;
	private string mMessage;
	private string mPositiveLabel;
	private string mNegativeLabel;

	// ------------------------------------------------
	// construct/destruct
	// ------------------------------------------------
	public PositiveEmphasisAlert(string title, string message, string positiveLabel, string negativeLabel, Action<IAlert, int> callback)
		: base(callback) {
		mTitle = title;
		mMessage = message;
		mPositiveLabel = positiveLabel;
		mNegativeLabel = negativeLabel;
		InitBody();
		Layout();
	}

	public override void Destroy() {
		base.Destroy();
	}

	// ------------------------------------------------
	// protected methods
	// ------------------------------------------------
	protected override MovieClip CreateBody() {
		var view = Linkage("AlertView");
		return view.getChildByName<MovieClip>("body_mc");
	}

	protected override void AlignAssets() {
		AlignTitleLine();
		mMessage_mc.y = mHLine_1_mc.y + 65f;
		mHLine_2_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 50f;
		AlignFooter(mHLine_2_mc);
	}

	private void InitBody() {
		InitLines();

		AddTitle(mTitle, titleSize:53);
		AddMessage(mMessage, textWidth: 305f);
		AddButtons();
	}

	private void AddButtons() {
		var positive = AddAlertButton(POSITIVE_INDEX, mPositiveLabel, AlertButtonStyle.DARK_BROWN_1);
		// Each button is centred across the body width. The negative button starts 30 below the
		// positive button's bottom, so a taller positive button pushes it down.
		positive.x = (mBody_mc.width - positive.width) * 0.5f;
		positive.y = 0;
		positive.Button.Update(6f);
		var negative = AddAlertButton(NEGATIVE_INDEX, mNegativeLabel, AlertButtonStyle.LIGHT_BROWN_2);
		negative.x = (mBody_mc.width - negative.width) * 0.5f;
		negative.y = positive.height + 30f;
		negative.Button.Update(6f);
	}
}

}
