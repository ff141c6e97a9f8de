/*
 * Lays out a one-line user label: cup title icon, class match icon, friend icon, official and
 * ambassador badges, and the name text. Each child is created once and scaled by the style. Update
 * sets the icon data, visibility and name, then repositions the row left to right, since each
 * position depends on the widths and visibility of the items before it. Positions are computed
 * only there, so the row is not laid out until the first Update.
 */
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class UsernameStatusView : AppDisplayObjectContainer
    {
        public enum Style
        {
            CELL,
            PROFILE_HEADER,
        }

        private Style mStyle;
        /// <summary>
        /// 0.88 for cells and 1.0 for the profile header; applied to the name, cup, class, official
        /// and ambassador views but not the friend icon.
        /// </summary>
        private float mIconResizedScale;
        private CellNameText mName_txt;
        private MovieClip mFriendIcon_mc;
        private MovieClip mOfficialIcon_mc;
        private MovieClip mAmbassadorIcon_mc;
        private CupTitleIdIconView mCupIcon_mc;
        private ClassMatchIconView mClassIcon_mc;

        public UsernameStatusView(Style style = Style.CELL)
        {
            mStyle = style;
            switch(mStyle)
            {
                case Style.CELL:
                    mIconResizedScale = 0.88f;
                    break;
                case Style.PROFILE_HEADER:
                    mIconResizedScale = 1.0f;
                    break;
            }
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            mName_txt.Destroy();
            mCupIcon_mc.Destroy();
            mClassIcon_mc.Destroy();

            mName_txt.Destroy();
            base.Destroy();
        }

        public void Update(CupTitleId cupTitleId, ClassMatchId classId, string lastClassRankId, bool isFriend, string username, bool isOfficial, bool isAmbassador)
        {
            mCupIcon_mc.Update(cupTitleId);
            mClassIcon_mc.Show(classId, lastClassRankId);
            mFriendIcon_mc.visible = isFriend;
            mOfficialIcon_mc.visible = isOfficial;
            mName_txt.Text = username;
            mAmbassadorIcon_mc.visible = isAmbassador;
            // Runs last because it reads the visibility and widths that were just set.
            UpdateAssetsPosition();
        }

        private void AddChildren()
        {
            AddAsset(null);
            AddName();
            AddFriendIcon();
            AddOfficialIcon();
            AddCupTitleIdIcon();
            AddClassIcon();
            // The ambassador badge comes after the official icon because it copies that icon's y.
            AddAmbassador();
        }

        private void AddName()
        {
            mName_txt = new CellNameText(Screen.width, 38);
            mAsset_mc.addChild(mName_txt);
            Scale(mName_txt, mIconResizedScale);
            switch(mStyle)
            {
                case Style.CELL:
                    mName_txt.y = 7f;
                    break;
                case Style.PROFILE_HEADER:
                    mName_txt.y = 6f;
                    break;
            }
        }

        private void AddOfficialIcon()
        {
            mOfficialIcon_mc = IconFactory.Official();
            mAsset_mc.addChild(mOfficialIcon_mc);
            Scale(mOfficialIcon_mc, mIconResizedScale);
            // With a height reading of 40 in the cell style, this gives 40 × 0.12 × 0.5 + 0.5 =
            // 2.9; in the header style the first term is 0 and y is 2.
            mOfficialIcon_mc.y = mOfficialIcon_mc.height*(1.0f - mIconResizedScale) * 0.5f + (mIconResizedScale == 1f ? 2f : 0.5f);
        }

        private void AddAmbassador()
        {
            mAmbassadorIcon_mc = IconFactory.Ambassador();
            mAsset_mc.addChild(mAmbassadorIcon_mc);
            Scale(mAmbassadorIcon_mc, mIconResizedScale);
            mAmbassadorIcon_mc.y = mOfficialIcon_mc.y;
        }


        private void AddFriendIcon()
        {
            mFriendIcon_mc = IconFactory.Frined();
            mAsset_mc.addChild(mFriendIcon_mc);
            mFriendIcon_mc.y = 6f;
        }

        private void AddCupTitleIdIcon()
        {
            mCupIcon_mc = new CupTitleIdIconView(CupTitleId.UNKNOWN);
            mAsset_mc.addChild(mCupIcon_mc);
            Scale(mCupIcon_mc, mIconResizedScale);
        }

        private void AddClassIcon()
        {
            mClassIcon_mc = ClassMatchIconView.Create(ClassMatchId.UNKNOWN, null);
            mAsset_mc.addChild(mClassIcon_mc);
            Scale(mClassIcon_mc, mIconResizedScale);
        }

        private void UpdateAssetsPosition()
        {
            // Without a cup title, the class icon takes the cup's x; otherwise it starts 3 past
            // the cup's width.
            if(mCupIcon_mc.Id == CupTitleId.UNKNOWN)
            {
                mClassIcon_mc.x = mCupIcon_mc.x;
            }
            else
            {
                // For example, a cup at x 0 with width 40 and a class base width of 50 put the
                // class icon at 43 and the friend icon at 103.
                mClassIcon_mc.x = mCupIcon_mc.x + mCupIcon_mc.width+ 3;
            }
           
            // Uses the class icon's base width, not its current width, plus a gap of 10.
            mFriendIcon_mc.x = mClassIcon_mc.x + mClassIcon_mc.GetBaseWidth() + 10f;

            // A hidden friend icon takes no space, so the name and badges start at its x.
            if(mFriendIcon_mc.visible)
            {
                mName_txt.x = mFriendIcon_mc.x + mFriendIcon_mc.width + 8f;
                mOfficialIcon_mc.x = mFriendIcon_mc.x + mFriendIcon_mc.width + 5f;
                mAmbassadorIcon_mc.x = mOfficialIcon_mc.x;
            }
            else
            {
                mName_txt.x = mFriendIcon_mc.x;
                mOfficialIcon_mc.x = mFriendIcon_mc.x;
                mAmbassadorIcon_mc.x = mFriendIcon_mc.x;
            }

            // Either badge pushes the name past the official icon's width plus 5, even when only
            // the ambassador badge is visible, because both badges share one x.
            if(mOfficialIcon_mc.visible || mAmbassadorIcon_mc.visible)
            {
                mName_txt.x = mOfficialIcon_mc.x + mOfficialIcon_mc.width + 5f;
            }
        }
    }

}
