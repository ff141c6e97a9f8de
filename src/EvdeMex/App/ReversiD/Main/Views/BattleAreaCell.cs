/*
 * Builds one list cell for a battle area, shared by events and quests. The constructor assembles a
 * fixed tree of child views from a SWF asset. Update(IBattleArea) later fills every child from the
 * area model and lays them out again, so one instance can be refreshed for different areas.
 * Subclasses change only appearance, through virtual hooks for the asset, frame choice, banner id,
 * positions and rule-label default. Several of those hooks run inside the base constructor, before
 * a subclass constructor body executes. Destroy tears the children down before the base class.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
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
    using DisplayObjectContainer = AppDisplayObjectContainer;

    //MEMO:バトルフィールド用。イベント、クエスト兼用
    public class BattleAreaCell : AbstractCell
    {
        //MEMO:サブビューにしてセットする関数を作るべきかも
        protected MovieClip mFrame_mc;
        /// <summary>
        /// Created in AddBattleFlagIcon and AddNotificationIcon, which subclasses override to
        /// position them; protected so those overrides and Layout overrides can move them.
        /// </summary>
        protected BattleFlagIconView mBattleFlagIconView;
        protected NotificationIconView mNotificationIconView;

        /// <summary>
        /// The clip returned by CreateAsset; the banner, banner effect and duration view are added
        /// to it, while icons and rule labels go directly on mAsset_mc and the lock view on the
        /// cell itself.
        /// </summary>
        private MovieClip mBody_mc;
        private RuleLabelView mRuleLabelView;
        private RecommendRuleLabelView mRecommendRuleLabelView;
        private UIShiftDownButton mButton;
        private MovieClip mBase_mc;
        /// <summary>
        /// Created lazily by AddBannerEffectIfRequired and stays null until some area first needs
        /// the effect.
        /// </summary>
        private BannerEffectView mBannerEffect_mc;
        protected EventBanner mBanner_mc;
        protected RotationMessageDurationView mDurationView_mc;
        /// <summary>
        /// Added to the cell itself rather than to mAsset_mc; UpdateAttention drives it from the
        /// area's locked flag.
        /// </summary>
        private AreaCellLockView mLock_mc;

        public BattleAreaCell()
            : this(null)
        {
        }

        public BattleAreaCell(Action<ITableCell> selectedCallback)
            : base(selectedCallback)
        {
            // Children are built before the button because the button wraps mAsset_mc, which
            // AddChildren creates; AddChildren calls virtual methods, so subclass overrides run
            // here, before the subclass constructor body.
            AddChildren();
            AddButton();
        }

        //MEMO:どうしても一本化できない。やめるか
        public static BattleAreaCell Create(IBattleArea area, Action<ITableCell> callback)
        {
            // Only two concrete types come from this factory: quest areas get BattleAreaQuestCell
            // and every other area gets BattleAreaEventCell; the grand battle, high and world
            // cells are never returned here.
            if (area.IsQuest)
            {
                return new BattleAreaQuestCell(callback);
            }
            return new BattleAreaEventCell(callback);
        }

        public IBattleArea TargetArea { get; private set; }
        /// <summary>
        /// When false, Update and the two rotation methods skip mDurationView_mc entirely, but the
        /// view itself is still created by the constructor.
        /// </summary>
        protected bool mDurationMessageEnabled = true;


        public override Rect GetRect()
        {
            // The cell size comes only from the frame clip's width and height, not from the whole
            // asset.
            return new Rect(0, 0, mFrame_mc.width, mFrame_mc.height);
        }

        public override void Destroy()
        {
            // Child views are torn down before base.Destroy; each Remove method returns early on
            // null, so a child that was never made, such as a button for a cell without a
            // callback, is skipped.
            RemoveButton();
            RemoveBanner();
            RemoveBannerEffect();
            RemoveBattleFlagIcon();
            RemoveNotificationIcon();
            RemoveRuleLabel();
            RemoveRecommendRuleLabel();
            RemoveDuration();
            RemoveLock();
            base.Destroy();
        }

        public virtual void Update(IBattleArea area)
        {
            // TargetArea is assigned first because the banner id, frame choice, message colour and
            // effect check all read it rather than the parameter. Layout runs last because the
            // label updates before it can change widths that it centres and right-aligns against.
            TargetArea = area;
            mBanner_mc.Update(GetBannerId());
            UpdateFrame();
            if (mDurationMessageEnabled)
            {
                mDurationView_mc.ToTimePrefix = BattleAreaHelper.GetBannerMessagePrefix(TargetArea);
                mDurationView_mc.Update(GetMessageColor(), TargetArea.ToTime, TargetArea.BonusList);
            }
            AddBannerEffectIfRequired();
            mRuleLabelView.Update(area.EntryRule, area.DeckRule);
            mBattleFlagIconView.Update(area.Flag);
            mNotificationIconView.Update(area.NotificationEnabled);
            // The locked flag decides between showing the lock view and showing the recommended
            // rule; see UpdateAttention.
            UpdateAttention(area.Flag == BattleFlag.LOCKED, area.HowToUnlock, area.RecommendEntryRule);
            Layout();
        }

        public void StartAutoRotateMessageIfExists()
        {
            // Does nothing for cells with duration messages disabled, such as quest cells, which
            // clear the flag in their constructor.
            if (mDurationMessageEnabled)
            {
                mDurationView_mc.StartAutoRotation();
            }
        }

        public void AnimateNextMessageIfExists()
        {
            if (mDurationMessageEnabled)
            {
                mDurationView_mc.AnimateNextMessage();
            }
        }

        public void SetFlagIconVisibility(bool state)
        {
            mBattleFlagIconView.visible = state;
        }

        public void SetNotificationIconVisibility(bool state)
        {
            mNotificationIconView.visible = state;
        }

        public void SetEntryRuleLabelVisibility(bool state)
        {
            this.mRuleLabelView.SetEntryRuleLabelVisibility(state);
            // Layout is rerun because hiding a label may change mRuleLabelView's width, from which
            // its right-aligned x is computed.
            Layout();
        }

        public void SetDeckRuleLabelVisibility(bool state)
        {
            this.mRuleLabelView.SetDeckRuleLabelVisibility(state);
            Layout();
        }

        protected virtual string GetBannerId()
        {
            return BattleAreaHelper.GetBannerBundleId(TargetArea);
        }

        /// <summary>
        /// Read once in AddRuleLabel during construction to set the rule label's starting
        /// visibility; the base cell hides it, while event and grand battle cells return false and
        /// show it.
        /// </summary>
        protected virtual bool PreferredRuleLabelHidden
        {
            get
            {
                return true;
            }
        }

        protected override void Layout()
        {
            // Right-aligns the rule label 22 units inside the frame's right edge and centres the
            // recommend label; for a frame 1000 wide and labels 200 wide, the rule label x is 1000
            // - 200 - 22 = 778 and the recommend label x is (1000 - 200) * 0.5 = 400.
            base.Layout();
            mRuleLabelView.x = mFrame_mc.width - mRuleLabelView.width - 22;
            mRecommendRuleLabelView.x = (mFrame_mc.width - mRecommendRuleLabelView.width) * 0.5f;
            mRecommendRuleLabelView.y = GetRecommendRuleLabelY();
        }

        protected virtual float GetRecommendRuleLabelY()
        {
            return 50;
        }

        protected override void AddLiliaIcon()
        {
            base.AddLiliaIcon();
            mLiliaIcon_mc.x = 320;
            mLiliaIcon_mc.y = 19;
        }

        protected virtual void AddBattleFlagIcon()
        {
            mBattleFlagIconView = new BattleFlagIconView();
            mAsset_mc.addChild(mBattleFlagIconView);
        }

        protected virtual void AddNotificationIcon()
        {
            mNotificationIconView = new NotificationIconView();
            mAsset_mc.addChild(mNotificationIconView);
        }

        protected virtual void UpdateFrame()
        {
            // The base cell leaves the frame clip stopped where it is; subclasses override this to
            // choose a frame from the area.
            mFrame_mc.stop();
        }

        protected virtual MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "EventCell");
        }

        protected virtual float GetDurationViewY()
        {
            return 230;
        }

        protected virtual bool EffectRequired()
        {
            // The banner effect is shown only while TargetArea.BonusList.Exist is true.
            return TargetArea.BonusList.Exist;
        }

        protected virtual Color GetMessageColor()
        {
            // The duration message colour follows the event type, and any type without a case
            // stays white. CD, CT and CW areas switch to the CP colour when the area is a cup
            // colosseum, which matches the frame choice in BattleAreaEventCell.
            Color color = Color.white;
            switch (TargetArea.EventType)
            {
                case BattleEventType.TERM:
                    color = ColorUtils.HexToColor(0xC84402);
                    break;
                case BattleEventType.TIME:
                    color = ColorUtils.HexToColor(0x3D91CB);
                    break;
                case BattleEventType.WEEK:
                    color = ColorUtils.HexToColor(0x1D9577);
                    break;
                case BattleEventType.CD:
                case BattleEventType.CT:
                case BattleEventType.CW:
                    if (TargetArea.IsCupColosseum)
                    {
                        color = ColorUtils.HexToColor(0xF1C044);
                    }
                    else
                    {
                        color = ColorUtils.HexToColor(0xBC3966);
                    }
                    break;
                case BattleEventType.CP:
                    color = ColorUtils.HexToColor(0xF1C044);
                    break;
                case BattleEventType.STORE:
                    color = ColorUtils.HexToColor(0x1D9577);
                    break;
                case BattleEventType.PURCHASE:
                    color = ColorUtils.HexToColor(0x8BC761);
                    break;
                case BattleEventType.BW:
                    color = ColorUtils.HexToColor(0xCFCFCF);
                    break;
                case BattleEventType.TOWER:
                    color = ColorUtils.HexToColor(0xDDDDDD);
                    break;
            }
            return color;
        }

        //MEMO:距離が遠めな処理
        private void AddChildren()
        {
            // Order matters here: mAsset_mc must exist before mBody_mc is added to it, and base_mc
            // and frame_mc are looked up inside mBody_mc before anything reads the frame's size.
            // The banner and duration views also need mBody_mc as their parent.
            AddAsset();
            mBody_mc = CreateAsset();
            mAsset_mc.addChild(mBody_mc);
            mBase_mc = AppDisplayObjectContainer.AsMovieClip(mBody_mc, "base_mc");
            mBase_mc.stop();
            mFrame_mc = AppDisplayObjectContainer.AsMovieClip(mBody_mc, "frame_mc");
            mFrame_mc.stop();
            AddBanner();
            AddDuration();
            AddBattleFlagIcon();
            AddNotificationIcon();
            AddRuleLabel();
            AddRecommendRuleLabel();
            AddLock();
        }

        private void AddBanner()
        {
            mBanner_mc = new EventBanner();
            mBanner_mc.x = 15;
            mBanner_mc.y = 52;
            mBody_mc.addChild(mBanner_mc);
        }

        private void RemoveBanner()
        {
            if (mBanner_mc == null)
            {
                return;
            }
            mBanner_mc.Destroy();
            mBody_mc.removeChild(mBanner_mc);
            mBanner_mc = null;
        }

        private void AddButton()
        {
            // With no positive callback no button is made, so SetButtonEnabled and RemoveButton
            // find null and do nothing.
            if (mPositiveCallback == null)
            {
                return;
            }
            mButton = new UIShiftDownButton(
                mAsset_mc,
                (sender) => SelectPositive());
            mButton.EnabledFrame = false;
        }

        private void RemoveButton()
        {
            if (mButton == null)
            {
                return;
            }
            mButton.Destroy();
            mButton = null;
        }

        private void SetButtonEnabled(bool state)
        {
            if (mButton != null)
            {
                mButton.Enabled = state;
            }
        }

        private void AddBannerEffectIfRequired()
        {
            // The effect view is created once, on the first update that needs it. Later updates
            // only toggle its visibility, so an area without bonuses hides an effect left over
            // from an earlier area.
            var required = EffectRequired();
            if (required && mBannerEffect_mc == null)
            {
                mBannerEffect_mc = new BannerEffectView();
                mBannerEffect_mc.y = 52;
                mBody_mc.addChild(mBannerEffect_mc);
            }
            if (mBannerEffect_mc != null)
            {
                mBannerEffect_mc.visible = required;
            }
        }

        private void RemoveBannerEffect()
        {
            if (mBannerEffect_mc == null)
            {
                return;
            }
            mBannerEffect_mc.Destroy();
            mBannerEffect_mc = null;
        }

        private void AddRuleLabel()
        {
            mRuleLabelView = new RuleLabelView();
            mAsset_mc.addChild(mRuleLabelView);
            mRuleLabelView.y = 7;
            mRuleLabelView.visible = !PreferredRuleLabelHidden;
        }

        private void RemoveRuleLabel()
        {
            if (mRuleLabelView == null)
            {
                return;
            }
            mAsset_mc.removeChild(mRuleLabelView);
            mRuleLabelView.Destroy();
        }

        private void RemoveBattleFlagIcon()
        {
            if (mBattleFlagIconView == null)
            {
                return;
            }
            mBattleFlagIconView.Destroy();
            mBattleFlagIconView = null;
        }

        private void RemoveNotificationIcon()
        {
            if (mNotificationIconView == null)
            {
                return;
            }
            mNotificationIconView.Destroy();
            mNotificationIconView = null;
        }

        private void AddDuration()
        {
            mDurationView_mc = new RotationMessageDurationView(null, 0, 966);
            // The y position comes from the virtual GetDurationViewY, so a subclass override is
            // already in effect during construction.
            mDurationView_mc.y = GetDurationViewY();
            mBody_mc.addChild(mDurationView_mc);
        }

        private void RemoveDuration()
        {
            if (mDurationView_mc == null)
            {
                return;
            }
            mBody_mc.removeChild(mDurationView_mc);
            mDurationView_mc.Destroy();
        }

        private void AddRecommendRuleLabel()
        {
            mRecommendRuleLabelView = new RecommendRuleLabelView();
            mAsset_mc.addChild(mRecommendRuleLabelView);
        }

        private void RemoveRecommendRuleLabel()
        {
            if (mRecommendRuleLabelView == null)
            {
                return;
            }
            mAsset_mc.removeChild(mRecommendRuleLabelView);
            mRecommendRuleLabelView.Destroy();
        }

        private void AddLock()
        {
            mLock_mc = new AreaCellLockView();
            addChild(mLock_mc);
            mLock_mc.x = 102;
            mLock_mc.y = 52;
        }

        private void RemoveLock()
        {
            if (mLock_mc == null)
            {
                return;
            }
            removeChild(mLock_mc);
            mLock_mc.Destroy();
            mLock_mc = null;
        }

        //MEMO:クエストにのみ存在する注意喚起カラーイベント
        private void UpdateAttention(bool isLocked, string howToUnlock, ImmutableRecommendEntryRuleModel rule)
        {
            // State is reset first, so a cell reused for a new area keeps no lock or tint from the
            // previous one. A locked area updates the lock view with its how-to-unlock text and
            // disables the button, leaving the recommend label cleared. Otherwise the recommend
            // label shows the rule, and the body clip turns DARK_CELL_COLOR when rule.HasRule is
            // true.
            ResetAttention();

            if (isLocked)
            {
                mLock_mc.Update(isLocked, howToUnlock);
                SetButtonEnabled(false);
            }
            //MEMO:注意喚起のカラー変更は推奨設定だからrule.HasRuleは本来必要ないことに注意
            else
            {
                mRecommendRuleLabelView.Update(rule);
                mBody_mc.colorTransform = rule.HasRule ? DARK_CELL_COLOR : Color.white;
            }
        }

        private void ResetAttention()
        {
            // Default state: button enabled, body untinted, recommend label given null and lock
            // view updated as unlocked.
            SetButtonEnabled(true);
            mBody_mc.colorTransform = Color.white;
            mRecommendRuleLabelView.Update(null);
            mLock_mc.Update(false, null);
        }
    }
}
