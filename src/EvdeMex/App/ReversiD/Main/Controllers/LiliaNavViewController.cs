/*
 * Shows modal panels over a 0.6-alpha background. The abstract base adds the background on Appear
 * and loads the panel bundle and the main battle audio bank. It then waits the given delay and
 * calls AddView and an optional completion step. Close unregisters the hardware back key and calls
 * the close callback once. The change-device panel uses a 0.1 delay, registers back-key handling
 * only after its panel is built, and its Create makes closing destroy the controller before
 * notifying the caller.
 */
using System;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public abstract class AbstractLiliaNavPanelViewController : AppViewController, ILiliaNavViewController
	{
		protected float mDelay;
		protected Action<Content> mCloseCallback;
		protected BackgroundView mBg_mc;

		protected AbstractLiliaNavPanelViewController(DisplayObjectContainer container, float delay, Action<Content> closeCallback)
			: base(container)
		{
			mDelay = delay;
			mCloseCallback = closeCallback;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			AddBackground();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			RemoveView();
		}

		public override void Destroy()
		{
			HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);
			RemoveView();
			mCloseCallback = null;
			base.Destroy();
		}

		protected virtual void AddView()
		{
			// override
		}

		protected virtual void RemoveView()
		{
			// override
			RemoveBackground();
		}

		protected void StartAppearTask(Action completedAppearTask = null)
		{
			RunAppearTask(
				LoadSwfBundles(LinkageSWF.COMMON_LILIA_NAV),
				AssetOperationManager.CreateOperationAndWait(() =>
				{
					return AudioUtils.LoadBank(AudioBankType.MAIN_BATTLE);
				}),
				Routine2.Wait(mDelay),
				Routine2.Func(() =>
					{
						AddView();
						if (completedAppearTask != null)
						{
							completedAppearTask();
						}
					}
				));
		}

		/// <summary>
		/// Subclasses register this handler themselves; Close and Destroy unregister it.
		/// </summary>
		protected abstract void OnHardKeyBackEvent(System.Object sender, HardKeyBackEventArgs args);

		protected void LockStage()
		{
			ApplicationUtils.LockStage(mContainer_mc.stage, true, true);
		}

		protected void UnlockStage()
		{
			ApplicationUtils.UnlockStage(mContainer_mc.stage);
		}

		protected void Close(Content toContent = Content.UNKNOWN)
		{
			HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);
			// The callback is cleared after use, so repeated Close calls notify only once.
			if (this.mCloseCallback != null)
			{
				this.mCloseCallback(toContent);
				this.mCloseCallback = null;
			}
		}

		private void AddBackground()
		{
			this.RemoveBackground();
			var alpha = 0.6f;
			this.mBg_mc = new BackgroundView(alpha, true);
			this.mView_mc.addChild(this.mBg_mc);
		}

		private void RemoveBackground()
		{
			if (this.mBg_mc != null)
			{
				this.mBg_mc.Destroy();
				this.mView_mc.removeChild(this.mBg_mc);
				this.mBg_mc = null;
			}
		}
	}

	public class LiliaChangeDevicePanelViewController : AbstractLiliaNavPanelViewController
	{
		private LiliaChangeDevicePanelView mPanel_mc;

		public static LiliaChangeDevicePanelViewController Create(DisplayObjectContainer container, Action closeCallback)
		{
			LiliaChangeDevicePanelViewController controller = null;

			controller = new LiliaChangeDevicePanelViewController(container, 0.1f, toContent =>
			{
				// Destroys the controller before calling closeCallback; the target content passed
				// by Close is ignored.
				controller.Destroy();
				controller = null;
				if (closeCallback != null)
				{
					closeCallback();
				}
			});

			controller.Appear(true);

			return controller;
		}

		private LiliaChangeDevicePanelViewController(DisplayObjectContainer container, float delay, Action<Content> closeCallback)
			: base(container, delay, closeCallback) { }

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			StartAppearTask(() =>
			{
				// The back key is registered only after loading, so it cannot close the panel
				// before the panel is shown.
				HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);
				mPanel_mc.Show();
			});
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			// base.Disappear removes the panel through the overriding RemoveView; this call
			// reaches the base version, which removes the background.
			base.RemoveView();
		}

		public override void Destroy()
		{
			// The overriding RemoveView clears only the panel, so the base version is called here
			// to remove the background; base.Destroy then removes the panel.
			base.RemoveView();
			base.Destroy();
		}

		protected override void AddView()
		{
			// Clears any earlier panel so only one is shown.
			RemoveView();
			bool availableChangeDeviceIncentive = TutorialHelper.AvailableChangeDeviceIncentive;
			mPanel_mc = new LiliaChangeDevicePanelView(availableChangeDeviceIncentive, StartClose);
			mView_mc.addChild(mPanel_mc);
		}

		protected override void RemoveView()
		{
			if (mPanel_mc != null)
			{
				mPanel_mc.Destroy();
				mView_mc.removeChild(mPanel_mc);
				mPanel_mc = null;
			}
		}

		protected override void OnHardKeyBackEvent(object sender, HardKeyBackEventArgs args)
		{
			// Back presses are ignored while an alert is open.
			if (!Alert.IsActive)
			{
				StartClose();
			}
		}

		protected void StartClose()
		{
			HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);
			Close();
		}
	}
}
