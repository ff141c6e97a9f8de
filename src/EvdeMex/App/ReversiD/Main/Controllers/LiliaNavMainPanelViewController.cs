/*
 * Drives the navigation main panel that appears after a status step. Create builds the controller
 * and appears it. It also wires closing so the controller destroys itself before passing the
 * chosen destination Content to the caller. One of three entry methods then decides what appears:
 * a welcome view on first play, the main view, or a reward alert after a status is completed.
 * AddView reads mRequireWelcomeView to choose which child view to build, and the back key and
 * every view callback end in Close with a destination Content.
 */
using System;

using pumpkin.display;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class LiliaNavMainPanelViewController : AbstractLiliaNavPanelViewController
	{
		/// <summary>
		/// Read only by AddView and set only by ShowWhenCompletedFirstPlay, so it selects the
		/// welcome view only if it is set before AddView runs.
		/// </summary>
		private bool mRequireWelcomeView;

		/// <summary>
		/// ウェルカムビュー
		/// </summary>
		private LiliaNavWelcomePanelView mWelcomePanel_mc;

		/// <summary>
		/// メインビュー
		/// </summary>
		private LiliaNavMainPanelView mMainPanel_mc;

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="container">コンテナ</param>
		/// <param name="delay">実体化時の遅延値 / 秒</param>
		/// <param name="closeCallback">クローズ時のコールバック</param>
		private LiliaNavMainPanelViewController(DisplayObjectContainer container, float delay, Action<Content> closeCallback) : base(container, delay, closeCallback)
		{
		}

		/// <summary>
		/// 生成
		/// </summary>
		/// <param name="container">コンテナ</param>
		/// <param name="closeCallback">クローズ時のコールバック</param>
		/// <param name="delay">実体化時の遅延値 / 秒</param>
		/// <returns>LiliaNavMainPanelViewControllerのインスタンス</returns>
		public static LiliaNavMainPanelViewController Create(DisplayObjectContainer container, Action<Content> closeCallback, float delay = 0.1f)
		{
			// Declared before construction so the close lambda can capture it; the lambda destroys
			// the controller and clears the reference before forwarding the destination, so
			// closeCallback runs after teardown.
			LiliaNavMainPanelViewController controller = null;
			controller = new LiliaNavMainPanelViewController(container, delay, (Content toContent) =>
			{
				controller.Destroy();
				controller = null;

				if (closeCallback != null)
				{
					closeCallback(toContent);
				}
			});

			// 表示
			controller.Appear(true);
			return controller;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		/// <summary>
		/// Destroys this instance.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		public void ShowWhenCompletedFirstPlay()
		{
			/**
			 * 初回導線
			 */

			mRequireWelcomeView = true;
			// When the appear task runs, the back key is routed to OnHardKeyBackEvent and the
			// welcome view that AddView built is shown.
			StartAppearTask(() =>
			{
				HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);

				mWelcomePanel_mc.Show();
			});
		}

		public void ShowNormal()
		{
			/**
			 * 通常導線
			 */
			StartAppearTask(() =>
			{
				HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);

				if (mMainPanel_mc == null)
				{
					UnityEngine.Debug.Log("mMainPanel_mc == null");
				}
				mMainPanel_mc.ShowNormal();
			});
		}

		public void ShowWhenCompletedStatus(ImmutableLiliaRewardModel newReward)
		{
			// nullチェック
			if (newReward == null || newReward.NewLiliaStatus == null || newReward.TargetBit == LiliaStatusBit.UNKNOWN)
			{
				// An invalid reward (missing model, missing new status, or an UNKNOWN target bit)
				// closes with no destination and shows nothing.
				Close(Content.UNKNOWN);
				return;
			}

			// The new status is stored on the user right away, before the appear task and the
			// alert.
			UserManager.Instance.ChangeLiliaStatus(newReward.NewLiliaStatus);

			StartAppearTask(() =>
			{
				HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);

				ShowRewardAlert(newReward);
			});
		}

		protected override void AddView()
		{
			base.AddView();

			// Only one of the two child views is built here; RemoveWelcomeThenMain later swaps the
			// welcome view for the main view.
			if (mRequireWelcomeView)
			{
				AddWelcomeView();
			}
			else
			{
				AddMainView();
			}
		}

		protected override void RemoveView()
		{
			base.RemoveView();

			RemoveMainView();
			RemoveWelcomeView();
		}

		protected override void OnHardKeyBackEvent(object sender, HardKeyBackEventArgs args)
		{
			// While the welcome view exists, the first back press moves it to its gacha state and
			// a second one replaces it with the main view; otherwise back closes unless an alert
			// is open.
			if (mWelcomePanel_mc != null)
			{
				if (mWelcomePanel_mc.IsGachaState)
				{
					RemoveWelcomeThenMain();
				}
				else
				{
					mWelcomePanel_mc.ShowGacha();
				}
			}
			else if (!Alert.IsActive)
			{
				Close(Content.UNKNOWN);
			}
		}

		private void AddWelcomeView()
		{
			// Any previous welcome view is destroyed first, so at most one is attached.
			RemoveWelcomeView();
			mWelcomePanel_mc = new LiliaNavWelcomePanelView(() =>
			{
				RemoveWelcomeThenMain();
			});
			mView_mc.addChild(mWelcomePanel_mc);
		}

		private void RemoveWelcomeView()
		{
			if (mWelcomePanel_mc != null)
			{
				mWelcomePanel_mc.Destroy();
				mView_mc.removeChild(mWelcomePanel_mc);
				mWelcomePanel_mc = null;
			}
		}

		private void RemoveWelcomeThenMain()
		{
			// ウェルカム表示終了後はメイン表示となる
			AddMainView();
			// The main view is added and shown before the welcome view is removed; clearing
			// mWelcomePanel_mc also sends later back presses down the closing path.
			mMainPanel_mc.ShowNormal();

			RemoveWelcomeView();
		}


		private void AddMainView()
		{
			RemoveMainView();
			// The three callbacks work as follows: a status selection logs any known bit and
			// closes toward the Content mapped from it, the mission action closes toward MISSION,
			// and the close action closes with UNKNOWN.
			mMainPanel_mc = new LiliaNavMainPanelView((selectedStatusBit) =>
			{
				if (selectedStatusBit != LiliaStatusBit.UNKNOWN)
				{
					LiliaLogAPI.Send(UserManager.Instance.Session, selectedStatusBit);
				}

				Close(LiliaNavHelper.ToContent(selectedStatusBit));
			}, () =>
			{
				Close(Content.MISSION);
			}, () =>
			{
				// 閉じる: the navigation's last step done, its device-change panel follows.
				if (LiliaNavHelper.IsAllCompleted)
				{
					// When every step is complete, this controller stays open until the
					// device-change panel calls back, and only then closes with UNKNOWN.
					LiliaChangeDevicePanelViewController.Create(CameraHelper.ModalLayer, () => Close(Content.UNKNOWN));
					return;
				}
				Close(Content.UNKNOWN);
			});
			mView_mc.addChild(mMainPanel_mc);
		}

		private void RemoveMainView()
		{
			if (mMainPanel_mc != null)
			{
				mMainPanel_mc.Destroy();
				mView_mc.removeChild(mMainPanel_mc);
				mMainPanel_mc = null;
			}
		}

		private void ShowRewardAlert(ImmutableLiliaRewardModel newReward)
		{
			// The background is hidden while the reward alert is up and set back to 1 when the
			// alert is dismissed.
			SetBgAlpha(0);

			var rewardAlert = new RewardLiliaNavAlert(
				newReward.Title,
				newReward.Message,
				newReward.VCCount,
				(sender, index) =>
				{
					// OK
					SetBgAlpha(1);

					// With no main view there is nothing to update, so the controller closes;
					// otherwise the main view shows either the all-completed state or the
					// single-completed state for the target bit.
					if (mMainPanel_mc == null)
					{
						Close(Content.UNKNOWN);
					}
					else
					{
						if (LiliaNavHelper.IsAllCompleted)
						{
							mMainPanel_mc.ShowWhenAllCompleted(newReward.TargetBit);
						}
						else
						{
							mMainPanel_mc.ShowWhenCompletedAt(newReward.TargetBit);
						}
					}
				}
			);
			rewardAlert.ShowAt(mContainer_mc.stage, "sfx_sys005");
		}

		private void SetBgAlpha(float to)
		{
			// Does nothing while mBg_mc is null.
			if (mBg_mc != null)
			{
				mBg_mc.alpha = to;
			}
		}



	}
}
