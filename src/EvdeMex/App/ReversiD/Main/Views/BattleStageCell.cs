/*
 * A list cell for one battle stage. The constructor loads the quest or event body clip and adds
 * the name, stage number, stamina, wave count, flag, notification and recommend-rule views, then
 * wraps the asset in a shift-down button whose press calls SelectPositive. Update fills all of
 * these from a stage model and its area, picks the base frame, and sets the lock and recommend
 * state through UpdateAttention before running Layout. Stage name labels are shared by all cells
 * through a static queue: a cell takes one when it is built and puts it back on Destroy.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BattleStageCell : AbstractCell
	{
		/// <summary>
		/// Base frame shown for bonus quest areas in place of the boss tribe frame.
		/// </summary>
		private static readonly int BONUS_FRAME = 4;


		private UIShiftDownButton mButton;
		private MovieClip mBody_mc;
		private DisplayObjectContainer mName_mc;
		private BitmapText mStageNo_mc;
		private BitmapFontDisplay mStamina_txt;
		private BitmapFontDisplay mBattleCount_txt;
		private MovieClip mBase_mc;
		private MovieClip mLock_mc;
		private BattleFlagIconView mBattleFlagIconView;
		private NotificationIconView mNotificationIconView;
		private RecommendRuleLabelView mRecommendRuleLabelView;

        /// <summary>
        /// Pool of stage name labels shared by every cell, so a destroyed cell's label can be
        /// reused by the next cell that is built.
        /// </summary>
        private static Queue<DropshadowTextView> mStageNameCachedQueue = new Queue<DropshadowTextView>();

		public BattleStageCell() : this(false, null)
		{
		}

		/// <summary>
		/// InitButton runs after AddChildren, so the button is built over the asset once its
		/// children are in place.
		/// </summary>
		public BattleStageCell(bool isQuest ,Action<ITableCell> selectCallback) : base(selectCallback)
		{
			this.AddChildren(isQuest);
            InitButton();
		}

        /// <summary>
        /// Builds a new 42pt left-aligned label only when the pool is empty, and enqueues it so one
        /// Dequeue serves both paths. A reused label keeps the size it was first built with, and
        /// maxWidth and maxHeight are ignored for it.
        /// </summary>
        private static DropshadowTextView CreateStageNameTextView(float maxWidth, float maxHeight)
        {
            if( mStageNameCachedQueue.Count == 0 )
            {
                var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 42,
                    TextFieldAlign.LEFT, false, 1.2f);
                var label = new DropshadowTextView(format, maxWidth, maxHeight, 0, 4);
                mStageNameCachedQueue.Enqueue(label);
            }

            return mStageNameCachedQueue.Dequeue();
        }

        /// <summary>
        /// Each part is torn down only if it exists. The name label is not destroyed but returned
        /// to the shared pool.
        /// </summary>
        public override void Destroy()
        {
            if (mButton != null)
            {
                mButton.Destroy();
            }
            if( mStageNo_mc != null )
            {
                mStageNo_mc.Destroy();
            }
            if( mName_mc != null )
            {
                // mName_mc always comes from CreateStageNameTextView, so this cast returns the
                // pooled label.
                mStageNameCachedQueue.Enqueue(mName_mc as DropshadowTextView);
            }
            if (mBattleFlagIconView != null)
            {
                mBattleFlagIconView.Destroy();
            }
            if (mNotificationIconView != null)
            {
                mNotificationIconView.Destroy();
            }
            if (mRecommendRuleLabelView != null)
            {
                mRecommendRuleLabelView.Destroy();
            }
            base.Destroy();
        }

		/// <summary>
		/// The cell's size is the size of the base clip's current frame.
		/// </summary>
		public override Rect GetRect()
		{
			return new Rect(0, 0, mBase_mc.width, mBase_mc.height);
		}

		public string SeClickEnabled 
		{
			get { return mButton.SeClickEnabled; }
			set {mButton.SeClickEnabled = value;}
		}

		public void Update(bool staminaShotage, int requiredStamina ,IBattleArea area ,BattleStageModel stage )
		{
			// Adding string.Empty turns the number into text, so No 12 becomes "12".
			mStageNo_mc.Text = stage.No + string.Empty; 
			mStamina_txt.String = requiredStamina +string.Empty;
			mBattleCount_txt.String = stage.Waves + string.Empty;
			// The default frame comes from the stage environment. Quest and event areas override
			// it below.
			mBase_mc.gotoAndStop((int)stage.Env);

            DropshadowTextView dropShadowText = (mName_mc as DropshadowTextView);
            dropShadowText.Text = stage.Name;

            // Highlights the name prefix that ends at the first ']'. For "[SR]Dragon" the index is
            // 3, so addCharColor gets 0 and 3. If the name has no ']', nothing is colored.
            int rarityColorCharNum = stage.Name.IndexOf("]");
            // The label is reused across updates and across cells, so old highlights are cleared
            // first.
            dropShadowText.Label.clearCharColors();
            if(rarityColorCharNum >= 0)
            {
                dropShadowText.Label.addCharColor(0, rarityColorCharNum, ReversidText.COLOR_YELLOW);
            }

            if (area.IsQuest)
            {
                // Bonus areas use frame 4. Other quest areas use the boss tribe's numeric value as
                // the frame number.
                int frame = area.IsBonusArea ? BONUS_FRAME : (int)area.AreaBossTribe;
                mBase_mc.gotoAndStop(frame);
            }
            else if(area.IsEvent)
            {
                mBase_mc.gotoAndStop((int)area.EventType);
            }

			mBattleFlagIconView.Update(stage.Flag);
			mNotificationIconView.Update(stage.NotificationEnabled);

			this.UpdateAttention(stage.Flag == BattleFlag.LOCKED, stage.RecommendEntryRule);

			// The name is dimmed only when the stage is unlocked, has no recommended rule and
			// stamina is short. In every other case it is white.
			this.mName_mc.colorTransform = stage.Flag != BattleFlag.LOCKED
				&& stage.RecommendEntryRule.HasRule == false
				&& staminaShotage ? DARK_TEXT_COLOR : Color.white;

			// Layout runs last because Update(rule) can change the width of the recommend label
			// that Layout centers.
			this.Layout();
		}

		public void SetFlagIconVisibility(bool state)
		{
			mBattleFlagIconView.visible = state;
		}

		protected override void Layout()
		{
			base.Layout();
			// Centers the recommend label over the base. For example, a base 966 wide and a label
			// 200 wide give x = 383.
			mRecommendRuleLabelView.x = (mBase_mc.width - mRecommendRuleLabelView.width) / 2;
		}

		protected override void AddLiliaIcon() 
		{
			base.AddLiliaIcon();
			((DisplayObject)mLiliaIcon_mc).x  = ((DisplayObject)mBase_mc).width - 60;
			((DisplayObject)mLiliaIcon_mc).y = 17;
		}

		private void InitButton()
		{
			mButton = new UIShiftDownButton(mAsset_mc, sender => { SelectPositive(); });
			mButton.EnabledFrame = false;
		}

		private void AddChildren(bool isQuest)
		{
			AddAsset();
            // The two asset names must both contain a base_mc child.
            string stageAssetName = isQuest ? "QuestStageCell" : "EventStageCell_Ver_2";
            mBody_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, stageAssetName);
            this.mAsset_mc.addChild(mBody_mc);
            mBase_mc = AppDisplayObjectContainer.AsMovieClip(mBody_mc, "base_mc");
			AddName();
			AddStageNo();
			AddStamina();
			AddBattleCount();
			AddBattleFlagIcon();
			AddNotificationIcon();
			AddRecommendRuleLabel();
		}

		private void AddName()
		{
            // The cell's size when the label is created only matters for a newly built label.
            mName_mc = CreateStageNameTextView(this.width, this.height);
			mName_mc.x = 25;
			mName_mc.y = 77;
			mBody_mc.addChild(mName_mc);
		}

		private void AddStageNo()
		{
			mStageNo_mc = new BitmapText(BitmapTextType.STAGE_NO);
			mStageNo_mc.x = 140;
			mStageNo_mc.y = 9;
			mBody_mc.addChild(mStageNo_mc);
		}

		private void AddStamina()
		{
			mStamina_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.LIGHTGREEN100, Align.RIGHT);
			mStamina_txt.Size = 32;
			// Stamina and wave count share the right-aligned column at x 925, 49 px apart.
			mStamina_txt.x = 925;
			mStamina_txt.y = 60.66f;
			mBody_mc.addChild(mStamina_txt);
		}

		private void AddBattleCount()
		{
			mBattleCount_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT);
			mBattleCount_txt.Size = 32;
			mBattleCount_txt.x = 925;
			mBattleCount_txt.y = 109.66f;
			mBody_mc.addChild(mBattleCount_txt);
		}

		private void AddBattleFlagIcon()
		{
			mBattleFlagIconView = new BattleFlagIconView();
			// The flag, notification and rule views go on mAsset_mc, not mBody_mc, so they lie
			// outside the clip that UpdateAttention tints.
			this.mAsset_mc.addChild(mBattleFlagIconView);
			mBattleFlagIconView.IsSmallNewIcon = true;
			mBattleFlagIconView.ClearIconOffsetY = 10;
			mBattleFlagIconView.x = 859;
			mBattleFlagIconView.y = -15;
		}

		private void AddRecommendRuleLabel()
		{
			mRecommendRuleLabelView = new RecommendRuleLabelView();
			this.mAsset_mc.addChild(mRecommendRuleLabelView);
			mRecommendRuleLabelView.y = 3;
		}

		private void AddNotificationIcon()
		{
			mNotificationIconView = new NotificationIconView();
			this.mAsset_mc.addChild(mNotificationIconView);
			mNotificationIconView.x = -22;
			mNotificationIconView.y = -17;
		}

		private void AddLock()
		{
			mLock_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "StageCellLock");
			// The lock is added to the cell itself, so RemoveLock removes it from the cell.
			this.addChild(mLock_mc);
			mLock_mc.x = 333;
			mLock_mc.y = 6;
		}

		private void RemoveLock()
		{
			// Does nothing when no lock is shown, so ResetAttention can call it on every update.
			if (mLock_mc == null) return;
			this.removeChild(mLock_mc);
			mLock_mc = null;
		}

		/// <summary>
		/// Clears the previous state first, so a cell updated with a different stage does not keep
		/// an old lock, disabled button or tint. A locked stage takes precedence: it gets the lock
		/// and a disabled button, and no rule label.
		/// </summary>
		private void UpdateAttention(bool isLocked, ImmutableRecommendEntryRuleModel rule)
		{
			this.ResetAttention();

			if (isLocked)
			{
				this.AddLock();
				this.mButton.Enabled = false;
			}
			else
			{
				this.mRecommendRuleLabelView.Update(rule);
				// A stage with a recommended rule gets a darkened body.
				this.mBody_mc.colorTransform = rule.HasRule ? DARK_CELL_COLOR : Color.white;
			}
		}

		private void ResetAttention()
		{
			this.mButton.Enabled = true;
			this.mBody_mc.colorTransform = Color.white;
			this.mRecommendRuleLabelView.Update(null);
			this.RemoveLock();
		}
	}
}
