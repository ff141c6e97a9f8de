/*
 * Shows one frame of an icon movie clip chosen by a CupTitleId. The constructor builds the clip,
 * and Update can switch it later.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;


namespace EvdeMex.App.ReversiD.Main.Views
{
	
	public class CupTitleIdIconView : AppDisplayObjectContainer
	{
		public CupTitleIdIconView(CupTitleId id = CupTitleId.UNKNOWN)
		{
			
			mIcon_mc = IconFactory.CupTitleId(id);

			AddAsset(mIcon_mc);

			Update(id);
		}

		public CupTitleId Id { get; private set; }

		public override void Destroy()
		{
			base.Destroy();
		}

		public void Update(CupTitleId id)
		{
			Id = id;

			var type = (int)Id;
			// An enum value of 0 hides the icon. Any other value is used directly as the frame
			// number, so value 3 shows frame 3.
			if (type == 0)
			{
				mIcon_mc.visible = false;
			}
			else
			{
				mIcon_mc.visible = true;
				mIcon_mc.gotoAndStop(type);
			}
		}

		private MovieClip mIcon_mc;
	}
}
