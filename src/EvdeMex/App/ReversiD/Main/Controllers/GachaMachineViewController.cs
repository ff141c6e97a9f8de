/*
 * Plays the draw animation by loading the "GachaMachine" scene on top of the current one and
 * handing it the draw result. Appear starts LoadMachine, which locks the main scene, frees unused
 * assets, loads the gacha sound bank, loads the scene and runs the machine's Setup, starts the
 * machine's Appear coroutine and then switches off the main camera. When the machine reports
 * completion, Complete restores the camera, hides the machine and fires the caller's callback.
 * Destroy undoes all of this: it removes the PvP predicate, destroys the machine, unloads the
 * scene and unloads the sound bank.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class GachaMachineViewController : AppViewController
	{
		private static readonly string GACHAMACHINE_SCENE_NAME = "GachaMachine";

		// アニメーション完了時のコールバック
		private System.Action mCompleteCallback;

		// ガチャ結果のモデル
		private ImmutableGachaResultModel mResult;

	private UIControls.UIButtonCallback mButtonCallback;

	// ガチャマシーン
	private GachaMachineMain mGachaMachineMain;

		public GachaMachineViewController(ImmutableGachaResultModel result, System.Action completeCallback, pumpkin.display.DisplayObjectContainer container) : base(container)
		{
		this.Content = global::Content.GACHA_MACHINE;
		mResult = result;
		mCompleteCallback = completeCallback;
		}

		public override void Appear (bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);

			// Registers a predicate that always returns false. Destroy unregisters the same
			// method, so the two calls must stay paired.
			PvPReadyHelper.RegisterConnectableFunc (IsConnectablePvPServer);

			// Appear returns at once. Loading continues in the coroutine while the main scene
			// stays locked.
			UnityUtils.StartCoroutine (this.LoadMachine ());
		}

	public override void Disappear (bool animated)
	{
		base.Disappear (animated);

		this.DisabledMachineView ();
	}

		public override void Destroy()
		{
			PvPReadyHelper.UnregisterConnectableFunc (IsConnectablePvPServer);

			this.DestroyMachineView();

			SceneManager.UnloadSceneAsync(GACHAMACHINE_SCENE_NAME);

			AudioUtils.UnloadBank(AudioBankType.MAIN_GACHA);

			base.Destroy();
		}

		private IEnumerator LoadMachine()
		{
			// Lock操作
			MainScene.Instance.Lock(true);

			// 不要なファイルをメモリから削除
			yield return STResources.UnloadUnusedAssets();

			// ガチャマシーン用サウンドデータを読み込み
			yield return AudioUtils.LoadBank(AudioBankType.MAIN_GACHA);

			// ガチャマシーンシーンロード
			yield return this.LoadAndSetupScene ();

			// ガチャマシーン開始
			UnityUtils.StartCoroutine (this.mGachaMachineMain.Appear ());

			// メインカメラを止める
			yield return null;
			// The main camera is switched off one frame after the machine's Appear coroutine is
			// started.
			CameraHelper.ActivateMain(false);

			// Lock解除
			MainScene.Instance.Unlock();
		}

		private IEnumerator LoadAndSetupScene()
		{
			var loading = SceneManager.LoadSceneAsync(GACHAMACHINE_SCENE_NAME, LoadSceneMode.Additive);
			while(!loading.isDone)
		{
			yield return null;
		}

			var scene = SceneManager.GetSceneByName(GACHAMACHINE_SCENE_NAME);

			// Only the first root object is read, so the scene's first root must carry the
			// GachaMachineMain component.
			var rootGo = scene.GetRootGameObjects()[0];

			this.mGachaMachineMain = rootGo.GetComponent<GachaMachineMain>();

			// Complete is passed as the machine's finish callback, and the loader waits until
			// Setup has finished.
			yield return UnityUtils.StartCoroutine(this.mGachaMachineMain.Setup(mResult, this.Complete));
		}

		private void DestroyMachineView()
		{
			if(this.mGachaMachineMain != null)
		{
			this.mGachaMachineMain.Destroy();
		}
		}

		private void DisabledMachineView()
		{
			if(this.mGachaMachineMain != null)
		{
			this.mGachaMachineMain.gameObject.SetActive(false);
		}
		}

		private void Complete()
		{
			// Top画面のメインカメラを有効化
			CameraHelper.ActivateMain(true);

			this.DisabledMachineView();

			// The null check also covers a second completion, because the field is cleared just
			// below.
			if(this.mCompleteCallback != null)
		{
			this.mCompleteCallback.Invoke();
		}

			this.mCompleteCallback = null;
		}

		private bool IsConnectablePvPServer()
		{
			// ガチャ結果表示のモーダル表示中は通信しないように
			return false;
		}
	}
}
