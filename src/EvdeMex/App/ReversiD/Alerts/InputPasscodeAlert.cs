/*
 * Builds an alert that collects a contact ID and an 8-character passcode, with fixed title,
 * message and label text. InitBody adds the labels and buttons, then the passcode field, then the
 * contact ID field, and finally derives mKeyboardOpenY from the contact field's position. Both
 * fields call ValidateCompleteButton, so the complete button reflects both inputs together.
 * ContactId and Passcode expose the entered text.
 */
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;
using System;
using UnityEngine;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Alerts
{
	public class InputPasscodeAlert : AbstractAlert
	{
		/// <summary>
		/// The passcode field's length limit and the minimum length ValidateCompleteButton
		/// requires.
		/// </summary>
		public const int PASSCODE_LENGTH = 8;
		/// <summary>
		/// The contact ID field's length limit.
		/// </summary>
		public const int CONTACT_ID_MAX_LENGTH = 11;

		InputContactIdView mInputContactId_mc;
		InputPasscodeView mInputPasscode_mc;
		AlertButton mComplete_btn;

		public InputPasscodeAlert(Action<IAlert, int> callback)
			: base(callback)
		{
			InitBody();
			Layout();
		}

		public override void Destroy()
		{
			mInputContactId_mc.Destroy();
			mInputContactId_mc = null;
			mInputPasscode_mc.Destroy();
			mInputPasscode_mc = null;
			base.Destroy();
		}

		public string ContactId
		{
			get{ return mInputContactId_mc.Text; }
		}

		public string Passcode
		{
			get{ return mInputPasscode_mc.Text; }
		}

		protected override MovieClip CreateBody()
		{
			MovieClip alert = Linkage("InputPasscodeAlertView");
			return alert.getChildByName<MovieClip>("body_mc");
		}

		protected override void AlignAssets()
		{
			AlignTitleLine();
		}

		void InitBody()
		{
			InitLines();
			AddTitle("引継ぎパスワードの入力", 53);
			AddMessage("事前に発行したお問い合わせID・引継ぎパスワードを入力してください。", 305f);
			AddLabels();
			// Buttons must exist before either input field, because both fields bind to
			// mComplete_btn.
			AddButtons();
			AddInputPasscodeField();
			AddInputContactIdField();
			// This reads the contact field's y, so it must follow AddInputContactIdField. For
			// example, a y of 600 with a MIN_SCALE of 0.5 gives −600 × 0.5 × 0.5 = −150.
			mKeyboardOpenY = -mInputContactId_mc.y * 0.5f * LayoutUtils.MIN_SCALE;
		}

		void AddLabels()
		{
			// One centred format is shared by both labels. Each label spans the inner width, one
			// at y 505 and one at y 730.
			TextFormat labelFormat = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC,
				ReversidText.COLOR_BROWN_DARK, 42, TextFieldAlign.CENTER, false);

			UnityTTFBitmapTextField label0 = ReversidText.CreateField(labelFormat);
			label0.width = InnerWidth;
			label0.x = InnerLeft;
			label0.y = 505f;
			label0.text = "お問い合わせID";
			mBody_mc.addChild(label0);

			UnityTTFBitmapTextField label1 = ReversidText.CreateField(labelFormat);
			label1.width = InnerWidth;
			label1.x = InnerLeft;
			label1.y = 730f;
			label1.text = "引継ぎパスワード";
			mBody_mc.addChild(label1);
		}

		void AddButtons()
		{
			AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("close_btn"), false, CLOSE_LABEL);
			mComplete_btn = AddAlertButton(POSITIVE_INDEX, "入力完了", AlertButtonStyle.DARK_BROWN_1, mBody_mc.AsMovieClip("complete_btn"));
		}

		void AddInputPasscodeField()
		{
			mInputPasscode_mc = new InputPasscodeView(mBody_mc.AsMovieClip("inputPasscode_mc"),
				75, InputPasscodeAlert.PASSCODE_LENGTH);
			mBody_mc.addChild(mInputPasscode_mc);
			SetUpInputField(mInputPasscode_mc, mComplete_btn, InputPasscodeAlert.PASSCODE_LENGTH, ValidateCompleteButton);
		}

		void AddInputContactIdField()
		{
			mInputContactId_mc = new InputContactIdView(mBody_mc.AsMovieClip("inputUserId_mc"),
				75, InputPasscodeAlert.CONTACT_ID_MAX_LENGTH);
			mBody_mc.addChild(mInputContactId_mc);
			SetUpInputField(mInputContactId_mc, mComplete_btn, InputPasscodeAlert.CONTACT_ID_MAX_LENGTH, ValidateCompleteButton);
		}

		void ValidateCompleteButton() {
			// Enabled only when the contact ID is non-empty and the passcode has at least
			// PASSCODE_LENGTH characters. For example, a 7-character passcode keeps it disabled
			// even when a contact ID is present.
			mComplete_btn.Enabled = mInputContactId_mc.Text.Length > 0 && mInputPasscode_mc.Text.Length >= InputPasscodeAlert.PASSCODE_LENGTH;
		}
	}
}
