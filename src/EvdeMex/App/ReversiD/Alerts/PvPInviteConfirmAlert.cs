/*
 * Asks whether to accept a PvP invitation, showing the opponent in the header and yes and no
 * buttons in the footer. A countdown sits on the yes button; when it runs out, it selects
 * NEGATIVE_INDEX exactly as pressing no does. The countdown starts only at the end of the
 * constructor, after InitBody has created it and Layout has run.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Alerts {

public class PvPInviteConfirmAlert : AbstractAlert {
	private IPvPBattleOpponent   mOpponent;
	private UIShiftDownButton    mNoButton;
	private UIShiftDownButton    mYesButton;
	private MovieClip            mHeader_mc;
	private OpponentPreviewCell  mOpponent_mc;
	private CountDownView        mCountDown_mc;
	private MovieClip            mFooter_mc;
	// ------------------------------------------------
	// construct/destruct
	// ------------------------------------------------
	public PvPInviteConfirmAlert(IPvPBattleOpponent opponent,
	                             PvPReadyType       type,
	                             int                timeoutSeconds,
	                             Action<IAlert, int> callback = null)
		: base(callback) {
		mOpponent   = opponent;
		InitBody();
		Layout();
		mCountDown_mc.StartCountDown(timeoutSeconds);
	}

	/// <summary>
	/// Each child object this alert created is destroyed before the base alert.
	/// </summary>
	public override void Destroy() {
		mYesButton.Destroy();
		mNoButton.Destroy();
		mCountDown_mc.Destroy();
		mOpponent_mc.Destroy();
		base.Destroy();
	}

	// ------------------------------------------------
	// protected methods
	// ------------------------------------------------
	protected override MovieClip CreateBody() {
		var view = Linkage("PvPInvitedAlertView");
		return view.getChildByName<MovieClip>("body_mc");
	}

	private void InitBody() {
		AddHeader();
		AddFooter();
		// The paper is hidden; this layout relies on the header and footer clips of
		// "PvPInvitedAlertView".
		mPaper_mc.visible = false;
	}

	private void AddHeader() {
		mHeader_mc = mBody_mc.AsMovieClip("header_mc");
		AddOpponent();
	}

	private void AddFooter() {
		mFooter_mc = mBody_mc.AsMovieClip("footer_mc");
		// The buttons must exist before AddCountDown runs, because it attaches the countdown to
		// the yes button's asset.
		AddButtons();
		AddCountDown();
	}

	private void AddOpponent() {
		mOpponent_mc   = new OpponentPreviewCell();
		mOpponent_mc.x = 1f;
		mOpponent_mc.y = 105f;
		mOpponent_mc.Update(mOpponent, true);
		mHeader_mc.addChild(mOpponent_mc);
	}

	private void AddCountDown() {
		// Only the finish callback acts; the per-tick callback, which receives the remaining
		// count, does nothing.
		mCountDown_mc = new CountDownView(CountDownType.NORMAL, () => Select(NEGATIVE_INDEX), (int rest) => {});
		mYesButton.Asset.addChild(mCountDown_mc);
		mCountDown_mc.x = 447;
		mCountDown_mc.y = 87;
		// Setting both width and height to 130 sizes the countdown as a 130 square on the yes
		// button.
		mCountDown_mc.width = mCountDown_mc.height = 130;
	}

	private void AddButtons() {
		var noButton = mFooter_mc.AsMovieClip("no_btn");
		mNoButton = new UIShiftDownButton(noButton, (sender) => {
			Select(NEGATIVE_INDEX);
		});
		var yesButton = mFooter_mc.AsMovieClip("yes_btn");
		mYesButton = new UIShiftDownButton(yesButton, (sender) => {
			Select(POSITIVE_INDEX);
		});
	}
}

}
