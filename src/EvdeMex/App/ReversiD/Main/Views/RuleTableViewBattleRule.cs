/*
 * Battle-rule section of the rule table. It wraps a clip supplied by the caller and shows a single
 * RuleCell that reports when retrying is disabled.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Common.Views;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Caches;
	using EvdeMex.App.ReversiD.Views;
	using pumpkin.display;
	using pumpkin.swf;
	using pumpkin.text;
	using UnityEngine;
	public class RuleTableViewBattleRule : AppDisplayObjectContainer
	{
		private RuleCell mRetryDisabled_mc;

		public RuleTableViewBattleRule(MovieClip asset) : base(asset)
		{
			AddChildren();
		}

		public override void Destroy()
		{
			RemoveRetryDisabled();
			base.Destroy();
		}

		public void Update(bool retryEnabled)
		{
			DisplayObject icon_mc = null;
			string label = null;

			// When retry is allowed, both values stay null and the cell falls back to its
			// placeholder. Only the disabled case shows an icon and the fixed label.
			if (!retryEnabled)
			{
				icon_mc = SelectMenuIconFactory.RetryDisabled();
				label = "無法重試";
			}

			mRetryDisabled_mc.Update(icon_mc, label);
		}

		private void AddChildren()
		{
			AddRetryDisabled();
		}

		private void AddRetryDisabled()
		{
			mRetryDisabled_mc = new RuleCell();
			// Fixed position inside the supplied section clip.
			mRetryDisabled_mc.x = 7;
			mRetryDisabled_mc.y = 66;
			mAsset_mc.addChild(mRetryDisabled_mc);
		}

		private void RemoveRetryDisabled()
		{
			if (mRetryDisabled_mc != null)
			{
				mRetryDisabled_mc.Destroy();
				mAsset_mc.removeChild(mRetryDisabled_mc);
				mRetryDisabled_mc = null;
			}
		}

	}
}
