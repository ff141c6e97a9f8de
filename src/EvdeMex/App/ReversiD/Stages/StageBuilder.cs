/*
 * Loads a stage from two textures and a JSON settings string: it sets up the named lights,
 * textures the wall and has GameBoardCells build the block field. That GameBoardCells instance is
 * static, so the static Scroll works on whatever field the latest Load built. Clear empties the
 * scene between stages, keeping only the wall and the ground shadow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Stages {

	public class StageBuilder {
		internal readonly static GameBoardCells gameBoardCtrl = new GameBoardCells ();
		private GameObject Worldscene;
		private GameObject Lights;
		private GameObject areaBlocks;

		public StageBuilder (GameObject worldscene, GameObject lights) {
			Worldscene = worldscene;
			Lights = lights;
			areaBlocks = WorldScene.AreaBlocks;

			// Rotate works in local space, so the y turn is applied about axes already flipped by
			// the x turn.
			areaBlocks.transform.Rotate(Vector3.right * 180f);
			areaBlocks.transform.Rotate(Vector3.up * -135f);
			areaBlocks.transform.position = Vector3.zero;
		}

		private string StageName;

		// cylinderTexture
		public void Load (Texture2D cylinderTex, Texture2D cubeTex, string settingText, string stageName) {
			StageName = stageName;
			Build(cylinderTex, cubeTex, settingText);
		}

		/// <summary>
		/// Any null input makes the build a silent no-op, and nothing in the scene changes.
		/// </summary>
		private void Build (Texture cylinderTex, Texture2D cubeTex, string settingText) {
			if (cylinderTex == null) {
				return;
			}
			if (cubeTex == null) {
				return;
			}

			if (settingText == null) {
				return;
			}
			var stageDataJson = JSON.Parse (settingText);

			stageDataJson["stage"]["Lights"].Childs.ToList ().ForEach (SetLight);
			WorldScene.Wall.GetComponent<Renderer>().materials[0].mainTexture = cylinderTex;
			gameBoardCtrl.BuildAreaCubes (cubeTex, StageName, stageDataJson, areaBlocks);
		}

		private void SetLight (JSONNode lightJson) {
			// Each light name must match a direct child of Lights; otherwise Transform.Find
			// returns null and the gameObject access throws.
			var lightObj = Lights.transform.Find ((string)lightJson["name"]).gameObject;
			var light = lightObj.GetComponent<Light> ();
			// Intensity from the file is scaled by 1.8, so 0.5 becomes 0.9. An unknown type keeps
			// the light's current type, and range is read as an integer.
			light.intensity = lightJson["intensity"].AsFloat * 1.8f;
			switch ((string)lightJson["type"]) {
				case "Directional":
					light.type = LightType.Directional;
					break;
				case "Spot":
					light.type = LightType.Spot;
					light.range = lightJson["range"].AsInt;
					light.spotAngle = lightJson["spotAngle"].AsFloat;
					break;
				case "Point":
					light.type = LightType.Point;
					break;
			}
			lightObj.SetActive (lightJson["activeInHierarchy"].AsBool);
			// Alpha is not read; the three-argument Color constructor sets it to 1.
			light.color = new Color (
					lightJson["color"]["r"].AsFloat,
					lightJson["color"]["g"].AsFloat,
					lightJson["color"]["b"].AsFloat
				);
			this.SetTransform (light.gameObject, lightJson);
		}

		private void SetTransform (GameObject go, JSONNode json) {
			var trans = go.transform;
			trans.localPosition = JsonToLoc (json["location"]);
			trans.localRotation = JsonToRot (json["rotation"]);
			trans.localScale = JsonToScale (json["scale"]);
		}

		private Vector3 JsonToLoc (JSONNode loc) {
			return new Vector3 (
				loc["x"].AsFloat,
				loc["y"].AsFloat,
				loc["z"].AsFloat
			);
		}

		/// <summary>
		/// Rotation values are Euler angles in degrees.
		/// </summary>
		private Quaternion JsonToRot (JSONNode rot) {
			return Quaternion.Euler (new Vector3 (
					rot["x"].AsFloat,
					rot["y"].AsFloat,
					rot["z"].AsFloat
				));
		}

		private Vector3 JsonToScale (JSONNode scl) {
			return new Vector3 (
				scl["x"].AsFloat,
				scl["y"].AsFloat,
				scl["z"].AsFloat
			);
		}

		public IEnumerator Clear () {
			var wall = GameObject.Find ("WorldScene/WorldWall");
			if (wall != null && wall.GetComponent<Renderer> () != null) {
				for (int i = 0; i < wall.GetComponent<Renderer> ().materials.Length; i++) {
					wall.GetComponent<Renderer> ().materials[i].mainTexture = null;
				}
			}
			// Children are destroyed by index without skipping any, because Destroy takes effect
			// at the end of the frame and the child count stays the same during the loop. The
			// final yield lets that happen before the caller continues.
			for (int i = 0; i < Worldscene.transform.childCount; i++) {
				var go = Worldscene.transform.GetChild (i).gameObject;
				if (go.name != "WorldWall" && go.name != "GroundShadow") {
					UnityEngine.Object.Destroy (go);
				}
			}
			yield return null;
		}

		public static IEnumerator Scroll (GameBoardView board_prev, GameBoardView board_curr, float time, Action scrollOnUpdate = null, Action reachedHalf = null) {
			// Parks the new board far away at (-1000, 0, -1000) until the tween's first update
			// places it.
			board_curr.transform.position = new Vector3 (-1000, 0, -1000);
			return gameBoardCtrl.StartScroll (board_prev, board_curr, time, scrollOnUpdate, reachedHalf);
		}
	}
}
