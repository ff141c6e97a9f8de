/*
 * Builds an alert with a title, a formatted message, close and complete buttons, and a multi-line
 * comment field capped at a caller-given length. InitBody creates the buttons first and then the
 * input field, because the field is wired to the complete button. The Comment property reads and
 * writes the field's text directly.
 */
using pumpkin.display;
using pumpkin.text;
using System;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Alerts
{
	public class InputCommentAlert : AbstractAlert
	{
		InputTextView mInput_mc;
		AlertButton mComplete_btn;

		public InputCommentAlert(string title, string message, string positiveLabel, int maxLength, Action<IAlert, int> callback)
			: base(callback)
		{
			// Layout runs only after InitBody has created every asset.
			InitBody(title, message, positiveLabel, maxLength);
			Layout();
		}

		public override void Destroy()
		{
			// The input view is destroyed before the base alert tears down the rest of the body.
			mInput_mc.Destroy();
			mInput_mc = null;
			base.Destroy();
		}

		public string Comment
		{
			// Passes straight through to the input view, so using it after Destroy has nulled
			// mInput_mc fails.
			get{ return mInput_mc.Text; }
			set{ mInput_mc.Text = value; }
		}

		protected override void AlignAssets()
		{
			AlignTitleLine();
		}

		protected override MovieClip CreateBody()
		{
			MovieClip alert = Linkage("InputUserCommentAlertView");
			return alert.getChildByName<MovieClip>("body_mc");
		}

		void InitBody(string title, string message, string positiveLabel, int maxLength)
		{
			InitLines();
			AddTitle(title, 53);
			// The message template gets maxLength as its placeholder, so the shown limit matches
			// the field's own limit.
			AddMessage(string.Format(message, maxLength), 305f);
			// This must come before AddInputField, because that call takes mComplete_btn, which is
			// only assigned here.
			AddButtons(positiveLabel);
			AddInputField(mComplete_btn, maxLength);
		}

		void AddButtons(string positiveLabel)
		{
			AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("close_btn"), false, CLOSE_LABEL);
			mComplete_btn = AddAlertButton(POSITIVE_INDEX, positiveLabel, AlertButtonStyle.DARK_BROWN_1, mBody_mc.AsMovieClip("complete_btn"));
		}

		void AddInputField(AlertButton positive_btn, int maxLength)
		{
			mInput_mc = new InputTextView(mBody_mc.AsMovieClip("input_mc"), true, 50, maxLength);
			// Multi-line, word-wrapped, left-aligned text with a 1.1 line multiplier, so long
			// comments wrap inside the field.
			mInput_mc.InputField.multiline = true;
			mInput_mc.InputField.textFormat.wordWrap = true;
			mInput_mc.InputField.textFormat.align = TextFieldAlign.LEFT;
			mInput_mc.InputField.textFormat.swfTTFLineMultiplier = 1.1f;
			mBody_mc.addChild(mInput_mc);
			// This callback sets Enabled to true every time, with no check on the text.
			SetUpInputField(mInput_mc, positive_btn, 0, delegate {
				positive_btn.Enabled = true;
			});
			// The field starts empty once it is wired up.
			mInput_mc.Text = string.Empty;
		}
	}
}
