/*
 * Shows a state icon for a battle: a "new" badge when the flag is NEW and a cleared mark when it
 * is CLEARED. Each icon is created the first time its state appears and is afterwards only shown
 * or hidden, so moving between states reuses both. IsSmallNewIcon and the offsets are read only
 * when an icon is created. They must therefore be set before the Update that first creates it.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BattleFlagIconView : AppDisplayObjectContainer
    {
        private BattleFlag mBattleFlag;
        private NewIcon mNew_mc;
        private MovieClip mClear_mc;

        public BattleFlagIconView()
        {
            AddAsset(); 
        }

        public bool IsSmallNewIcon {
            get;
            set;
        }

        public float ClearIconOffsetY{
            get;
            set;
        }

        public float ClearIconOffsetX{
            get;
            set;
        }

        public override void Destroy()
        {
            RemoveNew();
            RemoveClear();
            base.Destroy();
        }

        public void Update(BattleFlag flag)
        {
            mBattleFlag = flag;
            // Creation runs before the visibility updates so a freshly made icon is shown or
            // hidden for the current flag right away.
            AddNewIfRequired();
            AddClearIfRequired();
            UpdateNew();
            UpdateClear();
        }

        private void AddNewIfRequired()
        {
            if (mNew_mc != null || mBattleFlag != BattleFlag.NEW)
            {
                return;
            }
            mNew_mc = new NewIcon(NewIconType.CELL, true);
            if(IsSmallNewIcon){
                // Width 83 with the vertical scale matched to the horizontal keeps the icon's
                // proportions.
                mNew_mc.width = 83.0f;
                mNew_mc.scaleY = mNew_mc.scaleX;
            }
            mAsset_mc.addChild(mNew_mc);
        }

        private void UpdateNew()
        {
            if (mNew_mc == null)
            {
                return;
            }
            mNew_mc.visible = (mBattleFlag == BattleFlag.NEW);
        }

        private void RemoveNew()
        {
            if (mNew_mc == null)
            {
                return;
            }
            mNew_mc.Destroy();
            mNew_mc = null;
        }

        private void AddClearIfRequired()
        {
            if (mClear_mc != null || mBattleFlag != BattleFlag.CLEARED)
            {
                return;
            }
            mClear_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Cleared");
            mAsset_mc.addChild(mClear_mc);
            // With both offsets left at zero the mark sits at (24, -12).
            mClear_mc.x = 24 + ClearIconOffsetX;
            mClear_mc.y = -12 + ClearIconOffsetY;
        }

        private void UpdateClear()
        {
            if (mClear_mc == null)
            {
                return;
            }
            mClear_mc.visible = (mBattleFlag == BattleFlag.CLEARED);
        }

        private void RemoveClear()
        {
            mClear_mc = null;
        }
    }
}
