/*
 * Decorates the class match button's clip with the season name in a bitmap font and a message bar
 * timed against the season. Whether the season is in its totalization phase at the given time
 * decides the bar's end time, its prefix and its rest-time text. The bar is always created, so
 * Update can advance it without a null check. seasonReport must be non-null.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Common.Views;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Views;
	using EvdeMex.App.ReversiD.Main.Models;
	using pumpkin.display;
	using pumpkin.text;
	using UnityEngine;
	using EvdeMex.App.ReversiD.Models;
	public class VsPlayerClassMatchButtonView : AppDisplayObjectContainer
	{
		private RotationMessageDurationView mMessage_mc;

		public VsPlayerClassMatchButtonView(MovieClip asset, double now, ISeasonReport seasonReport, ImmutableBonusListModel bonusList) : base(asset)
		{
			AddChildren(now, seasonReport, bonusList);
			Layout();
		}

		public override void Destroy()
		{
			if (mMessage_mc != null)
			{
				mMessage_mc.Destroy();
				mMessage_mc = null;
			}
			base.Destroy();
		}

		public void Update()
		{
			mMessage_mc.AnimateNextMessage();
		}

		private void AddChildren(double now, ISeasonReport seasonReport, ImmutableBonusListModel bonusList)
		{
			var isTotalization = seasonReport.IsTotalization(now);

			var seasonText = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100i, Align.LEFT, 1f);
			seasonText.String = seasonReport.DisplaySeasonName;
			seasonText.Size = 36;
			seasonText.x = 463;
			seasonText.y = 141;
			mAsset_mc.addChild(seasonText);

			// Gets the asset's current width, measured after the season name was added.
			mMessage_mc = new RotationMessageDurationView(null, 0, mAsset_mc.width);
			mMessage_mc.y = 200;
			if (isTotalization)
			{
				mMessage_mc.ToTimePrefix = "集計期間";
			}
			// During totalization the bar receives the totalization end time, otherwise the battle
			// end time.
			mMessage_mc.Update(ColorUtils.HexToColor(0xFFD740), isTotalization ? seasonReport.SeasonTotalizeToTime : seasonReport.SeasonBattleToTime, bonusList);
			if (isTotalization)
			{
				mMessage_mc.SetRestTime("集計中");
			}
			mAsset_mc.addChild(mMessage_mc);
		}
	}
}
