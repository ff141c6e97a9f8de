/*
 * Sets up and tears down the main scene as its one registered instance. Awake registers the
 * instance and builds a MainSceneLayer. The Start coroutine locks input, clears alerts, pools and
 * view caches, initializes skill assets and then fetches board JSON. Only on success are the root
 * view controller and background added; a failure shows an alert whose button retries. BackToTitle
 * fades to black, destroys the controllers, restarts the application and then destroys this
 * object.
 */
using UnityEngine;
using pumpkin.display;
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Presentations;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main
{
	public class MainScene : MonoBehaviour
	{
		public static MainScene Instance { get; private set; }
		public MainSceneLayer LayerInfo { get; private set; }
		public RootViewController RootController { get; private set; }
		public PvPReadyNavigationController PvPReadyNavigation { get { return (RootController == null) ? null : RootController.PvPReadyNavigationController; } }

		/// <summary>
		/// Hidden means the background's alpha is exactly 0. With no background yet, the getter
		/// returns false and the setter does nothing, so setting it before AddBackground has no
		/// lasting effect.
		/// </summary>
		public bool HiddenBackground 
		{ 
			get { return (mBg_mc == null) ? false : (mBg_mc.alpha == 0.0f); }
			set { if (mBg_mc != null) { mBg_mc.alpha = value ? 0f : 1f; }}
		}
		public void ChangeBackgroundStyle(BackgroundStyle newStyle) { if (mBg_mc == null) { return; } mBg_mc.ChangeStyle(newStyle); }

		public SwipeRecognizer SwipeRecognizer { get { return CameraHelper.Front2D.GetComponent<SwipeRecognizer>(); } }

		public bool IsDestroyState { get; private set; }

		BackgroundView mBg_mc;

		void Awake()
		{
			// A second instance destroys its own object and throws, leaving the first one as
			// Instance. Its OnDestroy then returns early, because Instance is not that object.
			if (Instance != null) {
				Destroy(gameObject);
				throw new Exception("MainSceneが複数インスタンス化された.");
			}
			Instance = this;
			LayerInfo = new MainSceneLayer();
			FPSManager.ChangeFPS(FPS.LOW);
		}

		IEnumerator Start()
		{
			ApplicationMain.Instance.HideLoading();

			// Input is locked before the first yield. In this class, only the error branch of
			// RetrieveBoardJSON calls Unlock.
			Lock(true);
			PlayBGMIfRequired();
			
			yield return STResources.UnloadUnusedAssets();
			Alert.ClearAll();
			BitmapFontMCPool.Instance.ClearAll();
			MainCaches.ResetViewCache();

            if (RootController != null) { throw new Exception("RootControllerは既に存在.\n"); }
			yield return SkillAssetMapper.Initialize();
			RetrieveBoardJSON();
		}

		void OnApplicationQuit() { DestroyControllers(); }
		void OnApplicationPause(bool pause)
		{
			ApplicationUtils.Resume(pause);
			// On pause, the PvP live state is switched off unless the ready process is running.
			// The pause time and the user cache are then saved.
			if (pause) {
				if (!MainSceneHelper.RunningReadyProccess) { PvPReadyHelper.ActivatePvPLive(false); }
				PauseTimeHelper.SaveTime();
				MainCaches.SaveUserCache();
			} else {
				bool isReadyProccess = MainSceneHelper.RunningReadyProccess;
				if (!isReadyProccess) { PvPReadyHelper.ActivatePvPLive(true); }
				// While the ready process runs, or before the root controller is initialized,
				// resume stops here. Otherwise user data is fetched again only when
				// PauseTimeHelper.Via(3f) is true.
				if (isReadyProccess || !MainSceneHelper.InitedRootController) { return; }
				if (PauseTimeHelper.Via(3f)) { UserManager.Instance.RetrieveUserData(null, true); }
			}
		}

		void OnDestroy()
		{
			// Only the registered instance clears the shared caches and the static reference, so
			// destroying a rejected duplicate leaves the live scene intact.
			if (Instance != this) { return; }
			MainCaches.ClearAll();
			LayerInfo = null;
			Instance = null;
		}

		public void BackToTitle(TabContent currentTabContent, bool resumeAfterDownload)
		{
			Lock();
			// The steps run in order. Destroy(gameObject) must come last, because destroying this
			// object stops the coroutines it started.
			StartCoroutine(Routine.Serial(new IEnumerator[] {
				DestroyView(),
				ApplicationMain.Instance.Restart(currentTabContent, resumeAfterDownload),
				Routine.Func(() => { Destroy(gameObject); })
			}));
		}

		public void Lock(bool visible = true) { ApplicationUtils.LockStage(CameraHelper.Front2DStage, visible, visible); }
		public void Unlock() { ApplicationUtils.UnlockStage(CameraHelper.Front2DStage); }

		/// <summary>
		/// Marks the scene as being destroyed and adds a new BackgroundView to the front stage. It
		/// then waits for that view's fade-in callback plus another 0.1 seconds, and only then
		/// tears down the controllers.
		/// </summary>
		public IEnumerator DestroyView()
		{
			IsDestroyState = true;
			HardKeyInputService.Instance.UnregisterAllOneShot();
			if (!FirstPlayHelper.RequiredIntro) { ApplicationUtils.ShowIndicator(); }
			bool wait = true;
			var black_mc = new BackgroundView(1.0f, true);
			CameraHelper.Front2DStage.addChild(black_mc);
			black_mc.FadeIn(null, 0.1f, 0, false, "linear").OnComplete(() => { wait = false; });
			while (wait) { yield return null; }
			yield return new WaitForSeconds(0.1f);
			DestroyControllers();
		}
		
		/// <summary>
		/// A second call skips the controller, because it is set to null after Destroy, and only
		/// clears the three stages again. This method is reached both from DestroyView and on quit.
		/// </summary>
		void DestroyControllers()
		{
			if (RootController != null) {
				RootController.Destroy();
				RootController = null;
			}
			RemoveAllChildren();
		}

		void PlayBGMIfRequired()
		{
			if (!AudioUtils.IsPlayingBGM() && !FirstPlayHelper.RequiredFirstGacha) { AudioUtils.PlayBGM(ApplicationUtils.GetHomeBGM()); }
		}

		void AddBackground()
		{
			// Repeated calls add nothing. The stored view goes to index 0 of BgLayer, and a
			// second, unstored BackgroundView goes to index 0 of the back stage, beneath that
			// stage's other children.
			if (mBg_mc != null) { return; }
			
			mBg_mc = new BackgroundView();
			CameraHelper.BgLayer.addChildAt(mBg_mc, 0);
			CameraHelper.Back2DStage.addChildAt(new BackgroundView(1.0f, true), 0);

			if (FirstPlayHelper.RequiredIntro || FirstPlayHelper.RequiredFirstPlay ||
				FirstPlayHelper.RequiredTribeTest || FirstPlayHelper.RequiredHowToBattle ||
				FirstPlayHelper.RequiredFirstGacha
			) { HiddenBackground = true; }
		}

		void RemoveAllChildren()
		{
			CameraHelper.Front2DStage.removeAllChildren();
			CameraHelper.Back2DStage.removeAllChildren();
			CameraHelper.Foreground2DStage.removeAllChildren();
		}

		void RetrieveBoardJSON()
		{
			// A null message means the JSON is available, so the root controller is built.
			// Otherwise input is unlocked so the alert can be tapped, and the alert's button locks
			// input again and calls this method anew, with no limit on attempts.
			BattleBoardJSON.RetrieveJSONIfRequired((errorMessage) => {
				if (errorMessage == null) {
					AddRootController();
				} else {
                    Unlock();
					Alert.Create(CameraHelper.AlertLayer, "錯誤", errorMessage,
						new Action<IAlert, int>((alert, index) => { Lock(); RetrieveBoardJSON(); }),
						"關閉", "sfx_sys005");
				}
			});
		}
		
		void AddRootController()
		{
			RootController = new RootViewController(CameraHelper.UILayer, () => {
				
			});
			RootController.Appear(true, Content.UNKNOWN, null);
			AddBackground();
		}

	}

	/// <summary>
	/// The front 2D stage's layers, bottom to top; each value is its child index.
	/// </summary>
	public enum MainLayer
	{
		BG,
		UI,
		MODAL,
		PVP_READY,
		ALERT,
	}

	public class MainSceneLayer
	{
		Dictionary<MainLayer, DisplayObjectContainer> mLayers;

		internal MainSceneLayer()
		{
			// Each tag must exist in the scene, because GetComponent or SetActive is called on
			// every object found. Only Front2D stays active afterwards.
			Foreground2D = GameObject.FindGameObjectWithTag("Main2DForegroundCamera");
			Foreground2DStage = Foreground2D.GetComponent<MovieClipOverlayCameraBehaviour>().stage;
			Front2D = GameObject.FindGameObjectWithTag("Main2DFrontCamera");
			Front2DStage = Front2D.GetComponent<MovieClipOverlayCameraBehaviour>().stage;
			Back2D = GameObject.FindGameObjectWithTag("Main2DBackCamera");
			Back2DStage = Back2D.GetComponent<MovieClipOverlayCameraBehaviour>().stage;
			Front3D = GameObject.FindGameObjectWithTag("Main3DFrontCamera");
			Back3D = GameObject.FindGameObjectWithTag("Main3DBackCamera");
			mLayers = new Dictionary<MainLayer, DisplayObjectContainer>();
			// Containers are inserted in enum order at index (int)layer, so the five containers
			// keep enum order from index 0 upward, and LayerAt finds every defined MainLayer.
			foreach (MainLayer layer in Enum.GetValues(typeof(MainLayer))) {
				var layer_mc = new DisplayObjectContainer();
				layer_mc.name = layer.ToString();
				Front2DStage.addChildAt(layer_mc, (int)layer);
				mLayers.Add(layer, layer_mc);
			}
			Foreground2D.SetActive(false);
			Back2D.SetActive(false);
			Back3D.SetActive(false);
			Front3D.SetActive(false);
		}

		public Stage Foreground2DStage { get; private set; }
		public GameObject Foreground2D { get; private set; }
		public Stage Front2DStage { get; private set; }
		public GameObject Front2D { get; private set; }
		public Stage Back2DStage { get; private set; }
		public GameObject Back2D { get; private set; }
		public GameObject Back3D { get; private set; }
		public GameObject Front3D { get; private set; }
		public DisplayObjectContainer LayerAt(MainLayer layer) { return mLayers[layer]; }

		public void DumpLayer()
		{
			foreach (MainLayer layer in Enum.GetValues(typeof(MainLayer))) {
			}
		}

		public override string ToString()
		{
			DumpLayer();
			return string.Format("MainSceneLayer: \nFront2DStage = {0},\nBack2DStage = {1}, \nFront2DCamera = {2}, \nBack2DCamera = {3}, \nBack3DCamera = {4}, \nFront3DCamera = {5}", Front2DStage, Back2DStage, Front2D, Back2D, Back3D, Front3D);
		}
	}
}
