/*
 * Event-area cell that shows the rule label by default, picks its frame from the event type and
 * places the flag and notification icons for the event asset.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.display;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
    using DisplayObjectContainer = pumpkin.display.DisplayObjectContainer;
    using AppDisplayObjectContainer = EvdeMex.App.ReversiD.Views.AppDisplayObjectContainer;

    public class BattleAreaEventCell : BattleAreaCell
    {
        public BattleAreaEventCell(Action<ITableCell> selectedCallback)
            : base(selectedCallback)
        {
        }

        protected override bool PreferredRuleLabelHidden
        {
            get
            {
                return false;
            }
        }

        protected override void UpdateFrame()
        {
            // The frame number is the event type's integer value, except that every cup colosseum
            // area uses the CP frame, so a CD, CT or CW cup event shows the same frame as a CP
            // event.
            var typeIntValue = (int)TargetArea.EventType;
            if (TargetArea.IsCupColosseum)
            {
                typeIntValue = (int)BattleEventType.CP;
            }
            mFrame_mc.gotoAndStop(typeIntValue);
        }

        protected override void AddBattleFlagIcon()
        {
            base.AddBattleFlagIcon();
            mBattleFlagIconView.x = 285;
            mBattleFlagIconView.y = 7;
        }

        protected override void AddNotificationIcon()
        {
            base.AddNotificationIcon();
            mNotificationIconView.x = -22;
            mNotificationIconView.y = -15;
        }
    }
}
