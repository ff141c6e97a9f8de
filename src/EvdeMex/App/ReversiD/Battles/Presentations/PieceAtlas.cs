/*
 * Keeps up to three shared atlas meshes, each made from an embedded prefab and textured with an
 * atlas image, whose vertex buffer is split into cells of VSIZE vertices. InitializeAtlases builds
 * any missing atlas and stores the card lookup table. Bake then draws a piece image into a card's
 * cell, and SyncVertices moves that cell's vertices to follow a guide shape under another
 * transform. The starting vertices are kept so ResetVertices and Revert can undo those moves.
 * DestroyAtlases releases and clears all three slots, and IsPrepared reports whether the slots the
 * current game mode needs are filled.
 */
namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	using EvdeMex.App.ReversiD.Assets;
	using System.Collections;
	using UnityEngine;
	using Common.Essentials;
	using System;
	using Common.Models;
	using Views;

    public class PieceAtlas
	{
        /// <summary>
        /// Card-to-atlas lookup shared by all instances. Either InitializeAtlases overload sets it,
        /// and GetAddress, Bake and SyncVertices callers depend on it being set first.
        /// </summary>
        private static PieceAtlasTable _pieceAtlasTable;
		/// <summary>
		/// Cell i covers vertex indices VSIZE*i up to VSIZE*i+19, so cell 3 spans 60 to 79.
		/// </summary>
		private const int VSIZE = 20;

		public readonly GameObject gameobject;
		private readonly Mesh _mesh;
		private readonly Vector3[] _vertices;
		/// <summary>
		/// Starting vertices, kept untouched so ResetVertices can undo every SyncVertices edit.
		/// </summary>
		private readonly Vector3[] _vertices_origin;

        public PieceAtlas(string name, Texture2D tex)
        {
            // A null texture returns early, leaving gameobject, the mesh and both vertex arrays
            // null on this instance.
            if (tex == null)
            {
                return;
            }

            gameobject = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.PieceAtlas);
            gameobject.name = name;
            gameobject.layer = 14;
            // MeshFilter.mesh gives this object its own mesh instance, which Destroy releases
            // along with the game object.
            _mesh = gameobject.GetComponent<MeshFilter>().mesh;
            // Mesh.vertices returns a copy, so edits to _vertices appear only after the array is
            // assigned back to the mesh.
            _vertices = _mesh.vertices;
            _vertices_origin = new Vector3[_vertices.Length];
            _vertices.CopyTo(_vertices_origin, 0);
            this.Revert(tex);
        }

		public static PieceAtlas Atlas_1
		{
			get;
            set;
		}

		public static PieceAtlas Atlas_2
		{
			get;
            set;
		}

		public static PieceAtlas Atlas_3
		{
			get;
            set;
		}

		public static bool IsPrepared
		{
			get
            {
                var result = false;

                // PvP and first-play battles need only two atlases; every other mode needs all
                // three.
                if (
                       ApplicationSettings.IsGameModePvP
                    || ApplicationSettings.IsGameModeFirstPlay
                )
                {
                    result =
                       null != Atlas_1
                    && null != Atlas_2;
                }
                else
                {
                    result =
                       null != Atlas_1
                    && null != Atlas_2
                    && null != Atlas_3;
                }

                return result;
            }
		}

        /// <summary>
        /// Loads the two textures one after the other, yielding a frame at a time while each
        /// request waits, then hands both to callback in player, enemy order.
        /// </summary>
        public static IEnumerator GetFirstPlayAtlasBundle(Action<Texture2D, Texture2D> callback)
        {
            // なぜかチュートリアルだけ別アトラスを使っていたため
            // 個別で読み込みを記述しているが統一される想定

            var req1 = AssetBundleUtils.LoadBattleBoardAtlas("atlas_opbattle_player");

            while (req1.keepWaiting)
            {
                yield return null;
            }

            var atlas_player = req1.GetAsset<Texture2D>();

            var req2 = AssetBundleUtils.LoadBattleBoardAtlas("atlas_opbattle_enemy");

            while (req2.keepWaiting)
            {
                yield return null;
            }

            var atlas_enemy = req2.GetAsset<Texture2D>();

            // 戻り値
            callback(atlas_player, atlas_enemy);
        }

        public static void InitializeAtlases(Texture2D atlas1, Texture2D atlas2, Texture2D atlas3, PieceAtlasTable atlasDifference)
		{
			// The ?? operator keeps any atlas that already exists, so a repeat call neither
			// replaces it nor applies the new texture; only the table is overwritten.
			PieceAtlas.Atlas_1 = PieceAtlas.Atlas_1 ?? new PieceAtlas("atlas_1", atlas1);
			PieceAtlas.Atlas_2 = PieceAtlas.Atlas_2 ?? new PieceAtlas("atlas_2", atlas2);
			PieceAtlas.Atlas_3 = PieceAtlas.Atlas_3 ?? new PieceAtlas("atlas_3", atlas3);
            PieceAtlas._pieceAtlasTable = atlasDifference;
		}

		public static void InitializeAtlases(Texture2D atlas1, Texture2D atlas2, PieceAtlasTable atlasDifference)
		{
			PieceAtlas.Atlas_1 = PieceAtlas.Atlas_1 ?? new PieceAtlas("atlas_1", atlas1);
			PieceAtlas.Atlas_2 = PieceAtlas.Atlas_2 ?? new PieceAtlas("atlas_2", atlas2);
            PieceAtlas._pieceAtlasTable = atlasDifference;
		}

		/// <summary>
		/// Each atlas is destroyed before its slot is nulled, so a later InitializeAtlases builds
		/// fresh ones.
		/// </summary>
		public static void DestroyAtlases()
		{
			if (PieceAtlas.Atlas_1 != null) PieceAtlas.Atlas_1.Destroy();
			PieceAtlas.Atlas_1 = null;
			if (PieceAtlas.Atlas_2 != null) PieceAtlas.Atlas_2.Destroy();
			PieceAtlas.Atlas_2 = null;
			if (PieceAtlas.Atlas_3 != null) PieceAtlas.Atlas_3.Destroy();
			PieceAtlas.Atlas_3 = null;
		}

		public static void SetVisible(int waveId, bool value)
		{
			if (PieceAtlas.Atlas_1 != null) PieceAtlas.Atlas_1.SetVisible(value);
			if (PieceAtlas.Atlas_2 != null) PieceAtlas.Atlas_2.SetVisible(value);
			if (PieceAtlas.Atlas_3 != null) PieceAtlas.Atlas_3.SetVisible(value);
		}

		public static PieceAtlasAddress GetAddress(string uniqueId)
		{
            return PieceAtlas._pieceAtlasTable.GetAtlasAddressByCardUqId(uniqueId);
		}

		public static PieceAtlas GetAtlasByName(AtlasName name)
		{
			switch (name)
			{
				case AtlasName.ATLAS_1: return PieceAtlas.Atlas_1;
				case AtlasName.ATLAS_2: return PieceAtlas.Atlas_2;
				case AtlasName.ATLAS_3: return PieceAtlas.Atlas_3;
				default: return null;
			}
		}

		public bool IsDestroied
		{
			get;
			private set;
		}
		private void Destroy()
		{
			UnityEngine.Object.Destroy(_mesh);
			UnityEngine.Object.Destroy(gameobject);
			IsDestroied = true;
		}

		public void ResetVertices()
		{
			int size = _vertices.Length;
			for (int i = 0; i < size; i++)
			{
				_vertices[i] = _vertices_origin[i];
			}
			_mesh.vertices = _vertices;
		}

		/// <summary>
		/// Returns a separate copy of cell i, so changes to it stay out of _vertices until
		/// SyncVertices copies them back.
		/// </summary>
		private Vector3[] GetVertices(int i)
		{
			var v = new Vector3[VSIZE];
			Array.Copy(_vertices, VSIZE * i, v, 0, VSIZE);
			return v;
		}

		public void Revert(Texture2D tex)
		{
			this.gameobject.GetComponent<Renderer>().material.mainTexture = tex;
			this.ResetVertices();
		}

		private void SetVisible(bool value)
		{
            if (this.gameobject == null) return;

			this.gameobject.GetComponent<Renderer>().enabled = value;
		}

		/// <summary>
		/// The atlas comes from the table entry for charaUniqueID, while the cell index comes from
		/// the peaceAtlasAddress argument.
		/// </summary>
		public static void Bake(string charaUniqueID, Texture2D tex, EvdeMex.App.ReversiD.Common.Essentials.Tribe tribe, PieceAtlasAddress peaceAtlasAddress)
		{
            var address = PieceAtlas._pieceAtlasTable.GetAtlasAddressByCardUqId(charaUniqueID);
            var atlas = GetAtlasByName(address.AtlasName);
			if (atlas == null) return; //こんなことは起きないはずです

			// Draws tex into the atlas material's current main texture at that cell.
			PieceAtlasGenerator.Bake(atlas.gameobject.GetComponent<Renderer>().material.mainTexture as Texture2D, tex, tribe, peaceAtlasAddress.AtlasCellIndex);
		}

		public static void SyncVertices(PieceAtlasAddress address, Vector3[] guide, Transform transform)
		{
			if (address.AtlasCellIndex == -1)
			{
				UnityEngine.Debug.LogError("こんなことは起きないはずです");
			}
			var atlas = GetAtlasByName(address.AtlasName);
			if (atlas == null) return; //こんなことは起きないはずです
			if (atlas.IsDestroied) return;
			atlas.SyncVertices(address.AtlasCellIndex, guide, transform);
		}

		/// <summary>
		/// Guide points are in the local space of transform. Each point is lifted 0.01 along that
		/// local up, converted to world space, then converted into the atlas object's local space;
		/// guide point (0,0,0) becomes (0,0.01,0) before conversion.
		/// </summary>
		private void SyncVertices(int i, Vector3[] guide, Transform transform)
		{
			if (transform == null) return;
			if (guide == null) return;
			var v = GetVertices(i);
			// The guide must hold exactly VSIZE points; otherwise the cell is left unchanged.
			if (v.Length != guide.Length) return;
			Vector3 gOffset = Vector3.up * 0.01f;
			Func<Vector3, Vector3> tp = transform.TransformPoint;
			Func<Vector3, Vector3> itp = gameobject.transform.InverseTransformPoint;
			int size = v.Length;
			for (int j = 0; j < size; j++)
			{
				Vector3 p1 = tp(guide[j] + gOffset); //親世界
				// If any conversion throws, the method returns before writing anything, so the
				// cell keeps its previous vertices.
				try {
				v[j] = itp(p1); //子世界
				} catch
				{
					// いまはスキップすべき状態になっているので。
					return;
				}
			}

			// Copies the cell back into place, then reassigns the whole array so the mesh picks up
			// the change.
			Array.Copy(v, 0, _vertices, VSIZE * i, VSIZE);
			_mesh.vertices = _vertices;
		}
	}

}
