/*
 * One rule row. It shows an IconLabel with a 51-pixel icon and text, or, when either is missing,
 * the asset's placeholder clip instead. The IconLabel is placed relative to the placeholder so
 * both occupy the same spot.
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
	public class RuleCell : AppDisplayObjectContainer
	{
		private IconLabel mIconLabel_mc;
		private MovieClip mRulePlaceholder_mc;

		public RuleCell()
		{
			AddChildren();
		}

		public override void Destroy()
		{
			RemoveIconLabel();
			base.Destroy();
		}

		public void Update(DisplayObject icon_mc, string label)
		{
			// Exactly one of the placeholder and the icon label is visible. While hidden, the icon
			// label keeps whatever icon it last showed, since its Update is skipped.
			mRulePlaceholder_mc.visible = icon_mc == null || label == null;
			mIconLabel_mc.visible = !mRulePlaceholder_mc.visible;

			if (mRulePlaceholder_mc.visible)
			{
				return;
			}

			// Every icon is forced to 51 by 51 regardless of its own size.
			icon_mc.width = 51;
			icon_mc.height = 51;

			mIconLabel_mc.Update(icon_mc, label);
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TOWER, "RuleCell"));
			mRulePlaceholder_mc = AsMovieClip(mAsset_mc, "placeholder_mc");
			AddIconLabel();
		}

		private void AddIconLabel()
		{
			mIconLabel_mc = new IconLabel(width);
			mAsset_mc.addChild(mIconLabel_mc);
			// Offsets of -5 and -1 from the placeholder's position; the label gets the cell's full
			// width.
			mIconLabel_mc.x = mRulePlaceholder_mc.x - 5;
			mIconLabel_mc.y = mRulePlaceholder_mc.y - 1;
		}

		private void RemoveIconLabel()
		{
			if (mIconLabel_mc != null)
			{
				mIconLabel_mc.Destroy();
				mAsset_mc.removeChild(mIconLabel_mc);
				mIconLabel_mc = null;
			}
		}

	}
}
