/*
 * Builds the cup screen's view for the preparation term by handing the PREPARATION term and the
 * cup info to the base class, then building the view and wiring its deck and detail buttons. When
 * the battle area has a positive point total, the AddChildren override adds a point badge above
 * the asset, holding an icon and the "<points>P" text. GetTopMargin then grows by the badge's
 * vertical offset so the content below leaves room for it. Destroy tears down the base first and
 * then releases the point text.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using System;
	using pumpkin.display;
	using UnityEngine;
	using Zenject;
	using EvdeMex.App.ReversiD;
	using EvdeMex.App.ReversiD.UIControls;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Common;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Main.Models;
	using EvdeMex.App.ReversiD.Main.Utils;
	using EvdeMex.App.ReversiD.Views;

	public class CupPreparationTermView : AbstractCupTermView
	{
		private MovieClip mPointContainer_mc;
		private BitmapFontDisplay mPoint_mc;

		public CupPreparationTermView(Rect rect, CupInfoModel info)
			: base(rect, BattleScheduleTerm.PREPARATION, info)
		{
			this.Build();
			this.InitButtons();
		}

		public override void Destroy()
		{
			base.Destroy();

			if (mPoint_mc != null)
			{
				mPoint_mc.Destroy();
				mPoint_mc = null;
			}
		}

		protected override void Layout()
		{
			base.Layout();
		}

		protected override MovieClip CreateAsset()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.CUP, "CupPreparationTermView");
		}

		protected override void AddChildren()
		{
			base.AddChildren();

			this.AddPointsIfExists();
		}

		protected override float GetTopMargin()
		{
			// Worked example: a badge 120 high sits at y = -120 - 80 = -200, so the margin is 100
			// + 200 = 300; with no badge the margin stays 100.
			return 100 + ((mPointContainer_mc == null) ? 0 : Math.Abs(mPointContainer_mc.y));
		}

		private void AddPointsIfExists()
		{
			// With zero or negative points no badge is made, mPointContainer_mc stays null, and
			// GetTopMargin falls back to its base value of 100.
			if (mCupInfo.BattleArea.Point <= 0)
			{
				return;
			}

			mPointContainer_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CUP, "CupColosseumPointView");
			// The badge is centred horizontally on the asset, and its negative y lifts it fully
			// above the asset's origin with an 80-unit gap.
			mPointContainer_mc.x = (mAsset_mc.width - mPointContainer_mc.width) * 0.5f;
			mPointContainer_mc.y = -mPointContainer_mc.height - 80f;
			mAsset_mc.addChild(mPointContainer_mc);

			mPoint_mc = BitmapFontDisplayFactory.Create(NumberStyle.SILVER164, mCupInfo.BattleArea.Point + "P");
			mPoint_mc.Size = 71f;

			var icon_mc = IconFactory.CupPoint_Circle(62f);

			var container = new DisplayObjectContainer();
			container.addChild(icon_mc);
			container.addChild(mPoint_mc);
			// The text sits 6 units to the right of the icon, so the group's width is the icon
			// width plus 6 plus the text width.
			mPoint_mc.x = icon_mc.width + 6;

			var base_mc = AppDisplayObjectContainer.AsMovieClip(mPointContainer_mc, "base_mc");
			// If the icon and text together are wider than the badge's base clip, the group is
			// shrunk to 60 less than the base width, and scaleY copies scaleX to keep its
			// proportions.
			if (container.width > base_mc.width)
			{
				this.addChild(container);
				container.width = base_mc.width - 60;
				container.scaleY = container.scaleX;
			}

			// Centres the group within base_mc after any shrink, so the measured width and height
			// are the scaled ones.
			container.x = (base_mc.width - container.width) * 0.5f;
			container.y = (base_mc.height - container.height) * 0.5f - 2; // icon_mc 専用調整
			base_mc.addChild(container);
		}

		private void InitButtons()
		{
			this.InitDeckButton();
			this.InitDetailButton();
		}
	}
}
