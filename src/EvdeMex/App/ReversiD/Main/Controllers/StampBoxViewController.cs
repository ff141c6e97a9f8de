/*
 * Shows a stamp set's stamps in a three-column grid under a header with owned and total counts and
 * a filter button. The constructor builds the filter list first and then the filtered stamp list.
 * Views exist only between the end of the appear task and Disappear. The grid creates and fills
 * cells through CreateStampThumbnail and UpdateStampThumbnail, indexing mStampList by cell index,
 * so the list must be rebuilt before the cell count is pushed. Virtual hooks let subclasses narrow
 * the list, add views, reserve bottom space and change tap handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// 貼圖一覧
	/// </summary>
	public class StampBoxViewController : AbstractStampChangeViewController
	{
        //--------------------------------------
		// プロパティ
		//--------------------------------------
		private BoxHeader mHeader = null;
		
		/// <summary>
		/// Null while the screen is not shown; UpdateStampBoxView does nothing then.
		/// </summary>
		private GridView<StampBoxThumbnail> mStampBoxView = null;
		
		/// <summary>
		/// The filtered stamps in display order; a grid cell's Index is a position in this list.
		/// </summary>
		protected List<StampModel> mStampList = null;
		
		private MultiFilterViewController mFilterViewController = null;
		
		private FilterInfoList<StampModel> mFilterInfoList = null;
		
        
        //--------------------------------------
		// コンストラクタ
		//--------------------------------------
		public StampBoxViewController(DisplayObjectContainer container, StampSetModel stampSet)
			: base(container, stampSet)
		{
			// フィルタ情報
			UpdateStampFilterInfoList();
			
			// 貼圖リスト
			UpdateStampList();
			
			Content							= Content.STAMP_BOX;
			
			Title							= "所持貼圖";
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			
			NavigationController.NavigationBar.HiddenDetail = true;
			// Header and grid are not built here but only when the appear task completes.
			StartAppearTask();
		}
		
		public override void Disappear(bool animated)
		{
			// The appear task started in Appear is stopped before the views it would add are
			// removed.
			StopAppearTask();
			RemoveViews();
			DestroyFilterController();
			StampDetailViewController.Dissmiss();
			
			base.Disappear(animated);
		}
		
		public override bool PreferredNavigationBarShadowHidden()
		{
			return true;
		}
		
		protected override bool ContentNavigationBarShadowRequired()
		{
			return true;
		}
        
        
		
        //--------------------------------------
        // プロテクテッドメソッド
        //--------------------------------------
		protected virtual void UpdateStampFilterInfoList()
		{
			// Built from the whole stamp set; UpdateStampList filters through it, so this must run
			// first.
			mFilterInfoList = StampFilterFactory.Create(mStampSet, null);
		}
		
		protected virtual void UpdateStampList()
		{
			// The list is replaced, not edited; after a change, UpdateStampBoxView must run so the
			// grid's cell count matches.
			mStampList = mFilterInfoList.Filter(mStampSet.StampList);
		}
		
		protected virtual float GetMarginBottom()
		{
			// No extra space above the tab bar here; a subclass with a bottom panel returns its
			// height.
			return 0;
		}
		
		protected virtual void OnSelectStamp(StampBoxThumbnail thumb)
		{
			// Owned stamps open the detail view, and unowned ones show how to get them.
			StampModel stamp = mStampList[thumb.Index];
			if (stamp.IsGet) {
				StampDetailViewController.Create(mStampList[thumb.Index]);
			} else {
				CreateAlert_HowToGet(stamp);
			}
		}
		
		/// <summary>
		/// A long press does the same as a tap here, but subclasses can override it on its own.
		/// </summary>
		protected virtual void OnLongSelectStamp(StampBoxThumbnail thumb)
		{
			StampModel stamp = mStampList[thumb.Index];
			if (stamp.IsGet) {
				StampDetailViewController.Create(mStampList[thumb.Index]);
			} else {
				CreateAlert_HowToGet(stamp);
			}
		}
		
		protected virtual void UpdateStampThumbnail(StampBoxThumbnail thumb)
		{
			StampModel stamp = mStampList[thumb.Index];
			thumb.UpdateStamp(stamp);
		}
		
		protected void UpdateStampBoxView()
		{
			if (mStampBoxView != null) {
				// Only the count is pushed; cell contents come back through UpdateStampThumbnail.
				mStampBoxView.UpdateCellCount(mStampList.Count);
			}
		}
		
        //--------------------------------------
		// プライベートメソッド
		//--------------------------------------
		private void StartAppearTask()
		{
			// Stopping first leaves only one task running if Appear is called again.
			StopAppearTask();
			// The lock blocks input until the task's completion unlocks and adds the views.
			MainScene.Instance.Lock(true);
			RunAppearTask(
				Routine.Func(() => {
					MainScene.Instance.Unlock();
					AddViews();
				})
			);
		}
		
		protected virtual void AddViews()
		{
			AddHeader();
			AddStampBoxView();
		}
		
		protected virtual void RemoveViews()
		{
			RemoveHeader();
			RemoveStampBoxView();
		}
		
		// -------------------------- ヘッダー--------------------------
		private void AddHeader()
		{
			// ヘッダー
			mHeader				= new BoxHeader();
			mView_mc.addChild(mHeader);
			// The -1 makes the header overlap the navigation bar by one pixel.
			mHeader.y			= LayoutUtils.NAV_BAR_H - 1;
			
			// アイコン
			MovieClip icon		= LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Stamp");
			mHeader.addChild(icon);
			icon.x				= icon.y = 10;
			
			// 詳細テキスト
			mHeader.UpdateLeftLabel(mStampSet.GetStampCount(), mStampSet.GetStampTotalCount());
			
			// ボタン
			mHeader.AddFilterButton(OnSelectFilter);
			
			// 更新
			UpdateHeader();
		}
		
		private void RemoveHeader()
		{
			if (mHeader != null) {
				mHeader.Destroy();
				mView_mc.removeChild(mHeader);
				mHeader = null;
			}
		}
		
		private void UpdateHeader()
		{
			// The button shows as active only when a filter list exists and has a checked filter.
			mHeader.UpdateFilterButton(mFilterInfoList != null && mFilterInfoList.IsExistCheckedFilter());
		}
		
		private void OnSelectFilter()
		{
			// Any filter controller still open is closed before a new one is created.
			DestroyFilterController();
			
			// フィルターターを開く
			mFilterViewController = new MultiFilterViewController(CameraHelper.ModalLayer, mFilterInfoList);
			mFilterViewController.Appear(true);
			
			mFilterViewController.CompleteCallback = () => {
				// The list and grid are rebuilt only when the filter state changed, but the header
				// is refreshed and the controller destroyed either way.
				if (mFilterViewController.IsUpdatedState()) {
					UpdateStampList();
					UpdateStampBoxView();
				}
				UpdateHeader();
				
				DestroyFilterController();
			};
		}
		
		private void DestroyFilterController()
		{
			if (mFilterViewController != null)
			{
				mFilterViewController.Disappear(true);
				mFilterViewController.Destroy();
				mFilterViewController = null;
			}
		}
		
		// -------------------------- 表示 --------------------------
		private void AddStampBoxView()
		{
			mStampBoxView = new GridView<StampBoxThumbnail>(3);
			mStampBoxView.DelegateCreateCell = CreateStampThumbnail;
			mStampBoxView.DelegateUpdateCell = UpdateStampThumbnail;
			// The grid runs from the header's bottom edge down to the tab bar plus
			// GetMarginBottom, so a subclass's bottom panel does not cover it.
			Rect rect = LayoutUtils.CalculateContentRect(mHeader.y + mHeader.HeightExludeShadow, LayoutUtils.TAB_BAR_H + GetMarginBottom());
			mStampBoxView.UpdateTableRect(rect, 48, 48, 60);
			// Index 0 puts the grid behind the header and any panel added earlier.
			mView_mc.addChildAt(mStampBoxView, 0);
			
			UpdateStampBoxView();
		}
		
		private void RemoveStampBoxView()
		{
			if (mStampBoxView != null)
			{
				mStampBoxView.Destroy();
				mView_mc.removeChild(mStampBoxView);
				mStampBoxView = null;
			}
		}
		
		private StampBoxThumbnail CreateStampThumbnail()
		{
			return new StampBoxThumbnail(delegate(StampThumbnail t) {
				StampBoxThumbnail thumb = t as StampBoxThumbnail;
				// Taps and long presses go to separate virtual handlers.
				if (!t.IsLongTouch) {
					OnSelectStamp(thumb);
				} else {
					OnLongSelectStamp(thumb);
				}
			})
			{
				ShowTabNum			= true,
			};
		}
		
		private void CreateAlert_HowToGet(StampModel stamp)
		{
			// An unowned stamp without how-to-get data gets no response to a tap.
			if (stamp.HowToGet == null) {
				return;
			}
			
			AlertsFactory.CreateHowToGetThisStamp(CameraHelper.AlertLayer, stamp.HowToGet, null);
		}
	}
}
