/*
 * Quest cell that loads the QuestCell asset, turns off duration messages and picks its frame from
 * the boss tribe or a fixed bonus frame.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
    using DisplayObjectContainer = AppDisplayObjectContainer;

    public class BattleAreaQuestCell : BattleAreaCell
    {
        private static readonly int BONUS_FRAME = 4;

        public BattleAreaQuestCell(Action<ITableCell> selectedCallback)
            : base(selectedCallback)
        {
            // This runs after the base constructor has already built and placed the duration view,
            // so the view exists but Update and the rotation methods skip it.
            mDurationMessageEnabled = false;
        }

        protected override void UpdateFrame()
        {
            // Bonus areas always use frame 4; other areas use the boss tribe's integer value as
            // the frame number.
            var frame = TargetArea.IsBonusArea ? BONUS_FRAME : (int)TargetArea.AreaBossTribe;
            mFrame_mc.gotoAndStop(frame);
        }

        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "QuestCell");
        }

        protected override void AddLiliaIcon()
        {
            base.AddLiliaIcon();
            // Places the icon 70 units in from the frame's right edge, so it relies on mFrame_mc
            // having been looked up before this runs.
            mLiliaIcon_mc.x = mFrame_mc.width - 70;
            mLiliaIcon_mc.y = 45;
        }

        protected override void AddBattleFlagIcon()
        {
            base.AddBattleFlagIcon();
            mBattleFlagIconView.IsSmallNewIcon = true;
            mBattleFlagIconView.x = 860;
            mBattleFlagIconView.y = 20;
        }

        protected override void AddNotificationIcon()
        {
            base.AddNotificationIcon();
            mNotificationIconView.x = -12;
            mNotificationIconView.y = 10;
        }
    }
}
