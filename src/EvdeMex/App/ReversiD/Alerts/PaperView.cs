/*
 * Shows a title and message on the alert paper without acting as a modal. ShowAt and Destroy do
 * nothing, and Layout hides the background and puts the body at 0,0 of whatever container holds
 * this object.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Alerts {
public class PaperView : Alert {
	public PaperView(string title, string message) {
		// ------------------------------------------------
		// construct bodies
		// ------------------------------------------------
		InitBody(title, message);
		Layout();
	}

	// ------------------------------------------------
	// alert methods
	// ------------------------------------------------
	public override void ShowAt(DisplayObjectContainer target_mc, string se) {}

	public override void Destroy() {}

	// ------------------------------------------------
	// validation
	// ------------------------------------------------
	protected override void Layout() {
		base.Layout();
		mBg_mc.visible     = false;
		mBody_mc.x         = 0f;
		mBody_mc.y         = 0f;
	}
}

}
