/*
 * Shows one stamp in the stamp box, adding a "New" mark to StampThumbnail. UpdateStamp stores the
 * stamp info, shows frame 1 for acquired stamps and frame 2 otherwise, sets the tab number, and
 * shows the mark only for stamps that are both acquired and new. UpdateStampChecked hides the mark
 * while checked and reads the stored info, so it needs an earlier UpdateStamp call.
 */
using pumpkin.display;
using pumpkin.events;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// スタンプボックスサムネイル表示クラス.
	/// </summary>
	public class StampBoxThumbnail : ReversiD.Views.StampThumbnail
	{
		#region インスタンスフィールド.
		private NewIcon mIsNewMark_mc;
		private Models.IStampInfo mStampInfo;
		#endregion
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StampBoxThumbnail()
		{

		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="selectCallback"></param>
		public StampBoxThumbnail(Action<ReversiD.Views.StampThumbnail> selectCallback) : base(selectCallback)
		{

		}

		/// <summary>
		/// チェック状態を更新する
		/// </summary>
		/// <param name="isChecked"></param>
		public override void UpdateStampChecked(bool isChecked)
		{
			// After the base update, unchecking brings the mark back whenever the stored stamp is
			// new; IsGet is not checked again here.
			base.UpdateStampChecked(isChecked);

			// チェックされたら、New表示を消す
			UpdateStampIsNew(!isChecked && mStampInfo.IsNew);
		}

		/// <summary>
		/// スタンプを更新する
		/// </summary>
		/// <param name="stamp"></param>
		public void UpdateStamp(Models.IStampInfo stamp)
		{
			mStampInfo = stamp;
			base.UpdateStamp(stamp);

			mStampThumb_mc.gotoAndStop(stamp.IsGet ? 1 : 2);
			UpdateTabNum(stamp.SetIndex);

			UpdateStampIsNew(stamp.IsGet && stamp.IsNew);
		}

		/// <summary>
		/// New表示を更新する
		/// </summary>
		/// <param name="isnew"></param>
		private void UpdateStampIsNew(bool isnew)
		{
			var mc = mAsset_mc as MovieClip;
			if (isnew)
			{
				// The mark is created once with fixed placement, and later calls re-add the same
				// instance.
				if (mIsNewMark_mc == null)
				{
					mIsNewMark_mc = new NewIcon(NewIconType.CARD, true);
					mIsNewMark_mc.x = 219;
					mIsNewMark_mc.y = -1;
				}
				mc.addChild(mIsNewMark_mc);
			}
			else if (mIsNewMark_mc != null)
			{
				// The mark is only detached, and the instance is kept for the next time it is
				// shown.
				mc.removeChild(mIsNewMark_mc);
			}
		}
	}
}
