/*
 * Builds a stage by passing a cylinder texture, a cube texture and setting text to a StageBuilder,
 * taken from fixed Resources paths or from asset bundles for the stage ID. Loading happens only
 * when the returned enumerator is run to its end, such as by a coroutine.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Stages
{
	public static class StageFactory
	{
		/// <returns>The stage.</returns>
		/// <param name="stageID">Stage I.</param>
		/// <param name="useEmbedResource">If set to <c>true</c> use embed resource.</param>
		public static IEnumerator CreateStage(string stageID, bool useEmbedResource)
		{
			var sb = new StageBuilder(WorldScene.Scene, WorldScene.Lights);
			// The Resources paths are fixed, so stageID here only reaches Load.
			if (useEmbedResource)
			{
				sb.Load(
					Resources.Load<Texture2D>("Stages/default_merged"),
					Resources.Load<Texture2D>("Stages/default_cubes"),
					Resources.Load<TextAsset>("Stages/defaultSetting").text,
					stageID
				);
				yield break;
			}

			// Each request is polled once per frame, and the three loads run one after another.
			var cylinderReq = AssetBundleUtils.LoadStageCylinder(stageID);
			while (cylinderReq.keepWaiting) yield return null;
			var cylinderTex = cylinderReq.GetAsset<Texture2D>();

			var cubeReq = AssetBundleUtils.LoadStageCube(stageID);
			while (cubeReq.keepWaiting) yield return null;
			var cubeTex = cubeReq.GetAsset<Texture2D>();

			var settingReq = AssetBundleUtils.LoadStageSetting(stageID);
			while (settingReq.keepWaiting) yield return null;
			var settingText = settingReq.GetAsset<TextAsset>().text;

			sb.Load(cylinderTex, cubeTex, settingText, stageID);
		}
	}
}
