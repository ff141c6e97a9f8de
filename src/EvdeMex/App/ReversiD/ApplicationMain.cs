using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Login.Controllers;
using EvdeMex.App.ReversiD.Main;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD
{
	/// <summary>
	/// Root of the title scene, kept through every scene change: shows the login screen on the
	/// title camera's stage, runs the asset update when the server's asset version changed, and
	/// switches to the Main scene once the session and the user's data are in.
	/// </summary>
	public class ApplicationMain : MonoBehaviour
	{
		public const string TITLE_SCENE = "Title";
		private const string KEY_DOWNLOADED_ASSET_BUNDLE_VERSION = "_DOWNLOADED_ASSET_BUNDLE_VERSION_";

		public static ApplicationMain Instance { get; private set; }
		public static string PersistentDataPath { get { return Application.persistentDataPath; } }

		private Stage mStage;
		private LoginViewController mLogin;
		private DownloadBundleViewController mDownload;
		private List<JSONNode> mBanners = new List<JSONNode>();
		private TabContent mResumeTab = TabContent.UNKNOWN;

		void Awake()
		{
			// Loading the title scene again (Restart) builds a second copy of this object and the
			// services under it; it goes at once, and the kept one goes on.
			if (Instance != null) {
				DestroyImmediate(gameObject);
				return;
			}
			Instance = this;
			// The app-wide services (sound, asset operations, hard keys) sit on this object and
			// under it, through every scene.
			DontDestroyOnLoad(gameObject);
			LayoutUtils.InitScreenResolution();
			LayoutUtils.SetUp();
			RegisterAPIEvents();
			AssetBundleManager.ActiveVariants = new string[] { UnityUtils.IsTablet ? "hd" : "sd" };
		}

		IEnumerator Start()
		{
			FPSManager.ChangeFPS(FPS.LOW);
			yield return InitializeAssets();
			yield return ShowTitle();
		}

		/// <summary>
		/// The bundles shipped with the app and their common swfs, the material cache and the
		/// sound, then the title's sound bank and music.
		/// </summary>
		private IEnumerator InitializeAssets()
		{
			var embed = AssetBundleManager.InitializeForEmbedAssets();
			yield return embed;
			if (embed.error != null) { Debug.LogError(embed.error); }
			// The downloadable bundles' manifest, from the asset server beside the API host: the
			// sound banks (AudioManager's bank table) and the other bundles are named in it.
			if (ApplicationSettings.APIMode == null) { ApplicationSettings.UpdateAPIModeInstance(); }
			AssetBundleManager.SetAssetBundleManifestInfo(ApplicationSettings.APIMode.Host + "/assets", null);
			var manifests = AssetBundleManager.Initialize(null);
			yield return manifests;
			if (manifests.error != null) { Debug.LogError(manifests.error); }
			// The shipped swfs every screen draws from (the lock, alerts, the download bar), kept
			// while the app runs.
			yield return LinkageSWF.LoadSwfs(LinkageSWF.EMBED_ASSETS, LinkageSWF.EMBED_ALERT, LinkageSWF.EMBED_DOWNLOAD_HINT, LinkageSWF.EMBED_AUDIO_NOTICE);
			MaterialManager.Initialize();
			yield return AudioManager.Initialize(null);
			AudioUtils.MuteSE(!DeviceSetting.EnabledSE);
			AudioUtils.MuteBGM(!DeviceSetting.EnabledBGM);
			yield return AudioUtils.LoadBank(AudioBankType.EMBED_LOGIN);
			AudioUtils.PlayBGM(BGM.MAIN_THEME);
		}

		public void SwitchScene(ApplicationScene scene)
		{
			SceneManager.LoadScene(scene.ToString());
		}

		/// <summary>
		/// Back to the title: the title scene is loaded again and the login screen shown; after
		/// login the Main scene opens on the given tab when resumeAfterDownload is set. Runs on
		/// this object, which outlives the scene of the caller.
		/// </summary>
		public IEnumerator Restart(TabContent currentTabContent, bool resumeAfterDownload)
		{
			mResumeTab = resumeAfterDownload ? currentTabContent : TabContent.UNKNOWN;
			StartCoroutine(ReloadTitle());
			yield break;
		}

		private IEnumerator ReloadTitle()
		{
			yield return SceneManager.LoadSceneAsync(TITLE_SCENE);
			yield return ShowTitle();
		}

		public void Quit()
		{
			Application.Quit();
		}

		public void HideLoading()
		{
			ApplicationUtils.HideIndicator();
		}

		public void ShowErrorReportAlert(string message, string mailBody)
		{
			AlertsFactory.CreateErrorReport(AlertContainer, message, mailBody);
		}

		/// <summary>
		/// The server's answers that stop the app: maintenance, a banned account, a session no
		/// longer valid and a required update each show their alert, which quits.
		/// </summary>
		private void RegisterAPIEvents()
		{
			AppAPI.AppMaintenanceEvent += (sender, args) => {
				AlertsFactory.CreateMaintenance(AlertContainer, args.APIError, (alert, index) => { Quit(); });
			};
			AppAPI.AccountBanEvent += (sender, args) => {
				AlertsFactory.CreateAccountBan(AlertContainer, args.APIError, (alert, index) => {
					if (alert.IsSelectPositive) { ApplicationUtils.OpenMailAppForContact(UserManager.Instance.Session.UserId, "ban"); }
					Quit();
				});
			};
			AppAPI.SessionInvalidEvent += (sender, args) => {
				AlertsFactory.CreateSessionInvalid(AlertContainer, args.APIError, (alert, index) => { Quit(); });
			};
			AppAPI.AppUpdateEvent += (sender, args) => {
				AlertsFactory.CreateAppUpdateForce(AlertContainer, args.IsFirstOfficialUpdate, (alert, index) => { Quit(); });
			};
		}

		/// <summary>
		/// The alert layer in the Main scene, the overlay camera's stage elsewhere.
		/// </summary>
		public static DisplayObjectContainer AlertContainer
		{
			get { return (MainScene.Instance != null) ? CameraHelper.AlertLayer : (DisplayObjectContainer)MovieClipOverlayCameraBehaviour.instance.stage; }
		}

		private IEnumerator ShowTitle()
		{
			mStage = MovieClipOverlayCameraBehaviour.instance.stage;
			yield return RetrieveStaticData();
			mLogin = new LoginViewController(mStage, mBanners, OnSessionRetrieved);
		}

		private IEnumerator RetrieveStaticData()
		{
			bool retrieving = true;
			var api = new GetStaticDataAPI();
			api.RegisterCallback((sender, node) => {
				StaticData.Instance.RegisterStaticData(node);
				retrieving = false;
			}, (sender, apiError) => {
				// Closing the alert asks again.
				AlertsFactory.CreateAPIError(mStage, apiError, (alert, index) => { api.Resend(); }, "關閉");
			});
			api.Send();
			while (retrieving) { yield return null; }
		}

		/// <summary>
		/// The login screen's session callback: the card master, then the asset update if the
		/// server's asset version is not the one last downloaded, then the Main scene.
		/// </summary>
		private void OnSessionRetrieved()
		{
			ApplicationUtils.LockStage(mStage, true, false);
			CardManager.Instance.RetrieveMaster((apiError) => {
				ApplicationUtils.UnlockStage(mStage);
				if (apiError != null) {
					AlertsFactory.CreateAPIError(mStage, apiError, (alert, index) => { OnSessionRetrieved(); }, "關閉");
				} else if (RequiredAssetUpdate) {
					StartDownload();
				} else {
					ToMain();
				}
			});
		}

		private static bool RequiredAssetUpdate
		{
			get {
				var version = StaticData.Instance.AssetBundleVersion;
				return !string.IsNullOrEmpty(version) && version != PlayerPrefs.GetString(KEY_DOWNLOADED_ASSET_BUNDLE_VERSION, string.Empty);
			}
		}

		private void StartDownload()
		{
			mDownload = new DownloadBundleViewController(mStage, mBanners.Count > 0, FirstPlayHelper.RequiredIntro, () => {
				PlayerPrefs.SetString(KEY_DOWNLOADED_ASSET_BUNDLE_VERSION, StaticData.Instance.AssetBundleVersion);
				PlayerPrefs.Save();
				ToMain();
			}, (error, cacheErrorType) => {
				mDownload.Destroy();
				mDownload = null;
				AlertsFactory.CreateAssetBundleError(mStage, 0, 0, (alert, index) => { StartDownload(); });
			});
			if (mBanners.Count > 0) { mLogin.AdjustBannerY(mDownload.DonwloadPlateHeight); }
			mDownload.StartDownloadAssetBundles();
		}

		private void ToMain()
		{
			if (mDownload != null) {
				mDownload.Destroy();
				mDownload = null;
			}
			mLogin.Destroy();
			mLogin = null;
			if (mResumeTab != TabContent.UNKNOWN) {
				ApplicationSettings.StartedTabContent = mResumeTab;
				mResumeTab = TabContent.UNKNOWN;
			}
			ApplicationUtils.ShowIndicator();
			SwitchScene(ApplicationScene.Main);
		}
	}
}
