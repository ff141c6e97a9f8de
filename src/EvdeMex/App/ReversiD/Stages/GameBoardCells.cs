/*
 * Builds and scrolls the block field around the game board. The constructor sizes a 32 by 40 grid.
 * BuildAreaCubes must run before StartScroll, because it stores the container, fills the grid with
 * weighted random block clones and gives board cells their meshes and material. StartScroll tweens
 * the container and two board views diagonally, moving rows that pass out of view to the far end.
 * completeScroll then snaps everything back to its home layout.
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
	public class GameBoardCells {

		//--------------------------------------------------
		// 一ブロックの縦横幅
		private readonly float cubeDepth = 3.16f;
		// 専有マス
		private readonly int gameCellXNum = 6;
		// ブロック全体マス
		private readonly int areaBlockXNum = 32;
		private readonly int areaBlockYNum = 40;
		// 画面に映るイメージ
		private readonly float MARGIN;

		// y方向下何マス目？
		private readonly int bottomYCnt = 15;
		//--------------------------------------------------

		private readonly GameObject[,] areaBlocks;

		// そこらに積まれたブロック全体
		private GameObject _areaCubeContainer;
		private int gameCellStartX;
		private int gameCellStartY;
		private Material cubeMat_board;

		public GameBoardCells () {
			areaBlocks = new GameObject[areaBlockXNum, areaBlockYNum];

			// Centres the 6-cell board horizontally at (32 - 6) / 2 = 13. Vertically it sits 15
			// rows above the bottom edge, starting at 40 - 15 - 6 = 19, so it covers columns 13 to
			// 18 and rows 19 to 24.
			gameCellStartX = (areaBlockXNum - gameCellXNum) / 2;
			gameCellStartY = areaBlockYNum - bottomYCnt - gameCellXNum;
		}

		public void BuildAreaCubes (Texture2D cubeTex, string stageName, JSONNode stageDataJson, GameObject areaCubeContainer) {
			var combinedMaterial = BuildCubeMaterial (cubeTex, stageName);
			// Board cells get their own instance of the material, while area blocks share the one
			// whose texture was just set. The container must be stored before SetBlocks, which
			// parents every new block to it.
			cubeMat_board = UnityEngine.Object.Instantiate (combinedMaterial);
			_areaCubeContainer = areaCubeContainer;
			SetBlocks (stageDataJson, combinedMaterial);
			SetCellTexture (GameBoardView.Instance.AllCells.ToList ());
		}

		private Material BuildCubeMaterial (Texture cubeTex, string stageName) {
			var combinedMaterial = BattleEmbededResourceLoader.Load<Material> (BattleEmbededResource.combined);
			if (combinedMaterial == null) {
				throw new Exception ("fall back material's not found <<combined>>");
			}
			combinedMaterial.SetTexture ("_MainTex", cubeTex);
			return combinedMaterial;
		}

		// Settexture is slow...
		private void SetCellTexture (IEnumerable<GameBoardCellView> cells) {
			var mesh_base = BattleEmbededResourceLoader.Instantiate<Mesh> (BattleEmbededResource.block_base_mesh);
			var mesh_corner = BattleEmbededResourceLoader.Instantiate<Mesh> (BattleEmbededResource.block_corner_mesh);
			// Null cells are skipped. Corner cells get the corner mesh and all others the base
			// mesh, and all of them share cubeMat_board.
			cells.Where (cell => cell != null)
			.ToList ().ForEach ((GameBoardCellView cell) => {
				var meshFilter = cell.GetComponent<MeshFilter> ();
				meshFilter.sharedMesh = cell.IsCorner ? mesh_corner : mesh_base;
				cell.GetComponent<Renderer> ().sharedMaterial = cubeMat_board;
				});
		}

		private void destroyBlocks () {
			for (int i = 0; i < areaBlockXNum; i++) {
				for (int j = 0; j < areaBlockYNum; j++) {
					if (areaBlocks[i, j] != null) {
						UnityEngine.Object.Destroy (areaBlocks[i, j]);
					}
				}
			}
		}

		private void SetBlocks (JSONNode stageDataJson, Material combinedMaterial) {
			var blockHeight = stageDataJson["blockHeight"].AsFloat;
			// StageData.FieldSkinsのcellskin
			JSONNode cellSkinSetting = stageDataJson["blocks"];
			var cellBlockNames = cellSkinSetting.Childs.Select (node => node["name"].Value).ToArray ();
			var cellBlockWeights = cellSkinSetting.Childs.Select (node => node["weight"].AsFloat).ToArray ();
			// The arrays are parallel, one entry per blocks element. A missing lockedHeight counts
			// as 0, which closedFlags treats as unlocked, and a missing or zero maxHeight falls
			// back to the stage-wide blockHeight.
			var cellBlockLockHeights = cellSkinSetting.Childs.Select (node =>
				node["lockedHeight"] == null ? 0 : node["lockedHeight"].AsFloat).ToArray ();
			var closedFlags = cellBlockLockHeights.Select (h => h == 0 ? 0 : 1).ToArray ();
			var cellBlockMinHeights = cellSkinSetting.Childs.Select (node => node["minHeight"].AsFloat).ToArray ();
			var cellBlockMaxHeights = cellSkinSetting.Childs.Select (node => node["maxHeight"].AsFloat).
				Select (v => v == 0 ? blockHeight : v).ToArray ();
			destroyBlocks ();
			var sources = new GameObject[cellBlockNames.Length];
			for (int m = 0; m < cellBlockNames.Length; ++m) {
				// Templates are fetched by one-based index, so blocks entry m uses area block m +
				// 1. They are only cloned from, and they are destroyed once the grid is filled.
				var res = BattleEmbededResourceLoader.GetAreaBlock (m + 1);
				var block = BattleEmbededResourceLoader.Instantiate<GameObject> (res);
				block.GetComponent<Renderer> ().sharedMaterial = combinedMaterial;
				sources[m] = block;
			}

			// 各ブロックのウェイト合計 -> ここでのランダム要素はふつうに塗り分け
			var totalWeight = 0f;
			for (int n = 0; n < cellBlockNames.Length; n++) {
				totalWeight += cellBlockWeights[n];
			}

			for (int cellX = 0; cellX < areaBlockXNum; cellX++) {
				for (int cellY = 0; cellY < areaBlockYNum; cellY++) {
					float h;
					// Weighted pick: val lies in 0 to totalWeight, and the first entry whose
					// running sum reaches it wins. Example: weights 1 and 3 give a total of 4, so
					// val 0.5 picks entry 0 and val 2.5 picks entry 1. At least one entry is
					// needed, since sources[0] is read for every cell.
					var val = UnityEngine.Random.value * totalWeight;
					var weightSum = 0f;
					var adoptedSource = sources[0];
					var typeInd = 0;
					for (int j = 0; j < cellBlockNames.Length; j++) {
						weightSum += cellBlockWeights[j];

						if (val <= weightSum) {
							adoptedSource = sources[j];
							typeInd = j;
							break;
						}
					}
					// if ちょんちょんが置かれる場所の周りとか、は
					if (cellX >= gameCellStartX && cellX < gameCellStartX + gameCellXNum &&
						cellY >= gameCellStartY && cellY < gameCellStartY + gameCellXNum
					) {
						// Cells under the game board always get height 3.2, whatever entry was
						// picked.
						h = 3.2f;
					} else if (closedFlags[typeInd] == 1f) {
						// Locked entries sit at 3 - lockedHeight, so lockedHeight 1 gives h = 2.
						// Unlocked entries get a random h between 3 - maxHeight and 3 - minHeight;
						// for example, min 1 and max 2 give 1 to 2.
						h = -cellBlockLockHeights[typeInd] + 3;
					} else {
						// 高さ調整
						h = -cellBlockMinHeights[typeInd] - UnityEngine.Random.value *
							(cellBlockMaxHeights[typeInd] - cellBlockMinHeights[typeInd]) + 3;
					}

					var block = UnityEngine.Object.Instantiate (adoptedSource);
					// Each cell is one cubeDepth of 3.16 apart, offset so that column 16 and row
					// 22 land at 1.58. Example with MARGIN at 0: cellX 0 gives x = -16 * 3.16 +
					// 1.58 = -48.98.
					block.transform.parent = _areaCubeContainer.transform;
					// 一区画は４５°回転
					block.transform.localPosition = new Vector3 ((cellX - areaBlockXNum / 2) * cubeDepth + 1.58f + MARGIN * cellX,
						h,
						(cellY - (areaBlockYNum - bottomYCnt - 3)) * cubeDepth + 1.58f + MARGIN * cellY);
					block.transform.Rotate (Vector3.up * -135f);
					areaBlocks[cellX, cellY] = block;
				}
			}

			for (int m = 0; m < sources.Length; m++) {
				UnityEngine.Object.Destroy (sources[m]);
			}
		}

		#region scroll

		int currentScrollPosition;
		private GameBoardView board_Prev;
		private GameBoardView board_Current;

		/// <summary>
		/// Starts to scroll the cube containers.
		/// </summary>
		/// <param name="time">Time.</param>
		/// <param name="reachedHalf">Reached half.</param>
		public IEnumerator StartScroll (GameBoardView board_prev, GameBoardView board_curr, float time = 2f, Action scrollOnUpdate = null, Action reachedHalf = null) {
			board_Prev = board_prev;
			board_Current = board_curr;

			SetCellTexture (board_curr.AllCells.ToList ());

			var half = areaBlockYNum / 2;
			// Tweens v from 0 to 40 rows over time seconds, and OnStart zeroes
			// currentScrollPosition so row shifting starts fresh. The returned enumerator does
			// nothing until the caller runs it.
			return Routine.Tween (Tween.Create (0, areaBlockYNum, time, 0, Easing.easeInOutQuad).OnStart (() => {
				currentScrollPosition = 0;
			}).OnUpdate ((v) => {
				UpdateScroll (v);
				// scrollOnUpdate fires on each update while v is below 20. The first update at 20
				// or above fires reachedHalf and nulls it so it runs once, and after that neither
				// callback runs.
				if (v < half) {
					if (scrollOnUpdate != null) {
						scrollOnUpdate ();
					}
				} else if (reachedHalf != null) {
					reachedHalf ();
					reachedHalf = null;
				}
			}).OnComplete (completeScroll));
		}

		private void UpdateScroll (float newValue) {
			//回転ボードの中と同じ方向へ 行かせる↓↓

			var pos = _areaCubeContainer.transform.localPosition;

			// One row of scroll moves cubeDepth / sqrt(2), about 2.234, on each of x and z.
			var unitWidth = cubeDepth / 1.41421356237f;

			var movePos = newValue * unitWidth;
			pos.x = -movePos;
			pos.z = movePos;

			//現在の盤面plane
			board_Prev.transform.position = pos;

			// 次のplane
			var boardMovePose = areaBlockYNum * unitWidth;
			// The incoming board sits 40 rows, about 89.38, further along the diagonal, so at v =
			// 40 it lands at x = z = 0.
			board_Current.transform.position = pos + new Vector3 (boardMovePose, 0, -boardMovePose);

			_areaCubeContainer.transform.localPosition = pos;

			// When floor(v) advances, rows from 40 - new up to but not including 40 - old shift
			// back by 40 * 3.16 = 126.4 in local z. Example: going from 2 to 4 moves rows 36 and
			// 37.
			var updatePosition = Mathf.FloorToInt (newValue);
			if (updatePosition != currentScrollPosition) {
				var yStart = areaBlockYNum - updatePosition;
				var yEnd = areaBlockYNum - currentScrollPosition;

				for (int i = 0; i < areaBlockXNum; i++) {
					for (int j = yStart; j < yEnd; j++) {
						var tile = areaBlocks[i, j];
						if (tile == null) {
							continue;
						}
						var posi = tile.transform.localPosition;
						posi.z -= areaBlockYNum * cubeDepth;
						tile.transform.localPosition = posi;

					}
				}
				currentScrollPosition = updatePosition;
			}
		}

		/// <summary>
		/// Puts the container and the new board at x = z = 0. It then restores every tile's home x
		/// and z from the SetBlocks formula while keeping its random height, which undoes the row
		/// shifts. board_Prev stays where the scroll left it.
		/// </summary>
		private void completeScroll () {
			var pos = _areaCubeContainer.transform.localPosition;
			pos.x = pos.z = 0;
			board_Current.transform.position = pos;
			_areaCubeContainer.transform.localPosition = pos;

			for (int i = 0; i < areaBlockXNum; i++) {
				for (int j = 0; j < areaBlockYNum; j++) {
					var tile = areaBlocks[i, j];
					if (tile == null) {
						continue;
					}
					//一区画は４５°回転
					tile.transform.localPosition = new Vector3 (
						(i - areaBlockXNum / 2) * cubeDepth + 1.58f + MARGIN * i,
						tile.transform.localPosition.y,
						(j - (areaBlockYNum - bottomYCnt - 3)) * cubeDepth + 1.58f + MARGIN * j
					);

				}
			}

		}

		#endregion
	}

}
