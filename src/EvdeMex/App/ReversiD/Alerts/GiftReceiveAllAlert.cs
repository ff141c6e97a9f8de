/*
 * Builds a confirmation alert for receiving gifts in bulk, with three receive options and a close
 * button. The constructor stores the count, InitBody creates the title, message and buttons, and
 * Layout then positions them. AlignAssets stacks the buttons vertically. Each option button is
 * registered under one of the ALL, EXCLUDE_CARD or EXCLUDE_REINFORCE_CARD values, so these
 * constants identify which option was picked.
 */
using pumpkin.display;
using System;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Alerts
{
	public class GiftReceiveAllAlert : AbstractAlert
	{
		/// <summary>
		/// Button indices handed to AddAlertButton; callers compare the chosen index against these
		/// three values.
		/// </summary>
		public const int ALL = 0;
		public const int EXCLUDE_CARD = 1;
		public const int EXCLUDE_REINFORCE_CARD = 2;

		/// <summary>
		/// Substituted into the confirmation message; it must be set before InitBody runs.
		/// </summary>
		int mMaxCount = 0;
		AlertButton mAll_btn;
		AlertButton mExcludeCard_btn;
		AlertButton mExcludeReinforceCard_btn;
		AlertButton mClose_btn;

		public GiftReceiveAllAlert(int maxCount, Action<IAlert, int> callback)
			: base(callback)
		{
			mMaxCount = maxCount;
			// InitBody must run before Layout, because AlignAssets reads the buttons that InitBody
			// creates.
			InitBody();
			Layout();
		}

		public override void Destroy()
		{
			mAll_btn = null;
			mExcludeCard_btn = null;
			mClose_btn = null;
			base.Destroy();
		}

		protected override MovieClip CreateBody()
		{
			MovieClip alert = Linkage("AlertView");
			return alert.getChildByName<MovieClip>("body_mc");
		}

		protected override void AlignAssets()
		{
			AlignTitleLine();
			// Puts the second rule 60 units below the bottom of the message text, so a longer
			// message pushes everything under it down.
			mHLine_2_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 60f;
			AlignFooter(mHLine_2_mc);
			// Each button sits 20 units below the bottom of the one above. For example, with
			// mAll_btn at y 400 and height 100, this button lands at y 520.
			mExcludeCard_btn.Button.SetY(mAll_btn.y + mAll_btn.height + 20f);
			mExcludeReinforceCard_btn.Button.SetY(mExcludeCard_btn.y + mExcludeCard_btn.height + 20f);
			mClose_btn.Button.SetY(mExcludeReinforceCard_btn.y + mExcludeReinforceCard_btn.height + 20f);
		}

		void InitBody()
		{
			InitLines();
			AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.GIFT_RECEIVE_ALL), 53);
			string message = AlertDefinition.EnumToMessage(AlertDefinition.Message.GIFT_RECEIVEALL_CONFIRM);
			// The message template's placeholder takes mMaxCount.
			AddMessage(string.Format(message, mMaxCount), 320f);
			string mAllLabel = AlertDefinition.EnumToLabel(AlertDefinition.Label.RECEIVE_ALL);
			mAll_btn = AddAlertButton(ALL, mAllLabel, AlertButtonStyle.DARK_BROWN_1, null);
			// Centres the button horizontally. For example, a body 700 wide and a button 500 wide
			// give x = (700 − 500) × 0.5 = 100. The two buttons below are centred the same way.
			mAll_btn.x = (mBody_mc.width - mAll_btn.width) * 0.5f;
			string mExcludeCardLabel = AlertDefinition.EnumToLabel(AlertDefinition.Label.RECEIVE_ALL_EXCLUDE_CARD);
			mExcludeCard_btn = AddAlertButton(EXCLUDE_CARD, mExcludeCardLabel, AlertButtonStyle.DARK_BROWN_1, null);
			mExcludeCard_btn.x = (mBody_mc.width - mExcludeCard_btn.width) * 0.5f;
			string mExcludeReinforceCardLabel = AlertDefinition.EnumToLabel(AlertDefinition.Label.RECEIVE_ALL_EXCLUDE_REINFORCE_CARD);
			mExcludeReinforceCard_btn = AddAlertButton(EXCLUDE_REINFORCE_CARD, mExcludeReinforceCardLabel, AlertButtonStyle.DARK_BROWN_1, null);
			mExcludeReinforceCard_btn.x = (mBody_mc.width - mExcludeReinforceCard_btn.width) * 0.5f;
			mClose_btn = AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, null, true, CLOSE_LABEL);
		}
	}
}
