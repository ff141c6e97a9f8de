/*
 * Base for a team result view that wraps a given asset clip. Its protected AddChildren builds a
 * team header behind the asset's other children, then finds the detail clip and sets the detail's
 * base frame from the team. The constructor builds nothing, so AddChildren must run before
 * mDetail_mc is read. Destroy removes the header first.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using DG.Tweening;
using LinkageSWF = EvdeMex.App.ReversiD.Assets.LinkageSWF;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public abstract class AbstractBWMatchYourResultView : AppDisplayObjectContainer
	{
		protected MovieClip mDetail_mc;
		private BWMatchYourResultViewHeader mHeader_mc;

		public AbstractBWMatchYourResultView(MovieClip asset_mc, BWMatchTeam team, string teamName) : base(asset_mc)
		{
		}

		public override void Destroy()
		{
			RemoveHeader();
			base.Destroy();
		}

		protected virtual void AddChildren(BWMatchTeam team, string teamName)
		{
			AddHeader(team, teamName);
			mDetail_mc = AsMovieClip(mAsset_mc, "detail");
			MovieClip base_mc = AsMovieClip(mDetail_mc, "base");
			// The frame number is the team enum's integer value.
			base_mc.gotoAndStop((int)team);
		}

		private void AddHeader(BWMatchTeam team, string teamName)
		{
			var headerAsset_mc = AsMovieClip(mAsset_mc, "header");
			mHeader_mc = new BWMatchYourResultViewHeader(headerAsset_mc, team, teamName);
			mAsset_mc.addChildAt(mHeader_mc, 0);
		}

		private void RemoveHeader()
		{
			if (mHeader_mc != null)
			{
				mHeader_mc.Destroy();
				mAsset_mc.removeChild(mHeader_mc);
				mHeader_mc = null;
			}
		}
	}
}
