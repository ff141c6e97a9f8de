/*
 * Wraps an evolution type icon at size 86, offset by half its width and height. It starts as
 * UNKNOWN, and Update moves it to the frame numbered by the given EvolutionType.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class EvolutionStateIcon : AppDisplayObjectContainer
	{
		private MovieClip	mIcon_mc;

		public EvolutionStateIcon() : base()
		{
			mIcon_mc				= IconFactory.CreateEvolutionTypeIcon(EvolutionType.UNKNOWN, 86.0f);
			mIcon_mc.mouseEnabled	= false;
			AddAsset(mIcon_mc);
			mIcon_mc.x				= mIcon_mc.width * 0.5f;
			mIcon_mc.y				= mIcon_mc.height * 0.5f;
		}

		public void Update(EvolutionType type)
		{
			mIcon_mc.gotoAndStop((int)type);
		}
	}
}
