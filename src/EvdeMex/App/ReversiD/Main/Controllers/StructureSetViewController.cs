/*
 * Lists the structure packs that can be bought now from a sale list, with cells marking unread
 * packs as new. The list is rebuilt on Appear, after a purchase, and when a user-data update
 * brings a new sale list. Each rebuild rereads the pack list and the clock, prunes cache entries
 * for packs no longer listed, and restores the last scroll offset. Tapping a cell marks the pack
 * read and opens the purchase dialog. The user-data listener is added in the constructor and
 * removed in Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// 組合包
	/// </summary>
	public class StructureSetViewController : AppViewController
	{
        //--------------------------------------
		// プロパティ
		//--------------------------------------
        private float? mScrollHistroy = null;
        
        /// <summary>
        /// Taken once per rebuild and given to every cell, so all cells are drawn against the same
        /// time.
        /// </summary>
        private double mDisplayTime = 0;
        
		private ImmutablePurchaseSaleListModel mSaleList = null;
		
		private List<ImmutablePurchaseSaleModel> mStructurePackList = null;
		
		private ListView<StructurePackCell> mListView_mc = null;
		
		
        //--------------------------------------
		// コンストラクタ
		//--------------------------------------
		public StructureSetViewController(DisplayObjectContainer container, ImmutablePurchaseSaleListModel saleList)
			: base(container)
		{
			// コンテンツ定義
			Content			= Content.SHOP_STRUCTURE_SET;
			Title			= "組合包";
			
			// 初期化
			mSaleList				= saleList;
            
            // リスナーセット
            UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
		}
        
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			
            AddListView();
		}
        
		public override void Disappear(bool animated)
		{
            RemoveListView();
            
			base.Disappear(animated);
		}
		
		public override void Destroy()
		{
			// リスナー削除
            UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;
			
			// リスト削除
            RemoveListView();
			
			base.Destroy();
		}
		
		public override bool ProfileHeaderHidden()
		{
			return false;
		}
		
		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.SHOP;
		}
        
        
        //--------------------------------------
		// プライベートメソッド
		//--------------------------------------
        private void AddListView()
        {
            mDisplayTime = APIClock.Instance.Now;
            
			// A snapshot that cells index by position; it changes only on the next rebuild.
			mStructurePackList = mSaleList.GetPurchasableProductListNow(SakashoProductType.STRUCTURE);
			
			// キャッシュを削除
			StructureSetCache.RemoveOldStructurePackCaches(mStructurePackList);
            
            // リスト追加
            RemoveListView();
            
            // The old list was removed just above, which saved its scroll offset; that offset is
            // reapplied below. The first argument is the clip shown when there are no packs.
            mListView_mc = new ListView<StructurePackCell>(LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "NoStructureLabel"), CreateCell, UpdateCell);
            mListView_mc.UpdateTableRect(LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR, 0, 30, 30, 0);
            mListView_mc.UpdateCellCount(mStructurePackList.Count);
            
            mView_mc.addChild(mListView_mc);
            
            // Null until a list has been removed once, so the first build starts at the top.
            if (mScrollHistroy != null)
            {
                mListView_mc.ScrollY = mScrollHistroy.Value;
            }
        }
		
		private void RemoveListView()
		{
            if (mListView_mc != null)
			{
                // The offset is kept across Disappear and rebuilds and is reapplied by
                // AddListView.
                mScrollHistroy = mListView_mc.ScrollY;
                
                mListView_mc.Destroy();
                mView_mc.removeChild(mListView_mc);
                mListView_mc = null;
            }
        }
        
        private StructurePackCell CreateCell()
        {
			StructurePackCell cell = new StructurePackCell(delegate(ITableCell sender) {
                // キャッシュ保存
                var structurePack = mStructurePackList[sender.Index];
                // The pack is recorded in the cache before the dialog opens, and the cell drops
                // its new mark at once.
                StructureSetCache.ReadStructurePack(structurePack);
                
                // ゲージ更新
                (sender as StructurePackCell).UpdateNew(false);
                
                // 詳細を開く
                PresentModalPurchaseController(true, true, structurePack, Content.PURCHASE_SPECIAL_PACK, delegate (bool purchased, Content toContent) {
					if (purchased) {
                        // A purchase rebuilds the list, rereading which products can be bought
                        // now.
                        AddListView();
                    }
					if (toContent != Content.UNKNOWN) {
                        MainSceneHelper.JumpToTabContent(toContent);
                    }
				});
            });
            return cell;
        }
        
        private void UpdateCell(StructurePackCell cell)
        {
			ImmutablePurchaseSaleModel structurePack = mStructurePackList[cell.Index];
            cell.Update(mDisplayTime, StructureSetCache.IsNewStructurePack(structurePack), structurePack);
        }
        
        private void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args)
        {
            // Only updates that carry purchase sync data replace the sale list and rebuild.
            if (args.PurchaseSyncData != null) {
                mSaleList = args.PurchaseSyncData.NewSaleList;
                
                AddListView();
            }
        }
	}
}
