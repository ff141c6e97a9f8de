/*
 * Decorates the CPU quest button's clip with a rotating bonus message bar. The bar is created only
 * when a bonus list is given and reports Exist. IsBonusDisplay tells the header whether that bar
 * exists, and Update advances its message each time it is called.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Common.Views;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Caches;
	using EvdeMex.App.ReversiD.Models;
	using EvdeMex.App.ReversiD.Views;
	using pumpkin.display;
	using pumpkin.swf;
	using pumpkin.text;
	using UnityEngine;
	public class VsCpuQuestButtonView : AppDisplayObjectContainer
	{
		private RotationMessageDurationView mMessage_mc;

		public VsCpuQuestButtonView(MovieClip asset, ImmutableBonusListModel bonusList) : base(asset)
		{
			AddChildren(bonusList);
			Layout();
		}

		public bool IsBonusDisplay
		{
			get { return mMessage_mc != null; }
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
			// Without a bonus bar this is a no-op, so callers may call it unconditionally.
			if (mMessage_mc != null)
			{
				mMessage_mc.AnimateNextMessage();
			}
		}

		private void AddChildren(ImmutableBonusListModel bonusList)
		{
			if (bonusList != null && bonusList.Exist)
			{
				mMessage_mc = RotationMessageDurationView.CreateFooterDurationBar();
				mMessage_mc.y = 177;
				mMessage_mc.Update(Color.white, 0, bonusList);
				mAsset_mc.addChild(mMessage_mc);
			}
		}
	}
}
