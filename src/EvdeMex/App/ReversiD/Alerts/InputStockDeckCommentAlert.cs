/*
 * Builds a save-deck alert with a comment field limited to MAX_LENGTH characters, save and close
 * buttons, and a favourite check box. InitBody formats the message with the deck name and the
 * limit, then creates the buttons and check box, adds the check box label, and adds the input
 * field. CheckedFavorite mirrors the visibility of the check mark clip, and Comment reads and
 * writes the field's text.
 */
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;
using System;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Alerts
{
	public class InputStockDeckCommentAlert : AbstractAlert
	{
		/// <summary>
		/// Used both as the field's length cap and as a placeholder in the message, so the two
		/// always agree.
		/// </summary>
		const int MAX_LENGTH = 30;

		InputTextView mInput_mc;
		MovieClip mCheck_btn;
		MovieClip mChecked_mc;
		AlertButton mSave_btn;
		UIButton mCheckButton;

		public InputStockDeckCommentAlert(string deckname, Action<IAlert, int> callback)
			: base(callback)
		{
			InitBody(deckname);
			Layout();
		}

		public bool CheckedFavorite
		{
			// The check state lives only in the visibility of mChecked_mc; there is no separate
			// flag.
			get { return mChecked_mc.visible; }
			set { mChecked_mc.visible = value; }
		}

		public override void Destroy()
		{
			// The check box wrapper and the input view are destroyed before the base teardown.
			mCheckButton.Destroy();
			mInput_mc.Destroy();
			mInput_mc = null;
			base.Destroy();
		}

		public string Comment
		{
			get{ return mInput_mc.Text; }
			set{ mInput_mc.Text = value; }
		}

		protected override void AlignAssets()
		{
			AlignTitleLine();
		}

		protected override MovieClip CreateBody()
		{
			MovieClip alert = Linkage("InputDeckStorageCommentAlertView");
			return alert.getChildByName<MovieClip>("body_mc");
		}

		void InitBody(string deckname)
		{
			InitLines();
			AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.DECK_SAVE), 53);
			// The message template gets the deck name and MAX_LENGTH, in that order.
			AddMessage(string.Format(AlertDefinition.EnumToMessage(AlertDefinition.Message.STOCK_DECK_SAVE_POSSIBLE), deckname, MAX_LENGTH), 305f);
			AddButtons(AlertDefinition.EnumToLabel(AlertDefinition.Label.SAVE), AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE));
			// The label goes inside the check button clip at (145, 45) relative to that clip.
			// mCheck_btn is assigned in AddButtons, so this call has to come after it.
			AddTextField(145f, 45f, "追加到最愛中保存", mCheck_btn);
			AddInputField(mSave_btn);
		}

		void AddButtons(string positiveLabel, string negativeLabel)
		{
			// Save and close are registered under POSITIVE_INDEX and NEGATIVE_INDEX.
			mSave_btn = AddAlertButton(POSITIVE_INDEX, positiveLabel, AlertButtonStyle.DARK_BROWN_2, mBody_mc.AsMovieClip("yes_btn"));
			AddAlertButton(NEGATIVE_INDEX, negativeLabel, AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("no_btn"));
			mCheck_btn = mBody_mc.AsMovieClip("check_btn");
			mChecked_mc = mCheck_btn.AsMovieClip("checked_mc");
			// Sets the check mark to the opposite of its visibility in the asset.
			mChecked_mc.visible = !CheckedFavorite;
			// Each tap flips the check mark's visibility.
			mCheckButton = new UIButton(mCheck_btn, (sender) => {
				mChecked_mc.visible = !mChecked_mc.visible;
				CheckedFavorite = mChecked_mc.visible;
			});
		}

		void AddTextField(float toX, float toY, string message, MovieClip parent_mc)
		{
			TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC,
				ReversidText.COLOR_BROWN_DARK, 42, TextFieldAlign.LEFT, true);
			UnityTTFBitmapTextField label = ReversidText.CreateField(format);
			// The label is a fixed 500 wide, left-aligned and word-wrapped, so longer text moves
			// onto further lines.
			label.width = 500;
			label.text = message;
			label.x = toX;
			label.y = toY;
			parent_mc.addChild(label);
		}

		void AddInputField(AlertButton positive_btn)
		{
			mInput_mc = new InputTextView(mBody_mc.AsMovieClip("input_mc"), true, 50, MAX_LENGTH);
			mInput_mc.InputField.multiline = true;
			mInput_mc.InputField.textFormat.wordWrap = true;
			mInput_mc.InputField.textFormat.align = TextFieldAlign.LEFT;
			mInput_mc.InputField.textFormat.swfTTFLineMultiplier = 1.1f;
			mBody_mc.addChild(mInput_mc);
			// This callback sets Enabled to true every time, with no check on the text.
			SetUpInputField(mInput_mc, positive_btn, 0, delegate {
				positive_btn.Enabled = true;
			});
			// The comment starts empty once the field is wired up.
			mInput_mc.Text = string.Empty;
		}
	}
}
