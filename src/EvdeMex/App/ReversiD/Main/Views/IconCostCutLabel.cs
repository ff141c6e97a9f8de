/*
 * Turns a signed cost-cut value into colored, signed text next to an icon. It wraps an IconLabel
 * whose label is right-aligned within the given width.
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
	public class IconCostCutLabel : AppDisplayObjectContainer
	{
		private IconLabel mIconLabel_mc;

		public IconCostCutLabel(float maxWidth)
		{
			AddChildren(maxWidth);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void Update(DisplayObject icon_mc, int costCut)
		{
			if (costCut != 0)
			{
				// Positive and negative values each get their own color; zero falls through to the
				// grey below.
				var color = costCut > 0 ? 0xEB6100 : 0x197FCC;
				mIconLabel_mc.LabelColor = ColorUtils.HexToColor(color);
			}
			else
			{
				// グレー
				mIconLabel_mc.LabelColor = ColorUtils.HexToColor(0xCCCCCC);
			}

			// A positive costCut is printed with "-" and a negative one with "+": 3 shows as "-3",
			// -2 as "+2", and 0 as "±0".
			var hasMinus = costCut > 0;
			var cost = Mathf.Abs(costCut).ToString();
			if (costCut == 0)
			{
				cost = "±" + cost;
			}
			else if (hasMinus)
			{
				cost = "-" + cost;
			}
			else
			{
				cost = "+" + cost;
			}
			mIconLabel_mc.Update(icon_mc, cost);
			icon_mc.y = 3;
		}

		private void AddChildren(float maxWidth)
		{
			mIconLabel_mc = new IconLabel(maxWidth);
			mIconLabel_mc.LabelAlign = TextFieldAlign.RIGHT;
			addChild(mIconLabel_mc);
		}
	}
}
