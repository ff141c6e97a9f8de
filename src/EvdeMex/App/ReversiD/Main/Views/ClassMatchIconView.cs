/*
 * Shows a class-match emblem, picking the timeline frame from the class id, with an optional
 * class-rank badge taken from a child clip. Create loads the generic icon asset and then selects
 * the frame for the given class. The badge can be hidden while measuring, so layouts can use the
 * emblem's own width.
 */
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class ClassMatchIconView : AppDisplayObjectContainer
	{
		ClassMatchIconView(MovieClip asset) : base(asset)
		{
		}

		ClassMatchIconView(MovieClip asset, ClassMatchId classId, string lastClassRankId) : base(asset)
		{
			Show(classId, lastClassRankId);
		}

		public static ClassMatchIconView Create(ClassMatchId lastClassId, string classRankId = null)
		{
			// The asset is always created for UNKNOWN; the real class is applied afterwards by
			// moving to the frame numbered by the class id.
			var asset = IconFactory.Class(ClassMatchId.UNKNOWN);
			return new ClassMatchIconView(asset, lastClassId, classRankId);
		}

		public void Show(ClassMatchId classId, string lastClassRankId = null)
		{
			var asset = (MovieClip)mAsset_mc;
			var frame = (int)classId;
			asset.gotoAndStop(frame);
			// The rank badge is refreshed on every Show, so a later call can change both the
			// emblem and the badge.
			AddClassRankIcon(lastClassRankId);
		}

		MovieClip mIcon_mc;

		public override void Destroy()
		{
			base.Destroy();
		}

		public float GetBaseWidth()
		{
			if(mIcon_mc != null) {
				mIcon_mc.visible = false;
			}
			var width = this.width;
			if(mIcon_mc != null) {
				mIcon_mc.visible = true;
			}
			return width;
		}

		void AddClassRankIcon(string lastClassRankId)
		{
			// Returns early when the asset has no rank child clip, and mIcon_mc then stays null,
			// which GetBaseWidth allows for.
			mIcon_mc = AsMovieClip(mAsset_mc, "Icon_ClassRanking");
			if(mIcon_mc == null) {
				return;
			}
			if(string.IsNullOrEmpty(lastClassRankId)) {
				// not rank.
				mIcon_mc.gotoAndStop(101);
			} else {
				// A non-empty rank id is used as a frame label, not as a frame number.
				mIcon_mc.gotoAndStop(lastClassRankId);
			}
			// Re-adding the badge to mAsset_mc places it above the emblem.
			mAsset_mc.addChild(mIcon_mc);
		}
	}
}
