/*
 * Plays the intro. The intro, intro text and background SWF bundles load under an input lock, then
 * an IntroView is added and input is unlocked. When the view finishes, it reports whether it was
 * skipped; Create wraps that report so the controller destroys itself right after the caller's
 * callback runs.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// イントロ用ビュー
	/// </summary>
	public class IntroViewController : AppViewController
	{
		// Callback
		//---------------------------------------
		private Action<bool> mCompleteCallback = null;

		// UI
		//---------------------------------------
		private IntroView mIntroView_mc = null;

		//=====================================================
		// 初期化関連
		//=====================================================
		private IntroViewController(DisplayObjectContainer container, Action<bool> callback) : base(container)
		{
			mCompleteCallback = callback;
		}

		/// <summary>
		/// IntroViewController を生成して返します
		/// </summary>
		/// <param name="container">親コンテナ</param>
		/// <param name="callback">完了時のコールバック</param>
		/// <returns>IntroViewController インスタンス</returns>
		public static IntroViewController Create(DisplayObjectContainer container, Action<bool> callback) 
		{
			IntroViewController controller = null;
			// The wrapper calls the caller's callback first and then destroys this controller; it
			// only runs once the view finishes, after controller has been assigned.
			controller = new IntroViewController(container, (skipped) =>
			{
				if (callback != null) callback(skipped);
				controller.Destroy();
				controller = null;
			});

			controller.Appear(true);
			return controller;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveIntroView();
			// Clearing the callback makes any later completion report do nothing.
			mCompleteCallback = null;

			base.Destroy();
		}

		private void StartAppearTask()
		{
			MainScene.Instance.Lock(true);

			RunAppearTask
			(
				LoadSwfBundles(LinkageSWF.INTRO, LinkageSWF.INTRO_TEXT, LinkageSWF.INTRO_BG),
				Routine.Func(()
					=>
					{
						// The view is in place before input is unlocked.
						AddIntroView();
						MainScene.Instance.Unlock();
					}
				)
			);
		}

		//---------------------------------------
		// イントロビュー
		//--------------------------------------- 
		private void AddIntroView()
		{
			mIntroView_mc = new IntroView((skipped) =>
			{
				Complete(skipped);
			});

			mView_mc.addChild(mIntroView_mc);
		}

		private void RemoveIntroView()
		{
			if(mIntroView_mc != null) 
			{
				mIntroView_mc.Destroy();

				mView_mc.removeChild(mIntroView_mc);
			}

			mIntroView_mc = null;
		}

		private void Complete(bool skipped)
		{
			// Does nothing once Destroy has cleared the callback.
			if (mCompleteCallback != null)
				mCompleteCallback(skipped);
		}
	}
}
