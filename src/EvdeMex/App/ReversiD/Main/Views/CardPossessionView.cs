/*
 * Shows an icon followed by two stacked count-and-max values, normal at y 0 and reinforce at y 45.
 * Update sets both values and then UpdateLayout right-aligns them against each other just past the
 * icon.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CardPossessionView : AppDisplayObjectContainer
    {
        //所持カード数アイコン
        private CurrentStatusValueView mNormal_mc;
        private CurrentStatusValueView mReinforce_mc;
        private MovieClip mIcon_mc;

        #region Constructor
        //カード所持数、最大枚数
        public CardPossessionView()
        {
            AddChildren();
        }
        #endregion

        #region Destroy
        public override void Destroy()
        {
            RemoveNormal();
            RemoveReinforce();
            base.Destroy();
        }
        #endregion

        #region Update
        /// <summary>
        /// Both views use the same max.
        /// </summary>
        public void Update(int currentNormal, int currentReinfoce, int max)
        {
            mNormal_mc.Update(currentNormal, max);
            mReinforce_mc.Update(currentReinfoce, max);
            UpdateLayout();
        }

        /// <summary>
        /// The wider value starts 10 past the icon and the narrower one is shifted so their right
        /// edges match. Example: icon 40, widths 80 and 60 give x 50 and 70.
        /// </summary>
        public void UpdateLayout()
        {
            float iconWidth = mIcon_mc.width + 10f;
            float width = Mathf.Max(mNormal_mc.width, mReinforce_mc.width);
            mNormal_mc.x = iconWidth + (width - mNormal_mc.width);
            mReinforce_mc.x = iconWidth + (width - mReinforce_mc.width);
        }
        #endregion

        #region Children
        protected void AddIcon()
        {
            mIcon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "CardPossesion");
            mAsset_mc.addChild(mIcon_mc);
        }
        /// <summary>
        /// The icon must be added before the texts, since UpdateLayout reads its width.
        /// </summary>
        private void AddChildren()
        {
            AddAsset(null);
            AddIcon();
            AddTexts();
        }
        private void AddTexts()
        {
            AddNormal();
            AddReinforce();
        }
        private void AddNormal()
        {
            mNormal_mc = new CurrentStatusValueView(42, global::EvdeMex.App.ReversiD.Common.Essentials.Align.LEFT, NumberStyle.BEIGE100);
            mAsset_mc.addChild(mNormal_mc);
            mNormal_mc.y = 0f;
        }
        private void AddReinforce()
        {
            mReinforce_mc = new CurrentStatusValueView(42, global::EvdeMex.App.ReversiD.Common.Essentials.Align.LEFT, NumberStyle.BEIGE100);
            mAsset_mc.addChild(mReinforce_mc);
            mReinforce_mc.y = 45f;
        }
        private void RemoveNormal()
        {
            if (mNormal_mc == null) return;
            mNormal_mc.Destroy();
            mAsset_mc.removeChild(mNormal_mc);
            mNormal_mc = null;
        }
        private void RemoveReinforce()
        {
            if (mReinforce_mc == null) return;
            mReinforce_mc.Destroy();
            mAsset_mc.removeChild(mReinforce_mc);
            mReinforce_mc = null;
        }
        #endregion
    }
}
