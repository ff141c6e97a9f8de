/*
 * Base for screens that change where the stamps of a stamp set are placed. Subclasses fill
 * mOrderedIndexes with only the stamps whose placement changed, then call SaveOrderedStampIndexes.
 * That method just pops the screen when the map is empty. Otherwise it sends the map with the user
 * session while the scene is locked, pops on success, and shows an API error alert on failure.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// 貼圖を変更
	/// </summary>
	public abstract class AbstractStampChangeViewController : AppViewController
	{
		//--------------------------------------
		// プロパティ
		//--------------------------------------
		protected StampSetModel mStampSet = null;
		
		/// <summary>
		/// Each key is a changed stamp. The value is the new {page, slot} pair to place it at, or
		/// null to take it off its slot.
		/// </summary>
		protected Dictionary<StampModel, int[]> mOrderedIndexes = new Dictionary<StampModel, int[]>();
		
		
        //--------------------------------------
		// コンストラクタ
		//--------------------------------------
		public AbstractStampChangeViewController(DisplayObjectContainer container, StampSetModel stampset)
			: base(container)
		{
			// 初期化
			mStampSet = stampset;
		}
		
        //--------------------------------------
        // プロテクテッドメソッド
        //--------------------------------------
		protected virtual void SaveOrderedStampIndexes()
		{
			// 変更なし
			if (mOrderedIndexes.Count == 0)
			{
				NavigationController.PopViewController();
			}
			else
			{
				// The scene stays locked until either callback runs, and both callbacks unlock it.
				MainScene.Instance.Lock(true);
				StampSaveAPI api = new StampSaveAPI(UserManager.Instance.Session);
				api.RegisterCallback((sender, stampSet) => {
					MainScene.Instance.Unlock();
					NavigationController.PopViewController();
				}, (sender, apiError) => {
					MainScene.Instance.Unlock();
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError);
				});
				api.Send(mStampSet, mOrderedIndexes);
			}
		}
	}
}
