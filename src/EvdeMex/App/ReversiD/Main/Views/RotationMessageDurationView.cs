/*
 * Shows a rotating message bar for a timed offer. When an end time is set, the first message is
 * the duration text, followed by each bonus description with its own remaining time. With no end
 * time, only bonus messages rotate, and these are drawn in BONUS_COLOR. A right-aligned rest-time
 * field is taken from TTFCache and handed back on Destroy. Update stores the colour, end time and
 * bonuses, then calls the base Update to refresh the message.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;
using pumpkin.text;
using pumpkin.swf;
using UnityEngine;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class RotationMessageDurationView : AbstractRotationMessageView
	{
		private static readonly Color BONUS_COLOR = ReversidText.COLOR_YELLOW_BASIC;
		private double mToTime;
		private ImmutableBonusListModel mBonusList;
		private UnityTTFBitmapTextField mRestTime_txt;
		/// <summary>
		/// Prefix passed to CreateDurationText for the duration message.
		/// </summary>
		private string mToTimePrefix = "開放日期";
		
		public RotationMessageDurationView (
			MovieClip asset = null, 
			float messageY = 0, 
			float totalWidth = 966) : 
			base (asset, totalWidth)
		{
			// Set before AddChildren because AddRestTime places the rest-time field at mMessageY.
			mMessageY = messageY;
			AddChildren ();
		}
		
		public static RotationMessageDurationView CreateFooterDurationBar ()
		{
			var mc = LinkageSWF.CreateMovieClip (LinkageSWF.MAIN_ASSETS, "DurationView");
			// The footer bar places its message at y 5 and uses the asset's own width as the
			// message width.
			var view = new RotationMessageDurationView (mc, 5f, mc.width);
			return view;
		}
		
		public string ToTimePrefix {
			get {
				return mToTimePrefix;
			}
			set {
				mToTimePrefix = value;
			}
		}
		
		public override void Destroy ()
		{
			RemoveRestTime ();
			base.Destroy ();
		}
		
		public void Update (Color durationColor, double toTime, ImmutableBonusListModel bonusList = null)
		{
			mMessageDefaultColor = durationColor;
			UpdateMessageColor ();
			mToTime = toTime;
			mBonusList = bonusList;
			// The rest time is measured from APIClock's current time, not the device clock.
			var restTime = DateTimeUtils.RestTime (APIClock.Instance.Now, mToTime, false);
			SetRestTime (restTime);
			Update ();
		}
		
		public void SetRestTime (string value)
		{
			if (mRestTime_txt == null) {
				return;
			}
			mRestTime_txt.text = value;
			// The rest time is hidden whenever no end time is set, meaning mToTime is 0 or less.
			mRestTime_txt.visible = mToTime > 0;
		}
		
		protected override void AddChildren ()
		{
			base.AddChildren ();
			AddRestTime ();
		}
		
		protected override string GetCurrentMessage ()
		{
			string msg = null;

			// With no end time and no bonuses there is nothing to show, so an empty string is
			// returned.
			if (mToTime == 0 && !HasBonus()) {
				return string.Empty;
			} else if (mToTime == 0) {
				// With no end time, the index walks the bonuses directly and wraps to 0 once it
				// reaches Count.
				mCurrentMessageIndex = mBonusList.Count <= mCurrentMessageIndex ? 0 : mCurrentMessageIndex;
				UpdateMessageColor (true);
				msg = GetBonusMessageAt (mCurrentMessageIndex);
			} else {
				if (HasBonus ()) {
					// With an end time, index 0 is the duration and indices 1 to Count map to
					// bonuses 0 to Count-1. For example, with 2 bonuses the index runs 0, 1, 2,
					// and 3 resets to 0.
					mCurrentMessageIndex = mBonusList.Count < mCurrentMessageIndex ? 0 : mCurrentMessageIndex;
				} else {
					mCurrentMessageIndex = 0;
				}

				if (mCurrentMessageIndex == 0) {
					UpdateMessageColor ();
					msg = DateTimeUtils.CreateDurationText (mToTime, mToTimePrefix);
				} else if (mBonusList.Count >= mCurrentMessageIndex) {
					UpdateMessageColor (true);
					msg = GetBonusMessageAt (mCurrentMessageIndex - 1);
				}
			}
			// Advancing after the choice makes the next call show the following message.
			mCurrentMessageIndex ++;
			return msg;
		}
		
		protected override bool ExistMultiMessages ()
		{
			// With no end time, the bar rotates only if there are two or more bonuses. With an end
			// time, any bonus adds a second message beside the duration.
			if (mToTime <= 0 && HasBonus ()) {
				return mBonusList.Count > 1;
			} else {
				return HasBonus ();
			}
		}
		
		private void AddRestTime ()
		{
			if (mRestTime_txt != null) {
				return;
			}

			var format = ReversidText.CreateFormat (
				ReversidText.FONT_GOTHIC, 
				ReversidText.COLOR_YELLOW_BASIC, 
				30, 
				TextFieldAlign.RIGHT, 
				false, 
				1.2f);

			mRestTime_txt = TTFCache.Get (TTFCacheKey.BASIC_BANNER_CELL_RESTTIME, format);
			mRestTime_txt.width = 300;
			// The field is right-aligned 25 units inside the message width: 966 - 25 - 300 gives x
			// = 641.
			mRestTime_txt.x = mMaxMessageWidth - 25 - mRestTime_txt.width;
			mRestTime_txt.y = mMessageY;
			mAsset_mc.addChild (mRestTime_txt);
		}
		
		private void RemoveRestTime ()
		{
			if (mRestTime_txt != null) {
				// The field goes back to the cache instead of being destroyed, and is nulled so
				// this view no longer touches it.
				TTFCache.Cache (mRestTime_txt);
				mRestTime_txt = null;
			}
		}
		
		private bool HasBonus ()
		{
			return mBonusList != null && mBonusList.Count > 0;
		}
		
		private string GetBonusMessageAt (int index)
		{
			var bonus = mBonusList [index];
			var restTime = DateTimeUtils.RestTime (APIClock.Instance.Now, bonus.ToTime, false);
			// Each bonus message is its description followed by the time left until that bonus
			// ends.
			return string.Format ("{0} {1}", bonus.Description, restTime);
		}
		
		private void UpdateMessageColor (bool isBonusMessage = false)
		{
			mCurrentMessageColor = isBonusMessage 
				? BONUS_COLOR
				: mMessageDefaultColor;
		}
	}
}
