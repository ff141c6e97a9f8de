/*
 * Draws the battle-rule labels. EntryRuleLabel shows a rank or class-match entry condition by
 * moving one timeline clip to the matching frame and attaching reused number or icon children.
 * RecommendEntryRuleLabel shows a recommended lower rank and blinks while it is shown.
 * RetryRuleLabel creates its clip only when retry is disabled. RuleLabelView holds one entry, deck
 * and retry label each, pushes its stored rules into them on every Update, and then lays them out
 * left to right. Each label's own Update first clears what the previous call added.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using DG.Tweening;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// エントリー条件文字
	/// </summary>
	public class EntryRuleLabel : AbstractRuleLabel
	{
		/*
		 * Fields
		 */
		ImmutableEntryRuleModel mRule;

		/// <summary>
		/// One clip whose frames carry the fixed wording for each rule kind: frame 1 is the blank
		/// state set by Reset, and frames 2 to 7 match the rule cases.
		/// </summary>
		MovieClip mLabel_mc;
		/// <summary>
		/// Children are created once in AddChildren and reused on every Update. Only the Add
		/// methods attach them to mLabel_mc, and the between layouts reuse the same lower and upper
		/// pair.
		/// </summary>
		BitmapFontDisplay mRankLower_txt;
		BitmapFontDisplay mRankUpper_txt;
		ClassMatchIconView mClassIconLower_mc;
		ClassMatchIconView mClassIconUpper_mc;

		/*
		 * Constructor
		 */
		public EntryRuleLabel()
		{
			this.AddChildren();
		}

		public override void Destroy()
		{
			this.mRule = null;
			this.mRankLower_txt.Destroy();
			this.mRankUpper_txt.Destroy();
			this.mClassIconLower_mc.Destroy();
			this.mClassIconUpper_mc.Destroy();
			this.mAsset_mc.removeChild(this.mLabel_mc);
			this.mLabel_mc = null;
		}

		/// <summary>
		/// Reset returns the clip to frame 1 with every child detached, so a null rule or an
		/// EntryRule with no case leaves it blank. For example, RANK_BETWEEN goes to frame 4 and
		/// puts the lower rank at x 113 and the upper rank at x 204.
		/// </summary>
		public void Update(ImmutableEntryRuleModel rule)
		{
			this.mRule = rule;
			this.Reset();
			if(rule == null) return;
			switch(rule.EntryRule)
			{
				case EntryRuleType.RANK_LOWER:
					this.AddRankLower();
					break;

				case EntryRuleType.RANK_UPPER:
					this.AddRankUpper();
					break;

				case EntryRuleType.RANK_BETWEEN:
					this.AddRankBetween();
					break;

				case EntryRuleType.CLASS_LOWER:
					this.AddClassLower();
					break;

				case EntryRuleType.CLASS_UPPER:
					this.AddClassUpper();
					break;

				case EntryRuleType.CLASS_BETWEEN:
					this.AddClassBetween();
					break;
			}
		}

		/*
		 * Private
		 */
		void AddChildren()
		{
			this.mLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "EntryRuleLabel");
			this.mLabel_mc.stopAll();
			this.AddAsset(this.mLabel_mc);

			this.CreateRankLower();
			this.CreateRankUpper();
			this.CreateClassLower();
			this.CreateClassUpper();
		}

		/// <summary>
		/// Runs on every Update so children from an earlier rule kind don't linger. All four
		/// children are removed, whichever ones the last rule attached.
		/// </summary>
		void Reset()
		{
			this.mLabel_mc.gotoAndStop(1);
			this.mLabel_mc.removeChild(this.mRankLower_txt);
			this.mLabel_mc.removeChild(this.mRankUpper_txt);
			this.mLabel_mc.removeChild(this.mClassIconUpper_mc);
			this.mLabel_mc.removeChild(this.mClassIconLower_mc);
		}

		void CreateRankLower()
		{
			this.mRankLower_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.VERY_SOFT_ORANGE100, Align.CENTER, 1f);
			this.mRankLower_txt.Size = 33;
		}

		void CreateRankUpper()
		{
			this.mRankUpper_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.VERY_SOFT_ORANGE100, Align.CENTER, 1f);
			this.mRankUpper_txt.Size = 33;
		}

		void CreateClassLower()
		{
			// Starts as ClassMatchId.UNKNOWN, and Show sets the real class when a rule is applied.
			this.mClassIconLower_mc = ClassMatchIconView.Create(ClassMatchId.UNKNOWN, null);
			this.mClassIconLower_mc.scaleY = this.mClassIconLower_mc.scaleX = 0.64f;
		}

		void CreateClassUpper()
		{
			this.mClassIconUpper_mc = ClassMatchIconView.Create(ClassMatchId.UNKNOWN, null);
			this.mClassIconUpper_mc.scaleY = this.mClassIconUpper_mc.scaleX = 0.64f;
		}

		/// <summary>
		/// Frame 3 holds the lower-bound wording. The rank becomes text by string concatenation, so
		/// a rank of 5 shows as "5".
		/// </summary>
		void AddRankLower()
		{
			this.mLabel_mc.gotoAndStop(3);
			this.mRankLower_txt.x = 109;
			this.mRankLower_txt.y = 9;
			this.mRankLower_txt.String = this.mRule.NeedRankLower + "";
			this.mLabel_mc.addChild(this.mRankLower_txt);
		}

		void AddRankUpper()
		{
			this.mLabel_mc.gotoAndStop(2);
			this.mRankUpper_txt.x = 109;
			this.mRankUpper_txt.y = 9;
			this.mRankUpper_txt.String = this.mRule.NeedRankUpper + "";
			this.mLabel_mc.addChild(this.mRankUpper_txt);
		}

		/// <summary>
		/// Reuses the single-bound number instances but moves them to x 113 and x 204 to fill the
		/// two slots on frame 4.
		/// </summary>
		void AddRankBetween()
		{
			this.mLabel_mc.gotoAndStop(4);
			this.mRankLower_txt.x = 113;
			this.mRankLower_txt.y = 9;
			this.mRankLower_txt.String = this.mRule.NeedRankLower + "";
			this.mLabel_mc.addChild(this.mRankLower_txt);
			this.mRankUpper_txt.x = 204;
			this.mRankUpper_txt.y = 9;
			this.mRankUpper_txt.String = this.mRule.NeedRankUpper + "";
			this.mLabel_mc.addChild(this.mRankUpper_txt);
		}

		void AddClassLower()
		{
			this.mLabel_mc.gotoAndStop(6);
			this.mClassIconLower_mc.x = 8;
			this.mClassIconLower_mc.y = 7;
			this.mClassIconLower_mc.Show(this.mRule.NeedClassIdLower);
			this.mLabel_mc.addChild(this.mClassIconLower_mc);
		}

		void AddClassUpper()
		{
			this.mLabel_mc.gotoAndStop(5);
			this.mClassIconUpper_mc.x = 8;
			this.mClassIconUpper_mc.y = 7;
			this.mClassIconUpper_mc.Show(this.mRule.NeedClassIdUpper);
			this.mLabel_mc.addChild(this.mClassIconUpper_mc);
		}

		/// <summary>
		/// Frame 7 holds both class slots: the lower icon sits at x 8 and the upper icon at x 99.
		/// </summary>
		void AddClassBetween()
		{
			this.mLabel_mc.gotoAndStop(7);
			this.mClassIconLower_mc.x = 8;
			this.mClassIconLower_mc.y = 7;
			this.mClassIconLower_mc.Show(this.mRule.NeedClassIdLower);
			this.mLabel_mc.addChild(this.mClassIconLower_mc);
			this.mClassIconUpper_mc.x = 99;
			this.mClassIconUpper_mc.y = 7;
			this.mClassIconUpper_mc.Show(this.mRule.NeedClassIdUpper);
			this.mLabel_mc.addChild(this.mClassIconUpper_mc);
		}
	}

	/// <summary>
	/// おすすめエントリー条件文字
	/// </summary>
	public class RecommendEntryRuleLabel : AbstractRuleLabel
	{
		/*
		 * Fields
		 */
		ImmutableRecommendEntryRuleModel mRule;

		MovieClip mLabel_mc;
		BitmapFontDisplay mRankLower_txt;

		/*
		 * Constructor
		 */
		public RecommendEntryRuleLabel()
		{
			this.AddChildren();
		}

		/// <summary>
		/// StopBlink removes the ENTER_FRAME handler, so nothing drives alpha once the clip is
		/// released.
		/// </summary>
		public override void Destroy()
		{
			this.mRule = null;
			this.mRankLower_txt.Destroy();
			this.mAsset_mc.removeChild(this.mLabel_mc);
			this.mLabel_mc = null;
			this.StopBlink();
			base.Destroy();
		}

		/// <summary>
		/// Only RECOMMEND_RANK_LOWER draws anything. A null rule or any other type leaves frame 1
		/// with no number, and no blinking because Reset stopped it.
		/// </summary>
		public void Update(ImmutableRecommendEntryRuleModel rule)
		{
			this.mRule = rule;
			this.Reset();
			if(rule == null) return;
			switch(rule.RecommendEntryRuleType)
			{
				case RecommendEntryRuleType.RECOMMEND_RANK_LOWER:
					this.AddRankLower();
					break;
			}
		}

		/*
		 * Private
		 */
		void AddChildren()
		{
			this.mLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "RecommendedEntryRuleLabel");
			this.mLabel_mc.stopAll();
			this.AddAsset(this.mLabel_mc);

			this.CreateRankLower();
		}

		void Reset()
		{
			this.mLabel_mc.gotoAndStop(1);
			this.mLabel_mc.removeChild(this.mRankLower_txt);
			this.StopBlink();
		}

		void CreateRankLower()
		{
			this.mRankLower_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.VERY_PARE_CYAN100, Align.CENTER, 1f);
			this.mRankLower_txt.Size = 48;
		}

		void AddRankLower()
		{
			this.mLabel_mc.gotoAndStop(2);
			this.mRankLower_txt.x = 250;
			this.mRankLower_txt.y = 70;
			this.mRankLower_txt.String = this.mRule.RecommendRankLower + "";
			this.mLabel_mc.addChild(this.mRankLower_txt);

			// Blinking starts only after the number is attached.
			this.StartBlink();
		}

		/// <summary>
		/// 点滅を開始する
		/// </summary>
		void StartBlink()
		{
			// Clears any earlier handler first, so repeated Updates never stack several
			// ENTER_FRAME listeners.
			this.StopBlink();

			this.addEventListener(CEvent.ENTER_FRAME, (CEvent e) =>
			{
				// Sets this label's own alpha every frame, so the whole label, number included,
				// blinks.
				base.alpha = BlinkView.GetBlinkValue(2f);
			});
		}

		/// <summary>
		/// 点滅を停止する
		/// </summary>
		void StopBlink()
		{
			// Removes every ENTER_FRAME listener on this object, not only the blink handler.
			this.removeAllEventListeners(CEvent.ENTER_FRAME);
		}
	}

	/// <summary>
	/// おすすめ戦闘条件をまとめたビュー
	/// </summary>
	public class RecommendRuleLabelView : AppDisplayObjectContainer
	{
		/*
		 * Fields
		 */
		RecommendEntryRuleLabel mEntryLabel_mc;

		/*
		 * Constructor
		 */
		public RecommendRuleLabelView () : base()
		{
			this.AddAsset();
		}

		/*
		 * Public
		 */
		public override void Destroy()
		{
			this.RemoveEntryLabel();
			base.Destroy();
		}

		/// <summary>
		/// The inner label is created on the first Update and reused after that; its own Update
		/// clears the previous rule.
		/// </summary>
		public void Update(ImmutableRecommendEntryRuleModel recommendEntryRule)
		{
			if(this.mEntryLabel_mc == null)
			{
				this.AddEntryLabel();
			}
			this.mEntryLabel_mc.Update(recommendEntryRule);
		}

		/*
		 * Private
		 */
		void AddEntryLabel()
		{
			this.mEntryLabel_mc = new RecommendEntryRuleLabel();
			this.mAsset_mc.addChild(this.mEntryLabel_mc);
		}

		/// <summary>
		/// Detaches the label before destroying it and then nulls the field, so a second call does
		/// nothing.
		/// </summary>
		void RemoveEntryLabel()
		{
			if(this.mEntryLabel_mc == null) return;

			this.mAsset_mc.removeChild(this.mEntryLabel_mc);
			this.mEntryLabel_mc.Destroy();
			this.mEntryLabel_mc = null;
		}
	}

	/// <summary>
	/// もう一回デッキ不可ラベル
	/// </summary>
	public class RetryRuleLabel : AbstractRuleLabel
	{
		/*
		 * Fields
		 */
		MovieClip mLabel_mc;

		/*
		 * Constructor
		 */
		public RetryRuleLabel()
		{
			this.AddAsset();
		}

		/*
		 * Public
		 */
		public override void Destroy()
		{
			this.RemoveRetryDisabled();
		}

		/// <summary>
		/// Any existing clip is removed first, so calling with false twice still leaves one clip;
		/// true leaves the label empty.
		/// </summary>
		public void Update(bool isRetryEnabled)
		{
			this.RemoveRetryDisabled();
			if(isRetryEnabled) return;
			this.AddRetryDisabled();
		}

		/*
		 * Private
		 */
		void AddRetryDisabled()
		{
			this.mLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "RetryRuleLabel");
			this.mLabel_mc.stopAll();
			this.addChild(this.mLabel_mc);
		}

		/// <summary>
		/// The null check lets Destroy and Update call this whether or not a clip exists.
		/// </summary>
		void RemoveRetryDisabled()
		{
			if(this.mLabel_mc == null)
			{
				return;
			}

			this.removeChild(this.mLabel_mc);
			this.mLabel_mc = null;
		}
	}

	/// <summary>
	/// 戦闘条件をまとめたビュー
	/// </summary>
	public class RuleLabelView : AppDisplayObjectContainer
	{
		/*
		 * Fields
		 */
		ImmutableEntryRuleModel mEntryRule;
		/// <summary>
		/// Update stores these values so that the IfRequired and Update helpers read the latest
		/// ones.
		/// </summary>
		IDeckRule mDeckRule;
		bool mIsRetryEnabled;

		EntryRuleLabel mEntryLabel_mc;
		DeckRuleLabel mDeckLabel_mc;
		RetryRuleLabel mRetryLabel_mc;

		/// <summary>
		/// Gap added after a visible entry or deck label whose Exists is true.
		/// </summary>
		readonly float LABEL_SPACING = 8f;

		/*
		 * Constructor
		 */
		public RuleLabelView () : base()
		{
			this.AddAsset();
		}

		/*
		 * Public
		 */
		public override void Destroy()
		{
			this.RemoveEntryLabel();
			this.RemoveDeckLabel();
			this.RemoveRetryLabel();
			base.Destroy();
		}

		/// <summary>
		/// Labels are created before they are updated, and Layout runs last because it reads each
		/// label's width after its content changes. HasRule is read from entryRule and deckRule
		/// while their label does not exist yet, so they must not be null then. A label that
		/// already exists is kept and gets the new rule through its Update.
		/// </summary>
		public void Update(ImmutableEntryRuleModel entryRule, IDeckRule deckRule, bool isRetryEnabled = true)
		{
			this.mEntryRule = entryRule;
			this.mDeckRule = deckRule;
			this.mIsRetryEnabled = isRetryEnabled;

			this.AddEntryLabelIfRequired();
			this.AddDeckLabelIfRequired();
			this.AddRetryLabelIfRequired();

			this.UpdateEntryLabel();
			this.UpdateDeckLabel();
			this.UpdateRetryLabel();

			this.Layout();
		}

		/// <summary>
		/// Hiding a label makes Layout skip it, so the labels after it move left.
		/// </summary>
		public void SetEntryRuleLabelVisibility(bool state)
		{
			if (mEntryLabel_mc != null) this.mEntryLabel_mc.visible = state;
			this.Layout();
		}

		public void SetDeckRuleLabelVisibility(bool state)
		{
			if (mDeckLabel_mc != null) this.mDeckLabel_mc.visible = state;
			this.Layout();
		}

		/*
		 * Override
		 */
		override protected void Layout()
		{
			// Worked example: an entry label 200 wide that Exists puts the deck label at x 208. If
			// that deck label is 150 wide and Exists, the retry label goes to x 366. A label that
			// does not Exist adds its width with no gap.
			base.Layout();

			float x = 0f;

			// エントリー条件
			if(this.mEntryLabel_mc != null && this.mEntryLabel_mc.visible)
			{
				this.mEntryLabel_mc.x = x;
				x += mEntryLabel_mc.Exists ? mEntryLabel_mc.width + this.LABEL_SPACING : mEntryLabel_mc.width;
			}

			// デッキ条件
			if(this.mDeckLabel_mc != null && this.mDeckLabel_mc.visible)
			{
				this.mDeckLabel_mc.x = x;
				x += mDeckLabel_mc.Exists ? mDeckLabel_mc.width + this.LABEL_SPACING : mDeckLabel_mc.width;
			}

			// The retry label is placed even when it is hidden or empty. No spacing follows it
			// because it is the last label.
			if(this.mRetryLabel_mc != null) this.mRetryLabel_mc.x = x;
		}

		void AddEntryLabelIfRequired()
		{
			// The entry label is created only when the rule has one; otherwise it stays null and
			// Layout skips it.
			if(this.mEntryLabel_mc != null || !this.mEntryRule.HasRule) return;

			this.mEntryLabel_mc = new EntryRuleLabel();
			this.mAsset_mc.addChild(mEntryLabel_mc);
		}

		void UpdateEntryLabel()
		{
			if (this.mEntryLabel_mc == null) return;
			this.mEntryLabel_mc.Update(this.mEntryRule);
		}

		void RemoveEntryLabel()
		{
			if (this.mEntryLabel_mc == null) return;

			this.mEntryLabel_mc.Destroy();
			// Clearing the field lets a later Update create a fresh label.
			this.mEntryLabel_mc = null;
		}

		void AddDeckLabelIfRequired()
		{
			if (this.mDeckLabel_mc != null || !this.mDeckRule.HasRule) return;

			this.mDeckLabel_mc = new DeckRuleLabel();
			this.mAsset_mc.addChild(mDeckLabel_mc);
		}

		void UpdateDeckLabel()
		{
			if (this.mDeckLabel_mc == null) return;
			this.mDeckLabel_mc.Update(mDeckRule);
		}

		void RemoveDeckLabel()
		{
			if (this.mDeckLabel_mc == null) return;

			this.mDeckLabel_mc.Destroy();
			this.mDeckLabel_mc = null;
		}

		void AddRetryLabelIfRequired()
		{
			// Always created, since RetryRuleLabel itself decides whether to show anything.
			if(this.mRetryLabel_mc != null) return;

			this.mRetryLabel_mc = new RetryRuleLabel();
			this.mAsset_mc.addChild(mRetryLabel_mc);
		}

		void UpdateRetryLabel()
		{
			if(this.mRetryLabel_mc == null) return;
			this.mRetryLabel_mc.Update(this.mIsRetryEnabled);
		}

		void RemoveRetryLabel()
		{
			if(this.mRetryLabel_mc == null) return;

			this.mRetryLabel_mc.Destroy();
			this.mRetryLabel_mc = null;
		}
	}
}
