/*
 * Shows the current user's profile header: name and status, rank, gold, star pieces, experience
 * and stamina with progress bars, and a stamina recovery countdown. The constructor subscribes to
 * user-data updates and clock ticks, builds every child display, fills them once from
 * UserManager.Instance.User, then fits the header to the stage width. A user-data update refreshes
 * all values, while a clock tick refreshes only the recovery countdown. AddChildren must run
 * before Update, because Update writes into the fields it creates. Destroy removes both event
 * handlers.
 */
using System;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;
using pumpkin.text;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class ProfileHeaderView : AppDisplayObjectContainer
	{
		// MovieClips
		private UsernameStatusView mUsernameStatus_mc;
		private BitmapFontDisplay mRank_txt;
		private BitmapFontDisplay mGold_txt; // 所持ゴールド
		private BitmapFontDisplay mStarPiece_txt; // プラーナ
		private BitmapFontDisplay mExp_txt;
		private BitmapFontDisplay mStaminaMax_txt; // スタミナの最大値
		private BitmapFontDisplay mStaminaCurrent_txt; // スタミナの現在値
		private MovieClip mExpProgressBar_mc; // EXPプログレスバー
		private MovieClip mStaminaProgressBar_mc; // スタミナプログレスバー
		private MovieClip mExpMax_mc; // 最大ランク時のMAX表示
		private MovieClip mExpAto_mc; // あと
		private RestTimeView mRecoveryRestTime_mc; // スタミナ回復の残り時間
		private MovieClip mShadow_mc;

		/// <summary>
		/// The gold and star-piece numbers each sit in their own container, so Adjust can shrink
		/// the container as one unit without changing the text's own scale.
		/// </summary>
		private DisplayObjectContainer mGoldContainer;
		private DisplayObjectContainer mStarPieceContainer;

		public ProfileHeaderView()
		{
			// ユーザー情報が更新された時に呼ばれる
			UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
			
			// APIClockからTickが通知される時に呼ばれる
			APIClock.Instance.TickEvent += OnTick;
			
			//MovieClip
			AddChildren();
			// Update reads the text fields and views created by AddChildren, so swapping these two
			// calls would dereference null fields.
			Update();
			
			Layout();
		}

		public override void Destroy()
		{
			// Events
			UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;
			// Both singletons' events hold delegates bound to this instance, so without these
			// removals the handlers would keep firing after Destroy.
			APIClock.Instance.TickEvent -= OnTick;

			mUsernameStatus_mc.Destroy();
			base.Destroy();
		}

		public bool HiddenShadow
		{
			// With no shadow clip the property reports hidden, and the setter then does nothing.
			get { return (mShadow_mc == null ? true : !mShadow_mc.visible); }
			set { if (mShadow_mc != null) mShadow_mc.visible = !value; }
		}

		// Layout
		protected override void Layout()
		{
			base.Layout();
			LayoutUtils.FitToStageWidth(this);
		}

		// 子供を置く
		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ProfileHeaderView"));

			mShadow_mc = AsMovieClip(mAsset_mc, "shadow_mc");
			mExpProgressBar_mc = AsMovieClip(mAsset_mc, "exp_mc");
			mStaminaProgressBar_mc = AsMovieClip(mAsset_mc, "stamina_mc");
			mExpMax_mc = AsMovieClip(mAsset_mc, "exp_max");
			mExpAto_mc = AsMovieClip(mAsset_mc, "exp_ato");
			// The clip found in the asset is wrapped in a RestTimeView, and the wrapper is added
			// back to the asset.
			mRecoveryRestTime_mc = new RestTimeView(AsMovieClip(mAsset_mc, "recoveryRestTime_mc"));
			mAsset_mc.addChild(mRecoveryRestTime_mc);
			
			// AddStamina creates the current-stamina text before the max-stamina text, because the
			// max text copies the current text's position.
			AddUsernameStatus();
			AddRank();
			AddGold();
			AddStarPiece();
			AddExp();
			AddStamina();
		}

		// ユーザ名外枠作成
		protected void AddUsernameStatus()
		{
			mUsernameStatus_mc = new UsernameStatusView(UsernameStatusView.Style.PROFILE_HEADER);
			mUsernameStatus_mc.x = 21;
			mUsernameStatus_mc.y = 20;
			mAsset_mc.addChild(mUsernameStatus_mc);
		}
		
		// ランクを作成
		private void AddRank()
		{
			mRank_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.CENTER);
			mRank_txt.Size = 44f;
			mRank_txt.x = 80;
			mRank_txt.y = 132;
			mAsset_mc.addChild(mRank_txt);
		}
		
		// 所持ゴールドを作成
		private void AddGold()
		{
			mGoldContainer = new DisplayObjectContainer();
			mGold_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT);
			mGold_txt.x = 0;
			mGold_txt.y = -20;
			// The text is right-aligned at x 0 inside the container, so the container's position
			// at x 990 is the point the number aligns to.
			mGoldContainer.x = 990;
			mGoldContainer.y = 54;
			mGoldContainer.addChild(mGold_txt);
			mAsset_mc.addChild(mGoldContainer);
			mGold_txt.Size = 48f;
		}

		// プラーナを作成
		private void AddStarPiece()
		{
			mStarPieceContainer = new DisplayObjectContainer();
			mStarPiece_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SKYBLUE100, Align.RIGHT);
			mStarPiece_txt.x = 0;
			mStarPiece_txt.y = -20;
			mStarPieceContainer.x = 990;
			mStarPieceContainer.y = 137;
			mStarPieceContainer.addChild(mStarPiece_txt);
			mAsset_mc.addChild(mStarPieceContainer);
			mStarPiece_txt.Size = 48f;
		}

		// exp表示を作成
		private void AddExp()
		{
			mExp_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT);
			mExp_txt.Size = 36;
			mExp_txt.x = 700;
			mExp_txt.y = 100;
			mAsset_mc.addChild(mExp_txt);
		}

		// 現在のスタミナ、最大値を作成
		private void AddStamina()
		{
			AddCurrentStamina();
			AddMaxStamina();
		}

		private void AddCurrentStamina()
		{
			// This runs again from UpdateStamina when the colour has to change, so any existing
			// text is destroyed and removed first to leave only one in the asset.
			if (mStaminaCurrent_txt != null)
			{
				mStaminaCurrent_txt.Destroy();
				mAsset_mc.removeChild(mStaminaCurrent_txt);
				mStaminaCurrent_txt = null;
			}
			int current = UserManager.Instance.User.CurrentStamina;
			int max = UserManager.Instance.User.MaxStamina;
			// Orange is used only when current is strictly above max (for example 120 of 100);
			// equal or lower values use light green.
			NumberStyle StaminaColor = current > max ? NumberStyle.ORANGE100 : NumberStyle.LIGHTGREEN100;
			
			mStaminaCurrent_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, StaminaColor, Align.RIGHT);
			mStaminaCurrent_txt.Size = 36;
			mStaminaCurrent_txt.x = 700;
			mStaminaCurrent_txt.y = 138;
			mAsset_mc.addChild(mStaminaCurrent_txt);
		}

		private void AddMaxStamina()
		{
			mStaminaMax_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.LIGHTGREEN100, Align.RIGHT);
			mStaminaMax_txt.Size = 36;
			// This only copies the starting position; UpdateStamina later moves the current text
			// to the left of this one.
			mStaminaMax_txt.x = mStaminaCurrent_txt.x;
			mStaminaMax_txt.y = mStaminaCurrent_txt.y;
			mAsset_mc.addChild(mStaminaMax_txt);
		}

		// 文字列をリサイズする
		private void Adjust(DisplayObjectContainer target, int maxsize)
		{
			// scaleX is reset before measuring, so a shrink from an earlier call does not hide a
			// width that now fits. For example, a width of 240 with maxsize 180 gives a scale of
			// 0.75 on both axes.
			target.scaleX = 1;
			
			if (target.width > maxsize)
			{
				float scale = maxsize / target.width;
				target.scaleX = scale;
				target.scaleY = scale;
			}
		}
		
		// 表示を更新する
		private void Update()
		{
			
			mUsernameStatus_mc.Update(
				UserManager.Instance.User.CupTitleId,
				UserManager.Instance.User.ClassMatch.LastHighestClassId,
				UserManager.Instance.User.ClassMatch.LastClassRankId,
				false,
				UserManager.Instance.User.Username,
				UserManager.Instance.User.IsOfficial,
				UserManager.Instance.User.IsAmbassador);
			
			// Appending an empty string turns each number into its text.
			mRank_txt.String = UserManager.Instance.User.Rank + "";
			mGold_txt.String = UserManager.Instance.User.Gold + "";
			mStarPiece_txt.String = UserManager.Instance.User.VC + "";
			
			Adjust(mGoldContainer, 180);
			Adjust(mStarPieceContainer, 180);
			
			UpdateStamina();
			UpdateExp();
		}
		
		private float TextWidth(UnityTTFBitmapTextField tf)
		{
			return tf.getTextContainer().width;
		}
		
		//MARK: Events

		// ユーザ情報更新
		private void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args)
		{
			Update();
		}

		// 時間の経過
		private void OnTick(object sender, APIClockEventArgs args)
		{
			UpdateStaminaRecoveryTime();
		}

		// 経験値を更新
		private void UpdateExp()
		{
			// The value starts at 1, so at max rank the bar is drawn full.
			float exp = 1;
			
			// 最大ランクだった場合
			if (UserManager.Instance.User.Rank == UserManager.Instance.User.MaxRank)
			{
				mExpAto_mc.visible = false;
				mExpMax_mc.visible = true;
				mExp_txt.visible = false;
			}
			else
			{
				mExpAto_mc.visible = true;
				mExpMax_mc.visible = false;
				mExp_txt.visible = true;
				
				// 経験値情報を更新する
				mExp_txt.String = UserManager.Instance.User.NextRankExp + "";
				// ExpProgress is scaled by 0.01, so a value of 45 fills the bar to 0.45.
				exp =
					UserManager.Instance.User.ExpProgress * 0.01f;
			}
			
			updateProgressBar(mExpProgressBar_mc, exp);
		}

		// スタミナを更新
		private void UpdateStamina()
		{
			int current = UserManager.Instance.User.CurrentStamina;
			int max = UserManager.Instance.User.MaxStamina;
			
			bool overMax = current > max;
			// The Style checks recreate the text only when the over-max state has flipped since
			// the last update, not on every refresh.
			if (overMax && mStaminaCurrent_txt.Style != NumberStyle.ORANGE100)
			{
				AddCurrentStamina();
			}
			else if (!overMax && mStaminaCurrent_txt.Style != NumberStyle.LIGHTGREEN100)
			{
				AddCurrentStamina();
			}
			mStaminaMax_txt.String = "/" + max;
			mStaminaCurrent_txt.String = "" + current;
			
			// This puts the current value just left of the "/max" text with a 3-pixel gap. For
			// example, a max text at x 700 with width 60 puts the current value at x 637.
			mStaminaCurrent_txt.x = mStaminaMax_txt.x - mStaminaMax_txt.width - 3;
			
			// Ratios above 1, such as 120/100, are clamped to a full bar by updateProgressBar.
			float progress = (float)current / (float)max;
			updateProgressBar(mStaminaProgressBar_mc, progress);
			
			// The countdown is refreshed on every user-data update as well as on every clock tick.
			UpdateStaminaRecoveryTime();
			
		}
		
		// スタミナ回復時間を更新
		private void UpdateStaminaRecoveryTime()
		{
			// スタミナ回復して、最大値になっていたらもうだめ～☆
			if (UserManager.Instance.User.IsMaxStamina)
			{
				mRecoveryRestTime_mc.visible = false;
				return;
			}
			
			var nextRecovery = UserManager.Instance.NextStaminaRecoveryTime;
		
			// When Span returns null, the countdown is hidden instead of being updated.
			string formatted = DateTimeUtils.Span(APIClock.Instance.Now, nextRecovery);
			if(formatted != null)
				mRecoveryRestTime_mc.Update(formatted);
			else
				mRecoveryRestTime_mc.visible = false;
		}
		
		// プログレスバーを更新する
		private void updateProgressBar(MovieClip progressBar_mc, float progress)
		{
			// Progress is clamped to the range 0 to 1 before it becomes the bar's horizontal
			// scale; for example, 1.3 becomes 1 and -0.2 becomes 0.
			if (progress > 1)
			{
				progress = 1;
			}
			else if (progress < 0)
			{
				progress = 0;
			}
			
			progressBar_mc.scaleX = progress;
		}
	}
}
