/*
 * Builds an alert for entering or editing a deck name, prefilled with the current name. InitBody
 * creates the title, message, close and save buttons, and the name field bound to the save button.
 * The constructor then sets the initial text and calls Layout. DeckName reads the text back.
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
	public class InputDeckNameAlert : AbstractAlert
	{
		InputDeckNameView mInput_mc;
		AlertButton mComplete_btn;

		public InputDeckNameAlert(string deckName, Action<IAlert, int> callback)
			: base(callback)
		{
			InitBody();
			// This has to follow InitBody, which creates mInput_mc. A null deckName becomes an
			// empty string.
			mInput_mc.Text = deckName != null ? deckName : string.Empty;
			Layout();
		}

		public override void Destroy()
		{
			mInput_mc.Destroy();
			mInput_mc = null;
			base.Destroy();
		}

		public string DeckName
		{
			get{ return mInput_mc.Text; }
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

		void InitBody()
		{
			InitLines();
			AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.DECK_NAME_INPUT), 53);
			AddMessage(AlertDefinition.EnumToMessage(AlertDefinition.Message.DECK_NAME_INPUT), 305f);
			// Buttons come before the field, because AddInputField needs mComplete_btn to exist.
			AddButtons();
			AddInputField(mComplete_btn);
		}

		void AddButtons()
		{
			AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("close_btn"), false, CLOSE_LABEL);
			mComplete_btn = AddAlertButton(POSITIVE_INDEX, AlertDefinition.EnumToLabel(AlertDefinition.Label.SAVE), AlertButtonStyle.DARK_BROWN_1, mBody_mc.AsMovieClip("complete_btn"));
		}

		void AddInputField(AlertButton positive_btn)
		{
			mInput_mc = new InputDeckNameView(mBody_mc.AsMovieClip("input_mc"));
			mBody_mc.addChild(mInput_mc);
			// The field is bound to the save button with 1 as the third argument and no extra
			// callback.
			SetUpInputField(mInput_mc, positive_btn, 1, null);
		}
	}
}
