/*
 * Shows the power-up screen for one target card and passes the player's choices out through
 * callbacks. The constructor builds the status cell, the empty material grid and the buttons, then
 * scales the whole asset to the content area. The owner then calls Update with the computed
 * results whenever the material selection changes, and each call rebuilds the material thumbnails
 * from scratch. Choosing materials, viewing a card's detail and starting the power-up all go to
 * the owner's callbacks, which Destroy clears so later taps do nothing.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 強化トップ: the card to power up with what the chosen materials would give it (gold, experience,
    /// level, skill chances, HP and ATK), the materials' slots, the buttons choosing materials
    /// (normal, reinforce-only, same-skill) and the button starting the power-up, enabled once a
    /// material is chosen.
    /// </summary>
    public class PowerUpTopView : AppDisplayObjectContainer
    {
        /// <summary>
        /// The most material thumbnails the grid will draw; Update skips any past this count.
        /// </summary>
        public const int MAX_MATERIALS = 10;
        private const int COLUMNS = 5;
        private const float SLOT_MARGIN = 12f;

        private MutableCardModel mTargetCard;
        private Action<ImmutableCardModel, bool> mSelectCardCallback;
        private Action<CardBoxStateType> mSelectMaterialsCallback;
        private Action mExecCallback;

        private PowerUpStatusCell mStatusCell_mc;
        private DisplayObjectContainer mMaterials_mc;
        /// <summary>
        /// Thumbnails of the current materials, rebuilt on each Update and removed by
        /// RemoveMaterialThumbs.
        /// </summary>
        private List<CardThumbnail> mMaterialThumbs = new List<CardThumbnail>();
        private UIShiftDownButton mMaterialsButton;
        private UIShiftDownButton mReinforceButton;
        private UIShiftDownButton mSameSkillButton;
        private UIShiftDownButton mExecButton;

        public PowerUpTopView(MutableCardModel targetCard,
            Action<ImmutableCardModel, bool> selectCardCallback,
            Action<CardBoxStateType> selectMaterialsCallback,
            Action execCallback)
        {
            mTargetCard = targetCard;
            mSelectCardCallback = selectCardCallback;
            mSelectMaterialsCallback = selectMaterialsCallback;
            mExecCallback = execCallback;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            RemoveMaterialThumbs();
            mStatusCell_mc.Destroy();
            mMaterialsButton.Destroy();
            mReinforceButton.Destroy();
            mSameSkillButton.Destroy();
            mExecButton.Destroy();
            mSelectCardCallback = null;
            mSelectMaterialsCallback = null;
            mExecCallback = null;
            base.Destroy();
        }

        /// <summary>
        /// Shows what the materials would give the card, and the materials themselves.
        /// </summary>
        public void Update(long needGold, long obtainEXP, float expProgress, int attainLevel, long nextLevelEXP,
            double primarySkillLevelUpRate, double secondarySkillLevelUpRate, int hpPlus, int atkPlus,
            List<ImmutableCardModel> materials)
        {
            // The status cell gets the target card along with the figures, so it draws the card
            // and its projected gains together.
            mStatusCell_mc.Update(mTargetCard, needGold, obtainEXP, expProgress, attainLevel, nextLevelEXP,
                primarySkillLevelUpRate, secondarySkillLevelUpRate, hpPlus, atkPlus);

            RemoveMaterialThumbs();
            // Only the first MAX_MATERIALS are drawn, five to a row with a 12 gap, so index 7
            // lands at column 2, row 1.
            for (int i = 0; i < materials.Count && i < MAX_MATERIALS; i++)
            {
                var thumb = CardThumbnail.Create(OnSelectMaterial, true);
                thumb.Update(materials[i]);
                thumb.x = (i % COLUMNS) * (CardThumbnail.WIDTH + SLOT_MARGIN);
                thumb.y = (i / COLUMNS) * (CardThumbnail.HEIGHT + SLOT_MARGIN);
                mMaterials_mc.addChild(thumb);
                mMaterialThumbs.Add(thumb);
            }

            // Enabled from the full count passed in, not from how many were drawn; an empty list
            // disables starting.
            mExecButton.Enabled = materials.Count > 0;
        }

        /// <summary>
        /// Draws the card's thumbnail again (after its detail changed it).
        /// </summary>
        public void ReloadBaseCardThumb()
        {
            mStatusCell_mc.ReloadThumb();
        }

        protected override void Layout()
        {
            base.Layout();
            Rect contentRect = LayoutUtils.CalculateContentRect(LayoutUtils.NAV_BAR_H, LayoutUtils.TAB_BAR_H);
            // The asset is laid out 1024 wide: a 768-wide content area gives scale 0.75, placed at
            // the content area's corner between the navigation and tab bars.
            float scale = contentRect.width / 1024;
            Scale(mAsset_mc, scale);
            mAsset_mc.x = contentRect.x;
            mAsset_mc.y = contentRect.y;
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpTopView"));

            // A tap on the status cell always reports the target card itself and passes the
            // long-touch flag through.
            mStatusCell_mc = new PowerUpStatusCell((sender, isLongTouch) =>
            {
                if (mSelectCardCallback != null)
                {
                    mSelectCardCallback(mTargetCard, isLongTouch);
                }
            });
            mAsset_mc.addChild(mStatusCell_mc);

            mMaterials_mc = new DisplayObjectContainer();
            mMaterials_mc.x = 20f;
            // The grid starts 30 below the status cell as measured at build time, before any
            // Update has filled the cell.
            mMaterials_mc.y = mStatusCell_mc.y + mStatusCell_mc.height + 30f;
            mAsset_mc.addChild(mMaterials_mc);

            mMaterialsButton = CreateMaterialsButton("materials_btn", CardBoxStateType.NORMAL);
            mReinforceButton = CreateMaterialsButton("reinforce_btn", CardBoxStateType.REINFORCE);
            mSameSkillButton = CreateMaterialsButton("sameSkill_btn", CardBoxStateType.SAME_SKILL);

            mExecButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "exec_btn"), sender =>
            {
                // The handler checks Enabled itself, so a tap on the disabled button starts
                // nothing.
                if (mExecButton.Enabled && mExecCallback != null)
                {
                    mExecCallback();
                }
            });
            mExecButton.EnabledFrame = true;
            mExecButton.Enabled = false;
        }

        private UIShiftDownButton CreateMaterialsButton(string name, CardBoxStateType stateType)
        {
            return new UIShiftDownButton(AsMovieClip(mAsset_mc, name), sender =>
            {
                if (mSelectMaterialsCallback != null)
                {
                    // Each button reports its own box state so the owner opens the matching
                    // material list.
                    mSelectMaterialsCallback(stateType);
                }
            });
        }

        private void OnSelectMaterial(CardThumbnail thumb)
        {
            // A long touch on a material opens that card's detail; a short tap reopens the normal
            // material selection instead.
            if (thumb.IsLongTouch)
            {
                if (mSelectCardCallback != null)
                {
                    mSelectCardCallback(thumb.Card, true);
                }
                return;
            }
            if (mSelectMaterialsCallback != null)
            {
                mSelectMaterialsCallback(CardBoxStateType.NORMAL);
            }
        }

        private void RemoveMaterialThumbs()
        {
            // Each thumbnail is detached from its parent before it is destroyed, and the list is
            // emptied so the next Update starts from an empty grid.
            foreach (var thumb in mMaterialThumbs)
            {
                if (thumb.parent != null)
                {
                    thumb.parent.removeChild(thumb);
                }
                thumb.Destroy();
            }
            mMaterialThumbs.Clear();
        }
    }
}
