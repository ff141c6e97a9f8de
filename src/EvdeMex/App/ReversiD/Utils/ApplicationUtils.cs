using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Utils
{
	/// <summary>
	/// App-wide helpers: the stage lock (a StageLockView on top of a stage that takes every tap,
	/// one per stage; on the title with the progress footer), the loading indicator, the home BGM, the mail
	/// app and the review-state switches.
	/// </summary>
	public static class ApplicationUtils
	{
		public const string APP_VERSION = "2.9.4";

		private static readonly Dictionary<Stage, StageLockView> mLocks = new Dictionary<Stage, StageLockView>();
		private static StageLockFooterView mFooter_mc;
		private static StageLockView mIndicator_mc;

		/// <summary>
		/// True while the server's latest version is older than this app's, i.e. this build is
		/// being reviewed.
		/// </summary>
		public static bool InReview
		{
			get { return AppAPI.AppLatestVersion != null && ApplicationUpdateChecker.InReview(APP_VERSION, AppAPI.AppLatestVersion); }
		}

		public static bool EnanbledPurchaseStarPiece { get { return !InReview; } }

		public static bool EnabledChangeDevice { get { return !InReview; } }

		public static string GetHomeBGM()
		{
			return BGM.MAIN;
		}

		/// <summary>
		/// Locking a locked stage only updates what the lock shows.
		/// </summary>
		public static void LockStage(Stage stage, bool visibleIndicator = true, bool visibleBackground = true)
		{
			StageLockView lock_mc;
			if (mLocks.TryGetValue(stage, out lock_mc)) {
				lock_mc.VisibleIndicator = visibleIndicator;
				lock_mc.VisibleBackground = visibleBackground;
			} else {
				lock_mc = StageLockView.Create(visibleIndicator, visibleBackground);
				mLocks.Add(stage, lock_mc);
				// On the title (its loading) the lock shows the player's contact id, the cache
				// clearing and the loading progress.
				if (SceneManager.GetSceneByName(ApplicationMain.TITLE_SCENE).IsValid()) {
					mFooter_mc = new StageLockFooterView(UserPrefs.UserId, () => {
						OpenMailAppForContact(UserPrefs.UserId, "lock");
					}, () => {
						UnityUtils.StartCoroutine(Cache.CacheClearController.StartClearUnusedAssets(stage));
					});
					lock_mc.addChild(mFooter_mc);
					mFooter_mc.visible = visibleBackground;
				}
			}
			// Kept the topmost child, so it takes every tap.
			stage.addChild(lock_mc);
			lock_mc.Show();
		}

		public static void UnlockStage(Stage stage)
		{
			StageLockView lock_mc;
			if (stage == null || !mLocks.TryGetValue(stage, out lock_mc)) {
				return;
			}
			mLocks.Remove(stage);
			if (lock_mc.parent != null) { lock_mc.parent.removeChild(lock_mc); }
			if (mFooter_mc != null && mFooter_mc.parent == lock_mc) { mFooter_mc = null; }
			lock_mc.Destroy();
		}

		public static bool LockedStage(Stage stage)
		{
			return stage != null && mLocks.ContainsKey(stage);
		}

		public static void SetProgressOnLockStage(int progress)
		{
			if (mFooter_mc != null) {
				mFooter_mc.SetProgress(progress);
			}
		}

		/// <summary>
		/// The loading indicator over the whole screen, on the front stage of the camera that
		/// draws overlays; it takes no part in the stage lock.
		/// </summary>
		public static void ShowIndicator()
		{
			if (mIndicator_mc != null) {
				return;
			}
			mIndicator_mc = StageLockView.Create(true, false);
			MovieClipOverlayCameraBehaviour.instance.stage.addChild(mIndicator_mc);
			mIndicator_mc.Show();
		}

		public static void HideIndicator()
		{
			if (mIndicator_mc != null) {
				mIndicator_mc.Hide();
			}
			RemoveIndicator();
		}

		public static void RemoveIndicator()
		{
			if (mIndicator_mc == null) {
				return;
			}
			if (mIndicator_mc.parent != null) { mIndicator_mc.parent.removeChild(mIndicator_mc); }
			mIndicator_mc.Destroy();
			mIndicator_mc = null;
		}

		/// <summary>
		/// Back from the background the frame rate is set again.
		/// </summary>
		public static void Resume(bool pause)
		{
			if (!pause) {
				FPSManager.ChangeFPS(FPSManager.CurrentFPS);
			}
		}

		public static void OpenMailAppForRequest(ulong userId, string callFrom)
		{
			OpenMail("Request", MailBody(userId, callFrom));
		}

		public static void OpenMailAppForContact(ulong userId, string callFrom)
		{
			OpenMail("Contact", MailBody(userId, callFrom));
		}

		public static void OpenDebugMail(string body)
		{
			OpenMail("Debug", body);
		}

		public static void OpenMail(string title, string body)
		{
			Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(title ?? string.Empty) + "&body=" + Uri.EscapeDataString(body ?? string.Empty));
		}

		private static string MailBody(ulong userId, string callFrom)
		{
			return string.Format("ID: {0}\nFrom: {1}\nVersion: {2}\nOS: {3}\nModel: {4}\n", userId, callFrom, APP_VERSION, SystemInfo.operatingSystem, SystemInfo.deviceModel);
		}
	}
}
