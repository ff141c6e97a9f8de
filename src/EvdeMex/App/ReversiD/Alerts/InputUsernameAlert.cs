/*
 * Builds an alert for changing the user name, prefilled with the current name. InitBody adds the
 * title, message, close and complete buttons, and the name field bound to the complete button. The
 * constructor then sets the initial text and calls Layout, and Username returns the edited text.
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
	public class InputUsernameAlert : AbstractAlert
	{
		InputUsernameView mInput_mc;
		AlertButton mComplete_btn;

		public InputUsernameAlert(string username, Action<IAlert, int> callback)
			: base(callback)
		{
			InitBody();
			// This has to follow InitBody, which creates mInput_mc. A null username becomes an
			// empty string.
			mInput_mc.Text = username != null ? username : string.Empty;
			Layout();
		}

		public override void Destroy()
		{
			mInput_mc.Destroy();
			mInput_mc = null;
			base.Destroy();
		}

		public string Username
		{
			get{ return mInput_mc.Text;}
		}

		protected override void AlignAssets()
		{
			AlignTitleLine();
		}

		protected override MovieClip CreateBody()
		{
			MovieClip alert = Linkage("InputUsernameAlertView");
			return alert.getChildByName<MovieClip>("body_mc");
		}

		void InitBody()
		{
			InitLines();
			AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.USER_NAME_INPUT), 53);
			AddMessage(AlertDefinition.EnumToMessage(AlertDefinition.Message.USER_NAME_INPUT_NEW), 305f);
			AddButtons();
			// The field takes mComplete_btn, which AddButtons has just assigned.
			AddInputField(mComplete_btn);
		}

		void AddButtons()
		{
			AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("close_btn"), false, CLOSE_LABEL);
			mComplete_btn = AddAlertButton(POSITIVE_INDEX, AlertDefinition.EnumToLabel(AlertDefinition.Label.INPUT_COMPLETE), AlertButtonStyle.DARK_BROWN_1, mBody_mc.AsMovieClip("complete_btn"));
		}

		void AddInputField(AlertButton positive_btn)
		{
			mInput_mc = new InputUsernameView(mBody_mc.AsMovieClip("input_mc"));
			mBody_mc.addChild(mInput_mc);
			// The field is bound to the complete button with 1 as the third argument and no extra
			// callback.
			SetUpInputField(mInput_mc, positive_btn, 1, null);
		}
	}
}
