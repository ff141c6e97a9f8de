/*
 * Builds a battle-password entry alert whose message is chosen by the caller's Message value.
 * InitBody adds the title, the message, close and complete buttons, and a password field bound to
 * the complete button, and Layout runs afterwards. Password returns the entered text.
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
	public class InputPasswordAlert : AbstractAlert
	{
		InputPasswordView mInput_mc;
		AlertButton mComplete_btn;

		/// <summary>
		/// type selects only the message text; the title is always the battle-password title.
		/// </summary>
		public InputPasswordAlert(AlertDefinition.Message type, Action<IAlert, int> callback)
			: base(callback)
		{
			InitBody(type);
			Layout();
		}

		public override void Destroy()
		{
			mInput_mc.Destroy();
			mInput_mc = null;
			base.Destroy();
		}

		public string Password
		{
			// Reads the view's text, so calling it after Destroy fails because mInput_mc is null
			// then.
			get{ return mInput_mc.Text;}
		}

		protected override void AlignAssets()
		{
			AlignTitleLine();
		}

		protected override MovieClip CreateBody()
		{
			// Reuses the username alert's layout asset.
			MovieClip alert = Linkage("InputUsernameAlertView");
			return alert.getChildByName<MovieClip>("body_mc");
		}

		void InitBody(AlertDefinition.Message messageType)
		{
			InitLines();
			AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.BATTLE_PASSWORD_INPUT), 53);

			AddMessage(AlertDefinition.EnumToMessage(messageType), 305f);
			// Buttons are created first, because AddInputField takes mComplete_btn.
			AddButtons();
			AddInputField(mComplete_btn);
		}

		void AddButtons()
		{
			AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("close_btn"), false, CLOSE_LABEL);
			mComplete_btn = AddAlertButton(POSITIVE_INDEX, AlertDefinition.EnumToLabel(AlertDefinition.Label.INPUT_COMPLETE), AlertButtonStyle.DARK_BROWN_1, mBody_mc.AsMovieClip("complete_btn"));
		}

		void AddInputField(AlertButton positive_btn)
		{
			mInput_mc = new InputPasswordView(mBody_mc.AsMovieClip("input_mc"));
			mBody_mc.addChild(mInput_mc);
			// The field is bound to the complete button with 1 as the third argument and no extra
			// callback.
			SetUpInputField(mInput_mc, positive_btn, 1, null);
		}

	}
}
