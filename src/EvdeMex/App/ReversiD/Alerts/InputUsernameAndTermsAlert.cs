/*
 * Builds the first-time user name alert, with a name field, a terms button, a terms check box and
 * an OK button. InitBody creates the buttons and check box, then the name field, whose change
 * callback refreshes the OK button. The terms button closes the alert with TERMS_INDEX as its
 * selected index. AlignAssets moves the lower assets down by a fixed offset after the title is
 * aligned.
 */
using pumpkin.display;
using System;

using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Alerts
{
	public class InputUsernameAndTermsAlert : AbstractAlert
	{
		/// <summary>
		/// A selected index outside the button indices, used when the alert closes through the
		/// terms button.
		/// </summary>
		public const int TERMS_INDEX = 10;

		UIButton mTermsButton;
		UIButton mCheckButton;

		InputUsernameView mInput_mc;
		AlertButton mOK_btn;

		MovieClip mCheck_btn;
		MovieClip mChecked_mc;
		MovieClip mTerms_btn;

		public InputUsernameAndTermsAlert(Action<IAlert, int> callback)
			: base(callback)
		{
			InitBody();
			Layout();
		}

		public bool CheckedTerm
		{
			get { return mChecked_mc.visible; }
			set { mChecked_mc.visible = value; }
		}

		public override void Destroy()
		{
			mTermsButton.Destroy();
			mCheckButton.Destroy();
			mInput_mc.Destroy();
			mInput_mc = null;
			base.Destroy();
		}

		public string Username
		{
			get { return mInput_mc.Text; }
			set { mInput_mc.Text = value; }
		}

		public bool ValidateUsername
		{
			// The name view decides validity; UpdateOKButton also relies on it.
			get { return mInput_mc.Valid; }
		}

		protected override void AlignAssets()
		{
			AlignTitleLine();
			// These moves add to the current positions, so each call to AlignAssets shifts the
			// five assets another 110 units down.
			float py = 110;
			mInput_mc.y += py;
			mCheck_btn.y += py;
			mTerms_btn.y += py;
			mHLine_2_mc.y += py;
			mOK_btn.y += py;
			mOK_btn.Button.Update(6);
		}

		protected override MovieClip CreateBody()
		{
			MovieClip alert = Linkage("InputUsernameAndTermsAlert");
			return alert.getChildByName<MovieClip>("body_mc");
		}

		void InitBody()
		{
			InitLines();
			AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.USER_NAME_INPUT), 53);
			// A wider message width, 325, than the other input alerts, which use 305.
			AddMessage(AlertDefinition.EnumToMessage(AlertDefinition.Message.USER_NAME_INPUT_FIRST), 325f);
			AddButtons();
			AddInputField(mOK_btn);
		}

		void AddButtons()
		{
			mOK_btn = AddAlertButton(POSITIVE_INDEX, AlertDefinition.EnumToLabel(AlertDefinition.Label.INPUT_COMPLETE), AlertButtonStyle.DARK_BROWN_2, mBody_mc.AsMovieClip("ok_btn"));

			mTerms_btn = mBody_mc.AsMovieClip("terms_btn");
			mCheck_btn = mBody_mc.AsMovieClip("check_btn");
			mChecked_mc = mCheck_btn.AsMovieClip("checked_mc");
			// The check mark keeps whatever visibility the asset gives it.
			mChecked_mc.visible = CheckedTerm;
			mTermsButton = new UIButton(mTerms_btn, (sender) => {
				// The keyboard is closed before the index is set and the alert closes, so it isn't
				// left open after the alert is gone.
				mInput_mc.CloseKeyboard();
				SelectedIndex = TERMS_INDEX;
				Close();
			});
			mCheckButton = new UIButton(mCheck_btn, (sender) => {
				mChecked_mc.visible = !mChecked_mc.visible;
				CheckedTerm = mChecked_mc.visible;
				// The OK state is refreshed after every toggle, though it depends only on the
				// name's validity.
				UpdateOKButton();
			});
		}

		void AddInputField(AlertButton positive_btn)
		{
			mInput_mc = new InputUsernameView(mBody_mc.AsMovieClip("input_mc"));
			// The field is nudged 13 units up, but only when the view exposes one.
			if (mInput_mc.InputField != null){
				mInput_mc.InputField.y -= 13;
			}
			mBody_mc.addChild(mInput_mc);
			SetUpInputField(mInput_mc, positive_btn, 1, delegate
				{
					UpdateOKButton();
				});
		}

		void UpdateOKButton()
		{
			// OK enablement follows only the name's Valid flag; the check box state is exposed
			// separately through CheckedTerm.
			mOK_btn.Enabled = mInput_mc.Valid;
		}
	}

}
