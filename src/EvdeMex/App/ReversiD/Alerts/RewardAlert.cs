/*
 * Shows a single reward under a title, with one centred close button. Each constructor reduces its
 * input to an ImmutableRewardModel and then calls Init. Init builds the title and a RewardCell,
 * adds the close button and runs Layout. AlignAssets places the cell under the first divider and
 * the second divider under the cell.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Alerts {

public class RewardAlert : AbstractAlert {
	// ------------------------------------------------
	// properties
	// ------------------------------------------------
	private string                mTitle;
	/// <summary>
	/// Default title size. The field initializer runs before any constructor body, so the titleSize
	/// constructor's override is already in place when Init runs.
	/// </summary>
	private int 			      mTitleSize = 53;
	private ImmutableRewardModel  mReward;
	private RewardCell            mReward_mc;

	// ------------------------------------------------
	// construct/destruct
	// ------------------------------------------------
	public RewardAlert(string title, ImmutableRewardModel reward, Action<IAlert, int> callback)
		: base(callback) {
		mReward = reward;
		Init(title);
	}
	public RewardAlert(string title, ImmutableCardModel card,Action<IAlert, int> callback)
		: base(callback) {
		// A single card or evolution item is shown as a reward of quantity 1.
		mReward = ImmutableRewardModel.CreateCard(card, 1);
		Init(title);
	}
	public RewardAlert(string title, IEvoItem evoItem,Action<IAlert, int> callback)
		: base(callback) {
		mReward = ImmutableRewardModel.CreateEvoItem(evoItem, 1);
		Init(title);
	}
	public RewardAlert(string title, ImmutableBeforeAfterModel<int> vc,Action<IAlert, int> callback)
		: base(callback) {
		// Only the gain is shown: VC of 500 before and 800 after gives a reward of 300. The gold
		// constructor does the same with long values.
		mReward = ImmutableRewardModel.CreateVC(vc.After - vc.Before);
		Init(title);
	}
	public RewardAlert(string title, ImmutableBeforeAfterModel<long> gold ,Action<IAlert, int> callback)
		: base(callback) {
		mReward = ImmutableRewardModel.CreateGold(gold.After - gold.Before);
		Init(title);
	}

	public RewardAlert(string title, int titleSize ,ImmutableRewardModel reward ,Action<IAlert, int> callback)
		: base(callback) {
		mReward = reward;
		mTitleSize = titleSize;
		Init(title);
	}

	// ------------------------------------------------
	// protected methods
	// ------------------------------------------------
	protected override MovieClip CreateBody() {
		var view = Linkage("AlertView");
		return view.getChildByName<MovieClip>("body_mc");
	}

	protected override void AlignAssets() {
		AlignTitleLine();
		// Without a first divider, the cell falls back to y 300.
		mReward_mc.y  = mHLine_1_mc != null ? mHLine_1_mc.y + 63f : 300f;
		mHLine_2_mc.y = mReward_mc.y + mReward_mc.height + 30f;
		AlignFooter(mHLine_2_mc);
	}

	// ------------------------------------------------
	// init
	// ------------------------------------------------
	private void Init(string title) {
		mTitle = title;
		InitBody();
		AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, null, true);
		Layout();
	}

	private void InitBody() {
		InitLines();
		AddTitle(mTitle, titleSize: mTitleSize);
		AddReward();
	}

	private void AddReward() {
		mReward_mc = new RewardCell();
		mReward_mc.Update(mReward, 42, 430f);
		mBody_mc.addChild(mReward_mc);
		// Only x is set here; AlignAssets sets y.
		mReward_mc.x = 145f;
	}
}

}
