/*
 * Builds a label showing a black-and-white match team's main reward. The constructor picks the
 * plate frame from the team, places a reward thumbnail in "reward_mc" and a text field in
 * "text_mc". Destroy tears down the thumbnail it created.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// The main reward of a black-and-white match team: the team's label plate (frame 1 black,
	/// frame 2 white), the reward's thumbnail and its text.
	/// </summary>
	public class BWMatchRewardLabel : AppDisplayObjectContainer
	{
		private RewardThumbnail mReward_mc;

		public BWMatchRewardLabel(ImmutableRewardModel reward, BWMatchTeam team)
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BWMATCH, "BWMatchRewardLabel"));
			// Both W and WHITE select frame 2. Every other team value selects frame 1.
			AssetAsMovieClip.gotoAndStop(team == BWMatchTeam.W || team == BWMatchTeam.WHITE ? 2 : 1);

			mReward_mc = new RewardThumbnail(true, false, false);
			mReward_mc.Update(reward);
			AsMovieClip(mAsset_mc, "reward_mc").addChild(mReward_mc);

			var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 30, TextFieldAlign.LEFT, true, 1.2f);
			var text_txt = ReversidText.CreateField(format);
			// The text field is a fixed box of 500 by 80.
			text_txt.width = 500;
			text_txt.height = 80;
			// A null reward or a null reward text both show as an empty string.
			text_txt.text = reward == null ? string.Empty : (reward.Text ?? string.Empty);
			AsMovieClip(mAsset_mc, "text_mc").addChild(text_txt);
		}

		public override void Destroy()
		{
			// The thumbnail is created by this class, so it is destroyed here before the
			// container's own teardown.
			mReward_mc.Destroy();
			base.Destroy();
		}
	}
}
