/*
 * Cell for grand battle areas. It chooses between two fixed frames, shows the rule label and uses
 * the small new-flag icon. After each layout pass it moves the flag icon right when the
 * notification icon has width.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    using AppDisplayObjectContainer = EvdeMex.App.ReversiD.Views.AppDisplayObjectContainer;

    public class BattleAreaGrandBattleCell : BattleAreaCell
    {
        /// <summary>
        /// Frame numbers in the shared frame clip; UpdateFrame uses the exchanged frame for STORE
        /// type areas and the other for every other type.
        /// </summary>
        private static readonly int GRAND_BATTLE_FRAME = 12;
        private static readonly int EXCHANGED_GRAND_BATTLE_FRAME = 13;

        public BattleAreaGrandBattleCell()
            : this(null)
        {
        }

        public BattleAreaGrandBattleCell(Action<ITableCell> selectedCallback)
            : base(selectedCallback)
        {
        }

        protected override void Layout()
        {
            // Layout runs at the end of Update, after the notification icon has been updated, so
            // this width test sees the current state: any positive width puts the flag at x 60,
            // otherwise at 20.
            base.Layout();
            //MEMO:BattleFlagIconの配置は無条件でNotificationIconの幅を見ている
            mBattleFlagIconView.x = mNotificationIconView.width > 0 ? 60 : 20;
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
            var frame = TargetArea.EventType == BattleEventType.STORE ? EXCHANGED_GRAND_BATTLE_FRAME : GRAND_BATTLE_FRAME;
            mFrame_mc.gotoAndStop(frame);
        }

        protected override void AddBattleFlagIcon()
        {
            base.AddBattleFlagIcon();
            mBattleFlagIconView.IsSmallNewIcon = true;
            mBattleFlagIconView.ClearIconOffsetX = -15;
            // Only y sticks here; the x of the flag icon is set by Layout on every pass.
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
