/*
 * Builds an alert with a title, a message, a footer line and one centred close button, in one of
 * two modes. The first constructor leaves the sub-message null, so the footer shows points earned
 * out of a maximum. The second constructor forces a non-null sub-message, so the footer shows that
 * text in red instead. AlignAssets places the message and the second divider, and AddButtons
 * places the close button below the footer text.
 */
using System;
using EvdeMex.App.ReversiD.Common.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using Color = UnityEngine.Color;

namespace EvdeMex.App.ReversiD.Alerts {
public class PointAlert : AbstractAlert {
	// ------------------------------------------------
	// properties
	// ------------------------------------------------
	private string mTitle;
	private string mMessage;
	private string mSubMessage;
	private int    mCurrentPoint;
	private int    mMaxPoint;

	private UnityTTFBitmapTextField mSubMessage_txt;

	// ------------------------------------------------
	// construct/destruct
	// ------------------------------------------------
	public PointAlert(string title, string message, int currentPoint, int maxPoint, Action<IAlert, int> callback)
		: base(callback) {
		mTitle = title;
		mMessage = message;
		mCurrentPoint = currentPoint;
		mMaxPoint = maxPoint;
		InitBody();
		Layout();
	}

	public PointAlert(string title, string message, string subMessage, Action<IAlert, int> callback)
		: base(callback) {
		mTitle = title;
		mMessage = message;
		mSubMessage = subMessage;
		// A null sub-message becomes an empty string here, so this constructor never falls into
		// the points branch of AddFooterSubMessage.
		if (mSubMessage == null) {
			mSubMessage = string.Empty;
		}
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

		AddTitle(mTitle, titleSize: 53);
		AddMessage(mMessage, textWidth: 305f);
		AddFooterSubMessage();
		AddButtons();
	}

	private void AddFooterSubMessage() {
		var textBlack  = ColorUtils.HexToColor(0x0098D7);
		var textRed    = ReversidText.COLOR_RED_BASIC;
		var format     = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, textBlack, 42, TextFieldAlign.CENTER, true, 1.2f);
		mSubMessage_txt       = ReversidText.CreateField(format);
		mSubMessage_txt.width = InnerWidth;
		mSubMessage_txt.x     = InnerLeft;
		mSubMessage_txt.y     = 0;
		mFooter_mc.addChild(mSubMessage_txt);
		// This is null only via the points constructor. The shown points are capped at the
		// maximum, so current 120 and max 100 give "100/100pt". The red colour runs from the end
		// of the prefix to the end of the text, covering the numbers.
		if (mSubMessage == null) {
			var textPre                = "合計獲得 pt:";
			var getText                = textPre + Math.Min(mCurrentPoint, mMaxPoint) + "/" + mMaxPoint + "pt";
			mSubMessage_txt.text       = getText;
			mSubMessage_txt.addCharColor(textPre.Length, getText.Length, textRed);
		} else {
			// The colour is set on the format before the text is assigned.
			mSubMessage_txt.textFormat.color = textRed;
			mSubMessage_txt.text = mSubMessage;
		}
	}

	private void AddButtons() {
		var closeButton = AddCloseButton(style:AlertButtonStyle.LIGHT_BROWN_2,
		                                 asset:null,
		                                 center:true,
		                                 label:CLOSE_LABEL);
		// The close button goes 50 below the footer text's measured height, so it moves with the
		// text.
		closeButton.y     = mSubMessage_txt.y + mSubMessage_txt.getTextContainer().height + 50f;
		closeButton.Button.Update(6f);
	}
}

}
