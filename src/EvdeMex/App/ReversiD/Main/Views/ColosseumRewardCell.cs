/*
 * A colosseum reward row, and the WinText counter it uses. The cell loads its RewardCell asset,
 * puts a thumbnail, name and win-count text on base_mc, and wraps the asset's focusFrameTop and
 * focusFrameBottom clips in a focus frame. Update binds a reward and replaces the icon.
 * CompleteReward darkens the row and shows the completed stamp at once, and
 * StartCompleteRewardAnimation does the same with tweens. StartFocusInAnimation drives the focus
 * frame and returns a tween that callers can chain on. WinText draws a number followed by a "won"
 * clip, plus an optional "more" clip, placed from the number's width.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Models;
using pumpkin.display;
using pumpkin.text;
using pumpkin.tweener;
using UnityEngine;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class ColosseumRewardCell : AbstractCell
	{
		public static readonly Rect CELL_RECT = new Rect(0, 0, 966, 204);

		/// <summary>
		/// Called with this cell when its thumbnail is tapped.
		/// </summary>
		private System.Action<ColosseumRewardCell> mCardSelectCallback;
		private ColosseumRewardCellFocusFrame mFocusFrame_mc;
		private MovieClip mCompleted_mc;
		private RewardThumbnail mThumb_mc;
		private MovieClip mBase_mc;
		private MovieClip mIcon_mc;
		private ColosseumRewardCellText mName_mc;
		private WinText mNeedWinCount_mc;

		public ColosseumRewardCell(
			System.Action<ColosseumRewardCell> cardSelectCallback
			)
		{
			mCardSelectCallback = cardSelectCallback;
			this.AddChildren();
			this.Layout();
		}

		public override void Destroy()
		{
			this.RemoveName();
			base.Destroy();
		}

		public ImmutableRewardModel Reward { get; private set; }

		public void Update(int displayNeedWinCount, ImmutableRewardModel reward)
		{
			this.Reward = reward;
			this.mThumb_mc.Update(Reward);
			// AddIcon removes any earlier icon, so repeated updates leave only one.
			this.AddIcon();
			this.UpdateName();
			this.UpdateNeedWinCount(displayNeedWinCount);
		}

		public void CompleteReward()
		{
			// Zero duration and zero delay apply the dark color at once.
			this.ColorTo(mBase_mc, Thumbnail.DARKNESS_COLOR, 0, 0, false);
			mCompleted_mc.visible = true;
		}

		/// <summary>
		/// With time 0 the frame snaps into place, and no sound or bounce plays. The returned tween
		/// is a zero-length move to the cell's own position, delayed by time, so its start marks
		/// the moment the frame arrives.
		/// </summary>
		public TweenerObj StartFocusInAnimation(float time ,int totalWin , int restWin , bool allComplted)
		{
			if (time > 0)
			{
				AudioManager.PlayAudioEvent("sfx_sys065_s");
			}
			mFocusFrame_mc.FocusIn(time, totalWin, restWin, allComplted);
			return MoveTo(this, this.x, this.y, 0, time, false, "easeOutExpo")
				.OnStart(() =>
				{
					if (time > 0)
					{
						var y = mBase_mc.y;
						// Lifts the base 10 px and bounces it back to its old y over 0.3 s. When
						// every reward is complete, the offset is 0.
						mBase_mc.y -= allComplted ? 0 : 10;
						MoveTo(mBase_mc, mBase_mc.x, y, 0.3f, 0, true, "easeOutBounce");
					}
				});
		}

		/// <summary>
		/// With delay 0, the darkening runs from 0 to 0.1 s. The stamp starts at scale 2 and fades
		/// in from 0.1 s with a sound, then scales to 1 from 0.2 to 0.5 s. The returned 0.6 s move
		/// to the stamp's current place ends at 0.8 s and can be used to chain the next step.
		/// </summary>
		public TweenerObj StartCompleteRewardAnimation(float delay = 0)
		{
			this.ColorTo(mBase_mc, Thumbnail.DARKNESS_COLOR, 0.1f, delay, false);
			this.Scale(mCompleted_mc, 2);
			delay += 0.1f;
			this.FadeIn(mCompleted_mc, 0.1f, delay, false, "linear")
				.OnStart(() =>
				{
					AudioManager.PlayAudioEvent("sfx_sys064_s");
				});
			delay += 0.1f;
			this.ScaleTo(mCompleted_mc, 1, 0.3f, delay, false, "easeOutBounce");
			return MoveTo(mCompleted_mc, mCompleted_mc.x, mCompleted_mc.y, 0.6f, delay, false, "easeOutExpo");
		}

		/// <summary>
		/// 110 + 30 = 140, from the frame's fixed heights.
		/// </summary>
		public float FocusTotalHeight {get {return FocusTopHeight + FocusBottomHeight;}}
		public float FocusTopHeight { get { return mFocusFrame_mc.TopHeight;}}
		public float FocusBottomHeight { get { return mFocusFrame_mc.BottomHeight;}}


		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COLOSSEUM, "RewardCell"));
			mBase_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "base_mc");
			AddThumb();
			AddName();
			AddNeedWinCount();
			// The focus frame reuses clips that already exist in the asset.
			mFocusFrame_mc = new ColosseumRewardCellFocusFrame(AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "focusFrameTop_mc"), AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "focusFrameBottom_mc"));
			mCompleted_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "completed_mc");
			// The stamp stays hidden until the reward is completed.
			mCompleted_mc.visible = false;
		}

		private void AddThumb()
		{
			mThumb_mc = new RewardThumbnail(false, true, false, () =>
				{
					mCardSelectCallback(this);
				});
			mBase_mc.addChild(mThumb_mc);
			mThumb_mc.x = 750;
			mThumb_mc.y = 15;
		}

		private void AddIcon()
		{
			if (mIcon_mc != null)
			{
				mBase_mc.removeChild(mIcon_mc);
				mIcon_mc = null;	
			}
			mIcon_mc = IconFactory.Reward(Reward);
			mBase_mc.addChild(mIcon_mc);
			mIcon_mc.x = 38;
			mIcon_mc.y = 133;
			// The icon is forced to 44×44 whatever the size of its source.
			mIcon_mc.width = mIcon_mc.height = 44;
		}

		private void AddName()
		{
			mName_mc = new ColosseumRewardCellText(this.width, 100);
			mBase_mc.addChild(mName_mc);
			mName_mc.x = 93;
			mName_mc.y = 137;
		}

		private void RemoveName()
		{
			if (mName_mc != null)
			{
				mName_mc.Destroy();
				mName_mc = null;
			}
		}

		private void AddNeedWinCount()
		{
			mNeedWinCount_mc = new WinText();
			mBase_mc.addChild(mNeedWinCount_mc);
			mNeedWinCount_mc.x = 53;
			mNeedWinCount_mc.y = 32;
		}

		private void UpdateName()
		{
			mName_mc.Text = Reward.DetailName;
		}

		private void UpdateNeedWinCount(int displayNeedWinCount)
		{
			// The "more" suffix shows only when the reward's NeedWinCount is 0. The count shown is
			// passed in separately.
			this.mNeedWinCount_mc.SetCount(displayNeedWinCount,Reward.NeedWinCount == 0);
		}
	}

	public class WinText : AppDisplayObjectContainer
	{
		private MovieClip mWon_mc;
		private MovieClip mMore_mc;
		private BitmapFontDisplay mCount_mc;
		private Align mAlign;

		/// <summary>
		/// Size 80 is the reference for the won clip's scale, size/80*0.8. The default gives 0.8,
		/// and size 40 gives 0.4.
		/// </summary>
		public WinText(float size = 80 , Align align = Align.LEFT)
		{
			mAlign = align;
			string linkageClass = "I_Yellow_Min_Won";
			mWon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_NUMBERS, linkageClass);
			base.addChild(mWon_mc);

			NumberStyle numberStyle = NumberStyle.YELLOW100i;
			var scale = 1.1f;
			mCount_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, numberStyle, this.mAlign, scale);
			base.addChild(mCount_mc);
			mCount_mc.Size = size;

			this.Scale(mWon_mc, size / 80f * 0.8f);


			mWon_mc.y = 2;

		}

		public void SetCount(int count ,bool moreThan = false)
		{
			mCount_mc.Num = count;
			// For left alignment, the won clip sits 5 px after the number. A right-aligned counter
			// keeps the won clip where it is and never shows "more".
			if (mAlign != Align.RIGHT)
			{
				mWon_mc.x = mCount_mc.width + 5;
			}

			if (moreThan)
			{
				AddMore();
			}
			else
			{
				RemoveMore();
			}
		}

		private void AddMore()
		{
			if (mAlign == Align.RIGHT)
			{
				return;
			}
			// The more clip is built once. It is placed again on each call because the number's
			// width may change.
			if( mMore_mc == null )
			{
				string linkageClass = "I_Yellow_Min_More";
				mMore_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_NUMBERS, linkageClass);
                base.addChild(mMore_mc);
            }
			
			Scale(mMore_mc, mWon_mc.scaleX);
			mMore_mc.x = mWon_mc.x + mWon_mc.width + 10;
			// Lines up the bottom of the more clip with the bottom of the won clip.
			mMore_mc.y = mWon_mc.y + (mWon_mc.height - mMore_mc.height);
		}

		private void RemoveMore()
		{
			if (mMore_mc != null)
			{
				this.removeChild(mMore_mc);
				mMore_mc = null;
			}
		}
	}
}
