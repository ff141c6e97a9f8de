/*
 * Event cell for a world entry that also serves as a navigation-bar header frame: it accepts only
 * world models and shows either the world itself or its single event battle.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Interfaces;
using pumpkin.display;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BattleAreaWorldCell : BattleAreaEventCell, INavigationBarHeaderFrameDetail
    { 
        public BattleAreaWorldCell(Action<ITableCell> selectedCallback)
            : base(selectedCallback)
        {
        }

        public override void Update(IBattleArea battle)
        {
            // A model that is not an IBattleWorld is ignored, leaving TargetArea and every child
            // showing whatever the previous update set.
            var world = battle as IBattleWorld;
            if (world == null)
            {
                return;
            }
            if(world.HasMultipleAreas)
            {
                base.Update(world);
            }
            else
            {
                base.Update(world.AsEventBattle);
            }
        }

        public DisplayObject CreateHeaderFrameBase()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "BannerFrame");
        }

        public float GetDetailOffsetY()
        {
            return 0;
        }
    }
}
