/*
 * Runs the PvP preparation flow as a navigation stack shown over the main scene. It owns a
 * PvPReady session and reacts to its events: invitations, the deck request, an opponent rejecting
 * or leaving, API and action errors, and a completed match. Each event either pushes the next
 * screen, pushes the failure screen, or moves into the battle. ReadyInfo and SelectedDeck hold the
 * state of the current attempt and are reset whenever the stack is popped to the top. Cancelling
 * hides the controller and then authenticates the live connection again, so that new invitations
 * can arrive.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.PvP;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class PvPReadyNavigationController : AppNavigationController
	{
		/// <summary>
		/// How long the invitation confirm alert waits, in seconds, before it times out.
		/// </summary>
		public const int TIMEOUT_SECONDS_INVITE_CONFIRM = 15;

		/// <summary>
		/// Raised with true when the controller appears and false when it disappears, so that
		/// listeners can follow whether PvP preparation is on screen.
		/// </summary>
		public static event EventHandler<PvPReadyEventArgs> PvPReadyEvent = delegate { };

		private PvPInviteConfirmAlert mInviteAlert_mc;

		private BackgroundView mBg_mc;

		/// <summary>
		/// Subscribes to every PvPReady event here; Destroy unsubscribes before it destroys the
		/// session.
		/// </summary>
		public PvPReadyNavigationController(DisplayObjectContainer container, MainTabBarController tabController)
			: base(container, tabController, true)
		{
			ReadyInfo = new PvPReadyInfoModel();

			Ready = new PvPReady();

			Ready.InviteEvent += OnInviteEvent;

			Ready.SetDeckEvent += OnSetDeckEvent;

			Ready.OpponentLeaveEvent += OnOpponentLeaveEvent;

			Ready.OpponentRejectEvent += OnOpponentRejectEvent;

			Ready.APIErrorEvent += OnAPIErrorEvent;

			Ready.ActionErrorEvent += OnActionErrorEvent;

			Ready.ReadyCompleteEvent += OnReadyCompleteEvent;

			AddBackground();
			// Hidden, background and all, until Appear (an invitation or a PvP start) shows it.
			mView_mc.visible = false;
		}

		public bool Appeared
		{
			get;
			private set;
		}

		public bool RunningReadyProccess
		{
			get { return Ready.RunningReadyProccess; }
		}

		public PvPReady Ready
		{
			get;
			private set;
		}

		/// <summary>
		/// UNKNOWN when the stack is empty; otherwise the ready type of the screen on top, which
		/// the event handlers compare with the type of each incoming event.
		/// </summary>
		public PvPReadyType CurrentDisplayReadyType
		{
			get
			{
                return CurrentViewController == null
                    ? PvPReadyType.UNKNOWN
                    : (CurrentViewController as AbstractPvPReadyViewController).ReadyType;
			}
		}

		/// <summary>
		/// The deck chosen on a deck-selection screen; it is sent to the session only when the deck
		/// request arrives, and cleared on every pop to the top.
		/// </summary>
		public CardDeckModel SelectedDeck
		{
			get;
			internal set;
		}

		public IPvPReadyInfoModel ReadyInfo
		{
			get;
			private set;
		}

		/// <summary>
		/// 画面設定
		/// </summary>
		///

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			// Several paths call Appear(true) while the controller is already showing; this guard
			// stops them from running the base appear again or raising PvPReadyEvent a second
			// time.
			if (Appeared)
			{
				return;
			}

			Appeared = true;

			base.Appear(animated, destinationContent, navigationOptions);

			// Puts an empty root screen on the stack when there is none, so later pops to the top
			// always have a screen to land on.
			if (IsEmptyViewController)
			{
				PushViewController(new TopEmptyViewController(ContentView));
			}

			if (animated)
			{
				NavigationBar.Animate();
			}

			PvPReadyEvent(this, new PvPReadyEventArgs(true));
		}

		public override void Disappear(bool animated)
		{
            // Popping first also resets ReadyInfo and SelectedDeck, so the next attempt starts
            // from a clean state.
            PopToTopViewController();

			base.Disappear(animated);

			Screen.sleepTimeout = SleepTimeout.SystemSetting;

			Appeared = false;

			PvPReadyEvent(this, new PvPReadyEventArgs(false));
		}

		public override void Destroy()
		{
			Appeared = false;

			Ready.ReadyCompleteEvent -= OnReadyCompleteEvent;

			Ready.SetDeckEvent -= OnSetDeckEvent;

			Ready.InviteEvent -= OnInviteEvent;

			Ready.OpponentLeaveEvent -= OnOpponentLeaveEvent;

			Ready.OpponentRejectEvent -= OnOpponentRejectEvent;

			Ready.ActionErrorEvent -= OnActionErrorEvent;

			Ready.Destroy();
			Ready = null;

			RemoveBackground();

			HideInviteAlert();

			base.Destroy();
		}

        /// <summary>
        /// Replaces ReadyInfo with a new empty model instead of nulling it, so readers such as
        /// PushSelectDeckColosseum and ValidatePvPReadyCompleteEvent keep getting a model.
        /// </summary>
        public override void PopToTopViewController(Content destinationContent = Content.UNKNOWN, INavigationOptions options = null)
		{
			ReadyInfo = new PvPReadyInfoModel();

			SelectedDeck = null;

			base.PopToTopViewController(destinationContent, options);
		}

		/// <summary>
		/// APIハンドラ
		/// </summary>
		///

		public void AuthLiveIfConnectable()
		{
			if (Ready.RunningReadyProccess)
			{
				return;
			}

			AuthLive();
		}

		public void Leave()
		{
			Ready.Leave(false);
		}

		/// <summary>
		/// 画面制御
		/// </summary>
		///

		public void PushSearchFriendNear(PvPFriendNearReadyInfoModel readyInfo)
		{
			ResetViewController(readyInfo);

			var viewController = new SearchFriendNearViewController(ContentView);
            PushViewController(viewController);
        }

		public void PushSearchFriendDirect()
		{
			ResetViewController();

			var viewController = new SearchFriendDirectViewController(ContentView);
            PushViewController(viewController);
        }

		public void PushSearchFriendList()
		{
			ResetViewController();

			var viewController = new SearchFriendListViewController(ContentView);
            PushViewController(viewController);
        }

		public void PushSelectDeckQuickBattle()
		{
			ResetViewController();

			var viewController = new SelectDeckQuickViewController(ContentView);
            PushViewController(viewController);
        }

		/// <summary>
		/// The deck type follows the battle area in the readyInfo just stored: a cup colosseum uses
		/// CUP decks, and any other area uses NORMAL decks.
		/// </summary>
		public void PushSelectDeckColosseum(ColosseumReadyInfoModel readyInfo)
		{
			ResetViewController(readyInfo);

			var deckType = ReadyInfo.TargetBattleArea.IsCupColosseum ? DeckType.CUP : DeckType.NORMAL;
			var viewController = new SelectDeckColosseumViewController(ContentView, deckType);
			viewController.SetSeClickEnabled(ReadyInfo.TargetBattleArea.StageSelectClick);
            PushViewController(viewController);
		}

		public void PushSelectDeckClassMatch(ClassMatchReadyInfoModel readyInfo)
		{
			ResetViewController(readyInfo);

			var viewController = new SelectDeckClassMatchViewController(ContentView);
            PushViewController(viewController);
        }

		public void PushSelectDeckCup(CupReadyInfoModel readyInfo)
		{
			ResetViewController(readyInfo);

			var viewController = new SelectDeckCupViewController(ContentView);
            PushViewController(viewController);
        }


		public void PushSelectDeckBWMatch(BWMatchReadyInfoModel readyInfo)
		{
			ResetViewController(readyInfo);

			var viewController = new SelectDeckBWMatchViewController(ContentView);
            PushViewController(viewController);
        }

		public void PushSelectDeckCustomBattle(CustomBattleReadyInfoModel readyInfo)
		{
			ResetViewController(readyInfo);

			var viewController = new SelectDeckCustomBattleViewController(ContentView);
            PushViewController(viewController);
        }

		/// <summary>
		/// 各画面ハンドラ
		/// </summary>
		///

		internal void CloseReady(bool forcePlay = false)
		{
			CancelPvPReady(forcePlay);
		}

		internal void CancelInvite()
		{
			CancelPvPReady();
		}

		internal void CancelSearch()
		{
			CancelPvPReady();
		}

		internal void FailReady(PvPFailureReason reason)
		{
			PushReadyFailure(reason);
		}

		/// <summary>
		/// オーバーライド
		/// </summary>
		///

		protected override NavigationBar CreateNavigationBar(Action<NavigationBar> callback)
		{
			return new NavigationBarPvPReady(callback);
		}

		/// <summary>
		/// プライベートメソッド
		/// </summary>
		///

		private void ResetViewController(IPvPReadyInfoModel newReadyInfo = null)
		{
			Appear(true);

			PopToTopViewController();

			if (newReadyInfo != null)
			{
				ReadyInfo = newReadyInfo;
			}
		}

		private void AuthLive()
		{
			Ready.AuthLive();
		}

		/// <summary>
		/// When forcePlay is true, the session is left with Leave(true) before hiding.
		/// Authenticating again after Disappear lets later invitations reach this controller.
		/// </summary>
		private void CancelPvPReady(bool forcePlay = false)
		{
			if (forcePlay)
			{
				Ready.Leave(true);
			}

			Disappear(true);

			AuthLive();
		}

		private void HideInviteAlert()
		{
			if (mInviteAlert_mc == null)
			{
				return;
			}

			mInviteAlert_mc.Hide();
			mInviteAlert_mc = null;
		}

		/// <summary>
		/// Inserted at child index 0 so the background always stays behind the pushed screens.
		/// </summary>
		private void AddBackground()
		{
			RemoveBackground();

			mBg_mc = new BackgroundView();

            mView_mc.addChildAt(mBg_mc, 0);
		}

		private void RemoveBackground()
		{
			if (mBg_mc == null)
			{
				return;
			}

			mBg_mc.Destroy();
			mView_mc.removeChild(mBg_mc);
			mBg_mc = null;
		}

		private void PushInviteAccept(PvPReadyType readyType)
		{
			Appear(true);

			var viewController = new PvPInviteAcceptViewController(
				ContentView,
				readyType,
				30
			);
            PushViewController(viewController);
        }

		/// <summary>
		/// The ready type is read before the pop because the pop changes the current screen, and
		/// the failure screen must show the type that failed. Unlocking the scene and hiding any
		/// open invite alert keep the failure screen usable.
		/// </summary>
		private void PushReadyFailure(PvPFailureReason reason)
		{
			Appear(true);

			MainScene.Instance.Unlock();

			HideInviteAlert();

            var readyType = CurrentDisplayReadyType;

            PopToTopViewController();

			var viewController = new PvPReadyFailureViewController(
				ContentView,
				readyType,
				reason
			);
            PushViewController(viewController);

			AuthLive();
        }

		private void PushReadyCompletedIfRequired(PvPReadyCompleteEventArgs args)
		{
			// Types that need a completion screen push one whose button starts the battle; other
			// types go to the battle at once.
			if (PvPReadyHelper.RequireReadyCompleteDisplay(CurrentDisplayReadyType))
			{
				if (!ValidatePvPReadyCompleteEvent(args))
				{
					return;
				}

				var viewController = new ReadyCompletedViewController(
					mContainer_mc,
					args.ReadyType,
					() =>
					{
						MoveToPvPBattle(args);
					}
				);
                PushViewController(viewController);
            }
			else
			{
				MoveToPvPBattle(args);
			}
		}

		/// <summary>
		/// Checked again when the completion screen's button fires, because the stack or ReadyInfo
		/// may have changed since the push.
		/// </summary>
		private void MoveToPvPBattle(PvPReadyCompleteEventArgs args)
		{
			if (!ValidatePvPReadyCompleteEvent(args))
			{
				return;
			}

			BattleNavigationHelper.MoveToPvPBattle(
				args.Play,
				args.ReadyType,
				args.OwnDeck,
				args.OpponentDeck,
				args.Opponent,
				args.IsHost,
				args.BoardId,
				args.MatchingTimeSeconds,
				ReadyInfo
			);
		}

		/// <summary>
		/// Pushes the failure screen first and then shows an alert over it. In debug mode the
		/// status is added to the message, so description "X" with status "Y" gives "X\n[Y]".
		/// Closing the alert cancels the ready flow.
		/// </summary>
		private void ShowPvPFailureReasonAlert(string status, string description)
		{
			PushReadyFailure(PvPFailureReason.UNKNOWN);

			var finalMessage = StaticData.Instance.EnabledDebugMode ? description + "\n[" + status + "]" : description;

			Alert.Create(CameraHelper.PvPReadyLayer, "戰鬥準備", finalMessage, (alert, index) =>
			{
				CancelPvPReady();
			}, "關閉", "sfx_sys005");
		}

		/// <summary>
		/// イベントハンドラ
		/// </summary>
		///

		private void OnInviteEvent(object sender, PvPReadyInviteEventArgs args)
		{
			DumpPvPReadyEvent(args);

			var invitedReadyType = args.PvPType;

			// An auto-matching invitation is accepted as guest only when the player is on a search
			// screen of the same type; otherwise it is dropped by authenticating again.
			if (PvPReadyHelper.IsAutoMatchingReadyType(invitedReadyType))
			{
				var viewController = CurrentViewController as AbstractSearchViewController;
				if (CurrentDisplayReadyType == invitedReadyType && viewController != null)
				{
					viewController.AcceptInviteAsGuest();

					Ready.Accept(true);
				}
				else
				{
					Ready.AuthLive();
				}

				return;
			}

			mInviteAlert_mc = new PvPInviteConfirmAlert(
				args.Opponent,
				invitedReadyType,
				TIMEOUT_SECONDS_INVITE_CONFIRM,
				(alert, index) =>
				{
					// The reference is cleared before branching, so a later HideInviteAlert does
					// not hide an alert that has already closed.
					mInviteAlert_mc = null;

					if (alert.IsSelectPositive)
					{
						// The accept screen is pushed before the session is told to accept, so the
						// screen is in place for the events that follow.
						PushInviteAccept(invitedReadyType);

						Ready.Accept(true);
					}
					else
					{
						Ready.Accept(false);

						CloseReady();
					}
				}
			);
			mInviteAlert_mc.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
		}

		private void OnOpponentRejectEvent(object sender, PvPReadyOpponentRejectEventArgs args)
		{
			DumpPvPReadyEvent(args);

			PushReadyFailure(PvPFailureReason.REJECTED);
		}

		private void OnOpponentLeaveEvent(object sender, PvPReadyOpponentLeaveEventArgs args)
		{
			DumpPvPReadyEvent(args);

			PushReadyFailure(PvPFailureReason.EXIT_OPPONENT);
		}

		private void OnAPIErrorEvent(object sender, PvPReadyAPIErrorEventArgs args)
		{
			DumpPvPReadyEvent(args);

			MainScene.Instance.Unlock();

			// The API error alert, the failure screen and leaving the session all follow, so the
			// player sees the error while the session is closed.
			AlertsFactory.CreateAPIError(CameraHelper.PvPReadyLayer, args.APIError, null, "關閉");

            PushReadyFailure(PvPFailureReason.API_ERROR);

            Ready.Leave(false);
		}

		private void OnActionErrorEvent(object sender, PvPReadyActionErrorEventArgs args)
		{
			DumpPvPReadyEvent(args);

			ShowPvPFailureReasonAlert(args.Status.ToString(), args.Message);

			Ready.Leave(false);
		}

		private void OnSetDeckEvent(object sender, PvPReadyConfirmDeckEventArgs args)
		{
			DumpPvPReadyEvent(args);

			// For types where the deck is chosen first, the stored deck is sent at once, or the
			// attempt fails with an alert when no deck has been chosen; every other type pushes a
			// battle info screen.
			if (PvPReadyHelper.RequireFirstSelectDeckPvPType(args.PvPType))
			{
				if (SelectedDeck == null)
				{
					ShowPvPFailureReasonAlert(CurrentDisplayReadyType.ToString(), "編組未決定的緣故無法開始戰鬥。");
				}
				else
				{
					Ready.SetOwnDeck(SelectedDeck);
				}
				return;
			}

			var viewController = new PvPBattleInfoViewController(mContainer_mc, args.PvPType, args.BoardId, args.Opponent);
            PushViewController(viewController);
        }

		private void OnReadyCompleteEvent(object sender, PvPReadyCompleteEventArgs args)
		{
			DumpPvPReadyEvent(args);

			PushReadyCompletedIfRequired(args);
		}

		/// <summary>
		/// Each failed check adds one digit to a code, and the host or guest role adds an H or a G;
		/// for example, a host with no own deck and no board id gets "25H". Any failure unlocks the
		/// scene, shows the code, and force-closes the ready flow with Leave(true).
		/// </summary>
		private bool ValidatePvPReadyCompleteEvent(PvPReadyCompleteEventArgs args)
		{
			var errorString = string.Empty;

			if (args.ReadyType != CurrentDisplayReadyType)
			{
				errorString += "1";
			}

			if (args.OwnDeck == null)
			{
				errorString += "2";
			}

			if (args.OpponentDeck == null)
			{
				errorString += "3";
			}

			if (args.Opponent == null)
			{
				errorString += "4";
			}

			if (args.BoardId == null)
			{
				errorString += "5";
			}

			if (ReadyInfo == null)
			{
				errorString += "6";
			}

			if (CurrentDisplayReadyType == PvPReadyType.UNKNOWN)
			{
				errorString += "7";
			}

			if (!string.IsNullOrEmpty(errorString))
			{
				MainScene.Instance.Unlock();

				errorString += args.IsHost ? "H" : "G";

				Alert.Create(
					CameraHelper.AlertLayer,
					"戰鬥準備",
					"戰鬥準備失敗，請再次重試。\n\n[" + errorString + "]",
					(Action<IAlert, int>)null,
					"關閉",
					"sfx_sys005"
				);

				CloseReady(true);
				return false;
			}

			return true;
		}

		private void DumpPvPReadyEvent(object args)
		{
		}
	}
}
