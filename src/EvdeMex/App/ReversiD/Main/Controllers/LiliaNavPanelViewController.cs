/*
 * Shows a single navigation panel for one status bit and, when the user closes it, reports
 * progress for that bit to the server before closing. Create builds and appears the controller.
 * Appear starts a task that hooks the hardware back key and shows the panel, which AddView creates
 * with StartClose as its close action. Closing runs StartClose, then ProgressStatus, then Close,
 * and the constructor's close callback destroys the controller and then calls the caller's
 * callback.
 */
using System;

using pumpkin.display;

using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class LiliaNavPanelViewController : AbstractLiliaNavPanelViewController
	{
		/// <summary>
		/// ステータス状態ビット
		/// </summary>
		private LiliaStatusBit mStatusBit;
        
		/// <summary>
		/// パネル
		/// </summary>
		private LiliaNavPanelView mPanel_mc;

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="container">コンテナ</param>
		/// <param name="statusBit">ステータス状態ビット</param>
		/// <param name="delay">実体化時の遅延値 / 秒</param>
		/// <param name="closeCallback">クローズ時のコールバック</param>
		private LiliaNavPanelViewController(DisplayObjectContainer container, LiliaStatusBit statusBit, float delay, Action<Content> closeCallback) : base(container, delay, closeCallback)
		{
			// Fixed at construction; AddView passes it to the panel and ProgressStatus sends it
			// with the progress request.
			mStatusBit = statusBit;
		}

		/// <summary>
		/// 生成
		/// </summary>
		/// <param name="container">コンテナ</param>
		/// <param name="bit">ステータス状態ビット</param>
		/// <param name="closeCallback">クローズ時のコールバック</param>
		/// <returns>LiliaNavPanelViewControllerのインスタンス</returns>
		public static LiliaNavPanelViewController Create(DisplayObjectContainer container, LiliaStatusBit bit, Action closeCallback)
		{
			LiliaNavPanelViewController controller = null;
			// The destination Content given to the close lambda is dropped, because the caller's
			// callback takes no arguments.
			controller = new LiliaNavPanelViewController(container, bit, 0.1f, (Content toContent) =>
			{
				controller.Destroy();
				controller = null;

				if (closeCallback != null)
				{
					closeCallback();
				}
			});

			// 表示
			controller.Appear(true);
			return controller;
		}

		/// <summary>
		/// Appear
		/// </summary>
		/// <param name="animated">If set to <c>true</c> animated.</param>
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
            
			StartAppearTask(() =>
			{
				HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);

				mPanel_mc.Show();
			});
		}

		/// <summary>
		/// Disappear
		/// </summary>
		/// <param name="animated">If set to <c>true</c> animated.</param>
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			// Calls the base class RemoveView directly, not this class's override that destroys
			// mPanel_mc.
			base.RemoveView();
		}

		/// <summary>
		/// Destroys this instance.
		/// </summary>
		public override void Destroy()
		{
			base.RemoveView();
			base.Destroy();
		}

		/// <summary>
		/// Creates the view.
		/// </summary>
		protected override void AddView()
		{
			// Any existing panel is dropped first so only one is attached.
			RemoveView();
			mPanel_mc = new LiliaNavPanelView(mStatusBit, StartClose);
			mView_mc.addChild(mPanel_mc);
		}

		/// <summary>
		/// Removes the view.
		/// </summary>
		protected override void RemoveView()
		{
			if (mPanel_mc != null)
			{
				mPanel_mc.Destroy();
				mView_mc.removeChild(mPanel_mc);
				mPanel_mc = null;
			}
		}

		/// <summary>
		/// ハードキーのバック動作
		/// </summary>
		protected override void OnHardKeyBackEvent(object sender, HardKeyBackEventArgs args)
		{
			if (!Alert.IsActive)
			{
				StartClose();
			}
		}

		protected void StartClose()
		{
			// The back key is unhooked first so further back presses cannot start a second close
			// while the request is pending.
			HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);

			// Closes whatever the outcome; progress is null when the request failed.
			ProgressStatus((progress) =>
			{
				Close(Content.UNKNOWN);
			});
		}

		/// <summary>
		/// ステータスを進行させる
		/// </summary>
		/// <param name="callback">完了時のコールバック</param>
		protected void ProgressStatus(Action<ImmutableLiliaProgressModel> callback)
		{
			// The stage stays locked while the request runs and is unlocked on both success and
			// failure before the callback or the error alert.
			LockStage();
			UserManager.Instance.ProgressLiliaStatus(mStatusBit, "1", (progress) =>
			{
				UnlockStage();

				callback(progress);
			}, (apiError) =>
			{
				UnlockStage();

				// On failure the callback waits until the error alert is dismissed, and then
				// receives null.
				AlertsFactory.CreateAPIError(mContainer_mc, apiError, (alert, index) =>
				{
					callback(null);
				}, "關閉");
			});
		}
	}
    
}
