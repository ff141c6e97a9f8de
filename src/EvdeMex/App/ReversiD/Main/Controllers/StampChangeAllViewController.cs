/*
 * Lets the user choose owned stamps for every slot of one page, mCurrentIndex0, of the stamp set,
 * then saves the changes. The constructor records the stamps already on that page in
 * mCurrentStamps and copies them into mSelectedStamps, both sized SetCount[1]. Grid taps toggle a
 * stamp out of its slot or into the first empty one, asking first when the stamp sits on another
 * page. A bottom panel shows the chosen stamps and has OK and Clear buttons. OK compares selected
 * with current slot by slot and passes only the differences to SaveOrderedStampIndexes.
 */
using System;
using System.Linq;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// 所持貼圖の整体変更
	/// </summary>
	public class StampChangeAllViewController : StampBoxViewController
	{
        //--------------------------------------
		// プロパティ
		//--------------------------------------
		private int			mCurrentIndex0			= 0;
		
		/// <summary>
		/// Both arrays are indexed by slot, with null for an empty slot.
		/// </summary>
		private StampModel[] mCurrentStamps			= null;
		private StampModel[] mSelectedStamps		= null;
		/// <summary>
		/// The number of non-null entries in mSelectedStamps; every change to that array adjusts it
		/// too.
		/// </summary>
		private int			mSelectedStampCount		= 0;
		
		private MovieClip	mChangeView_mc			= null;
		private UIShiftDownButton mOK_btn			= null;
		private UIShiftDownButton mClear_btn		= null;
		
		private StampThumbnail[] mSelectedStampThumbnails = null;
		
		
        //--------------------------------------
		// コンストラクタ
		//--------------------------------------
		public StampChangeAllViewController(int currentIndex0, DisplayObjectContainer container, StampSetModel stampSet)
			: base(container, stampSet)
		{
			mCurrentIndex0			= currentIndex0;
			mSelectedStampCount		= 0;
			
			// 現在の貼圖
			mCurrentStamps			= new StampModel[mStampSet.SetCount[1]];
			// mStampList already holds only owned stamps, because the overridden UpdateStampList
			// runs inside the base constructor.
			mSelectedStamps			= new StampModel[mStampSet.SetCount[1]];
			for (int i = 0, l = mStampList.Count; i < l; i++) {
				StampModel stamp = mStampList[i];
				// A null SetIndex means the stamp is not placed; [0] is its page and [1] its slot.
				if (stamp.SetIndex != null && stamp.SetIndex[0] == mCurrentIndex0) {
					mCurrentStamps[stamp.SetIndex[1]] = stamp;
					mSelectedStamps[stamp.SetIndex[1]] = stamp;
					mSelectedStampCount++;
				}
			}
			
			Content					= Content.STAMP_CHANGE_ALL;
			Title					= "整體變更";
		}
		
        //--------------------------------------
		// プロテクテッド継承メソッド
		//--------------------------------------
		protected override void UpdateStampList()
		{
			// The base filter runs first, then the result is narrowed to owned stamps.
			base.UpdateStampList();
			
			// 持っている貼圖
			mStampList = mStampList.Where(stamp => stamp.IsGet).ToList();
		}
        
        //--------------------------------------
        // プロテクテッドメソッド
        //--------------------------------------
		protected override void AddViews()
		{
			// The panel must exist before the base adds the grid, because the grid's layout reads
			// GetMarginBottom, which uses the panel's height.
			AddChangeView();
			
			base.AddViews();
		}
		
		protected override void RemoveViews()
		{
			base.RemoveViews();
			
			RemoveChangeView();
		}
		
		protected override float	GetMarginBottom()
		{
			if (mChangeView_mc == null) {
				return base.GetMarginBottom();
			}
			// The grid stops 10 short of the panel's height, so it runs 10 under the panel's top
			// edge; a 200-high panel gives a margin of 190.
			return mChangeView_mc.height - 10;
		}
		
		protected override void OnSelectStamp(StampBoxThumbnail thumb)
		{
			StampModel clickStamp = mStampList[thumb.Index];
			StampModel willDeselectStamp = null, willSelectStamp = null;
			
			// 選択中の貼圖
			if (Array.IndexOf(mSelectedStamps, clickStamp) >= 0) {
				willDeselectStamp = clickStamp;
			}
			// まだ未選択
			else {
				willSelectStamp = clickStamp;
			}
			
			// 枠を全部選んでるので選択できない
			if (willSelectStamp != null && mSelectedStampCount >= mSelectedStamps.Length) {
				AlertsFactory.CreateCantSelectStampForTooMany(CameraHelper.AlertLayer, mSelectedStamps.Length);
			}
			// 選択
			else {
				// A deselect clears the slot that holds the stamp, and a select fills the first
				// empty slot. For example, with slots [A, null, B], tapping C puts it in slot 1.
				for (int i = 0, l = mSelectedStamps.Length; i < l; i++) {
					StampModel stamp = mSelectedStamps[i];
					// 選択解除OK
					if (stamp != null && stamp == willDeselectStamp) {
						mSelectedStamps[i] = null;
						mSelectedStampCount--;
						break;
					}
					// 選択
					else if (stamp == null && willSelectStamp != null) {
						// 他のページの貼圖を選択したので警告
						if (willSelectStamp.SetIndex != null && willSelectStamp.SetIndex[0] != mCurrentIndex0) {
							AlertSelectedStamp(willSelectStamp, i);
							return;
						}
						
						mSelectedStamps[i] = willSelectStamp;
						mSelectedStampCount++;
						break;
					}
				}
				UpdateSelectedThumbnails();
				UpdateStampBoxView();
			}
		}
		
		protected override void UpdateStampThumbnail(StampBoxThumbnail thumb)
		{
			// 貼圖の更新
			base.UpdateStampThumbnail(thumb);
			
			// 選択中
			StampModel stamp = mStampList[thumb.Index];
			thumb.UpdateStampChecked(Array.IndexOf(mSelectedStamps, stamp) >= 0);
			
			// Once every slot is filled, every cell is set disabled, checked or not.
			thumb.UpdateEnabled(mSelectedStampCount < mSelectedStamps.Length);
		}
        
        
        //--------------------------------------
		// プライベートメソッド
		//--------------------------------------
		// -------------------------- 貼圖変更 --------------------------
		private void AddChangeView()
		{
			mChangeView_mc = LinkageSWF.CreateMovieClip(LinkageSWF.STAMP_BOX, "StampChangeAllView");
			mView_mc.addChild(mChangeView_mc);
			mChangeView_mc.scaleY = mChangeView_mc.scaleX = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
			// The panel sits directly above the tab bar; its height is read after scaling.
			mChangeView_mc.y = LayoutUtils.STAGE_H - LayoutUtils.TAB_BAR_H - mChangeView_mc.height;
			
			// OK
			MovieClip btn_ok = mChangeView_mc.getChildByName("ok_btn") as MovieClip;
			mOK_btn = new UIShiftDownButton(btn_ok, delegate(UIButton btn) {
				ChangeAll();
			});
			
			// クリア
			MovieClip btn_clear = mChangeView_mc.getChildByName("clear_btn") as MovieClip;
			mClear_btn = new UIShiftDownButton(btn_clear, delegate(UIButton btn) {
				// Clear empties only the selection; mCurrentStamps is kept, so OK after Clear
				// takes every current stamp off its slot.
				mSelectedStamps = new StampModel[mStampSet.SetCount[1]];
				mSelectedStampCount = 0;
				UpdateSelectedThumbnails();
				UpdateStampBoxView();
			});
			
			// 貼圖
			mSelectedStampThumbnails = new StampThumbnail[mStampSet.SetCount[1]];
			for (int i = 0, l = mSelectedStampThumbnails.Length; i < l; i++) {
				
				// Each slot's thumbnail takes position and scale from the layout clip named for
				// its slot index.
				StampThumbnail thumb = AddStampThumbnail(mChangeView_mc, "stamp_" + i + "_layout");
				mSelectedStampThumbnails[i] = thumb;
			}
			
			UpdateSelectedThumbnails();
		}
		
		private void RemoveChangeView()
		{
			// OK
			if (mOK_btn != null) {
				mOK_btn.Destroy();
				mOK_btn = null;
			}
			
			// クリア
			if (mClear_btn != null) {
				mClear_btn.Destroy();
				mClear_btn = null;
			}
			
			if (mChangeView_mc != null)
			{
				mView_mc.removeChild(mChangeView_mc);
				mChangeView_mc = null;
			}
		}
		
		//--------------------------------------
		// 貼圖追加
		//--------------------------------------
		private static StampThumbnail AddStampThumbnail(MovieClip container, string layoutName)
		{
			// 貼圖
			StampThumbnail thumb = new StampThumbnail(null);
			container.addChild(thumb);
			
			// 初期化
			DisplayObject layout = container.getChildByName(layoutName);
			thumb.x = layout.x;
			thumb.y = layout.y;
			thumb.scaleY = thumb.scaleX = layout.scaleX;
			thumb.ShowTabNum = true;
			
			return thumb;
		}
		
		
		//--------------------------------------
		// 貼圖UI
		//--------------------------------------
		private void UpdateSelectedThumbnails()
		{
			for (int i = 0, l = mSelectedStampThumbnails.Length; i < l; i++) {
				StampModel stamp = mSelectedStamps[i];
				StampThumbnail thumb = mSelectedStampThumbnails[i];
				// Empty slots are hidden.
				thumb.visible = stamp != null;
				thumb.UpdateStamp(stamp);
			}
		}
		
		//--------------------------------------
		// アラート表示
		//--------------------------------------
		private void AlertSelectedStamp(StampModel newSelectedStamp, int selectedIndex)
		{
			// The page numbers in the alert are one-based.
			AlertsFactory.CreateChangeStampOtherPage(CameraHelper.AlertLayer, newSelectedStamp.SetIndex[0] + 1, mCurrentIndex0 + 1,
				(IAlert sender, int index) => {
					if (sender.IsSelectPositive) {
						// The stamp goes into the slot that was empty when the alert opened.
						mSelectedStamps[selectedIndex] = newSelectedStamp;
						mSelectedStampCount++;
						UpdateSelectedThumbnails();
						UpdateStampBoxView();
					}
				});
		}
		
		//--------------------------------------
		// 通信
		//--------------------------------------
		private void ChangeAll()
		{
			// 重複を削除
			mOrderedIndexes.Clear();
			// Slots that did not change add nothing, so an unchanged selection leaves the map
			// empty and saving just pops the screen.
			for (int i = 0, l = mSelectedStamps.Length; i < l; i++) {
				StampModel currentStamp = mCurrentStamps[i];
				StampModel selectedStamp = mSelectedStamps[i];
				if (currentStamp != selectedStamp) {
					// 前の選択貼圖を解除する必要がある
					if (currentStamp != null && Array.IndexOf(mSelectedStamps, currentStamp) < 0) {
						mOrderedIndexes[currentStamp] = null;
					}
					// 新しい貼圖を追加
					if (selectedStamp != null) {
						mOrderedIndexes[selectedStamp] = new int[] {mCurrentIndex0, i};
					}
				}
			}
			
			SaveOrderedStampIndexes();
		}
	}
}
