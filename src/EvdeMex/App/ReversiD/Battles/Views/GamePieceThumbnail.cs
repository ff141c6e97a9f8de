#region Description
// - GamePieceThumbnail.cs
#endregion

using System.Collections;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	/// <summary> ゲームピース用のサムネイル </summary>
	public class GamePieceThumbnail : IGamePieceThumbnail
	{
		/// <summary>
		/// Set in Initialize from CharaUniqueID. Sync and SetTexture use it to address this
		/// character's cell in the shared piece atlas.
		/// </summary>
		private Presentations.PieceAtlasAddress _peaceAtlasAddress;
		private static Vector3 INITIAL_LOCATION = new Vector3(0f, 0.12f, 0f);
		private static Vector3 INITIAL_SCALE = new Vector3(2, 2, 2);
		/// <summary>
		/// Parsed once from Resources. It stays null if the asset is missing.
		/// </summary>
		private static readonly JSONNode animTable;
		private static readonly Vector3 hideLocation = new Vector3(0, -1000, 0);
		/// <summary>
		/// Taken from the mesh of the first instance ever built and shared by all instances. Each
		/// later instance sizes its own working vertices from it.
		/// </summary>
		private static Vector3[] vertices_init;
		/// <summary>
		/// Same vertex count as the initial set, but every vertex sits at hideLocation, so hiding
		/// moves the whole quad far below the board.
		/// </summary>
		private static Vector3[] vertices_hide;
		/// <summary>
		/// Per-instance working vertices. Hide and the animation frames write into it, and
		/// Sync(false) sends it to the atlas.
		/// </summary>
		private readonly Vector3[] vertices_guide;
		private Utils.Routine2 _animTask;
		private int frm;
		private JSONArray animset;
		private JSONNode vset;

		static GamePieceThumbnail()
		{
			var tx = Resources.Load<TextAsset>("Jsons/substance_piece");
			if (tx == null)
				return;
			animTable = JSON.Parse(tx.text);
		}

		public GamePieceThumbnail(GameObject go)
		{
			gameObject = go;

			if (vertices_init == null)
			{
				vertices_init = gameObject.GetComponent<MeshFilter>().mesh.vertices;
			}

			if (vertices_hide == null)
			{
				vertices_hide = vertices_init.ToList().Select(v3d => hideLocation).ToArray();
			}

			vertices_guide = new Vector3[vertices_init.Length];
			vertices_init.CopyTo(vertices_guide, 0);
		}

		#region IGamePieceThumbnail implementation

		/// <summary> アセットID </summary>
		public string AssetId { get; private set; }

		/// <summary> キャラユニークID </summary>
		public string CharaUniqueID { get; private set; }

		/// <summary> 自分のピースかどうか </summary>
		public bool IsPlayersPiece { get; private set; }

		/// <summary> この Thumbnail 用の GameObject インスタンス。 </summary>
		public GameObject gameObject { get; private set; }

		/// <summary> 初期化済みかどうか </summary>
		public bool IsInitialize { get; private set; }

		/// <summary> 非表示かどうか </summary>
		public bool IsHidden
		{
			// Only the first vertex is checked. Hide moves all vertices together.
			get { return vertices_guide[0] == hideLocation; }
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="assetId">アセットID</param>
		/// <param name="charaUqId">キャラユニークID</param>
		/// <param name="isPlayersPiece">自分の駒かどうか</param>
		public void Initialize(string assetId, string charaUqId, bool isPlayersPiece)
		{
			// Ignored once initialized, until Reset clears the flag.
			if (IsInitialize) return;
			AssetId = assetId;
			CharaUniqueID = charaUqId;
			IsPlayersPiece = isPlayersPiece;

			_peaceAtlasAddress = PieceAtlas.GetAddress(CharaUniqueID);

			int indexInAtlas = _peaceAtlasAddress.AtlasCellIndex;

			// Valid cell indexes run from 0 to DECK_CAPACITY inclusive.
			if (indexInAtlas < 0)
				throw new System.Exception(string.Format("IndexInAtlas's out of range: {0}", indexInAtlas));
			
			if (indexInAtlas > CommonDefinition.DECK_CAPACITY)
				throw new System.Exception(string.Format("IndexInAtlas's out of range: {0}", indexInAtlas));

			gameObject.transform.localPosition = INITIAL_LOCATION;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = INITIAL_SCALE;

			gameObject.layer = 14;
			gameObject.name = "Thumb_" + CharaUniqueID;

			IsInitialize = true;
			Sync(true);
		}

		/// <summary>
		/// 非表示にする
		/// </summary>
		public void Hide()
		{
			if (!IsInitialize) return;
			vertices_hide.CopyTo(vertices_guide, 0);
			Sync(false);
		}

		/// <summary>
		/// Object の削除
		/// </summary>
		public void Destroy()
		{
			Hide();
			Object.Destroy(gameObject);
		}

		/// <summary>
		/// リセット
		/// </summary>
		public void Reset()
		{
			// Hide runs while the address is still valid, so the atlas cell shows hidden. The
			// working vertices are then restored but not synced. A null AssetId blocks Sync until
			// the next Initialize.
			Hide();
			vertices_init.CopyTo(vertices_guide, 0);
			AssetId = null;
			if (_animTask != null)
				_animTask.Stop();
			_animTask = null;
			IsInitialize = false;
			frm = 0;
			animset = null;
			vset = null;
		}

		public void Initialize(string assetId, Tribe tribe, Material mat)
		{
		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="isInit">初期化されているかどうか</param>
		public void Sync(bool isInit)
		{
			// With isInit true, the position is reset and the original vertices are sent;
			// otherwise the working vertices are sent.
			if (string.IsNullOrEmpty(AssetId)) return;
			if (!IsInitialize) return;
			if (isInit)
				gameObject.transform.localPosition = new Vector3(0, 0.12f, 0);
			PieceAtlas.SyncVertices(_peaceAtlasAddress, (isInit) ? vertices_init : vertices_guide, gameObject.transform);
		}

		/// <summary>
		/// テクスチャの設定
		/// </summary>
		/// <param name="tex">変更対象のテクスチャ</param>
		/// <param name="tribe">デフォルトで設定する部族情報</param>
		public void SetTexture(Texture2D tex, Tribe tribe)
		{
			try
			{
				PieceAtlas.Bake(CharaUniqueID, tex, tribe, _peaceAtlasAddress);
			}
			// キャラアセットを作るときにサムネが取得できないのは仕方ないので無視しよう
			catch (System.Exception)
			{
			}
		}
		#endregion

		public void SetParent(Transform t)
		{
			gameObject.transform.parent = t;
		}

		public void SetTransform(Vector3 localPosition, Quaternion localRotation, Vector3 localScale, Transform parent)
		{
			gameObject.transform.parent = parent;
			gameObject.transform.localPosition = localPosition;
			gameObject.transform.localRotation = localRotation;
			gameObject.transform.localScale = localScale;
		}

		/// <summary>
		/// The first frame is applied immediately. BackWithTable then sets frm back to 0 and
		/// replays from frame 0, so the first frame is applied twice.
		/// </summary>
		public IEnumerator Back(SubstanceMode mode)
		{
			Object.Destroy(gameObject.GetComponent<Billboard>());
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localPosition = new Vector3(0, 0.12f, 0);
			frm = 0;
			AnimationWithTable(mode + "_back");
			if (_animTask != null)
				_animTask.Stop();

			return _animTask = Routine2.FromEnumerator(BackWithTable(mode));
		}


		private IEnumerator BackWithTable(SubstanceMode mode)
		{
			frm = 0;
			while (AnimationWithTable(mode + "_back"))
				yield return null;
			Sync(true);
		}

		/// <summary>
		/// The key is the mode's enum name plus "_back". Each frame is a flat list of three floats
		/// per vertex; for example, a 4-vertex quad needs 12 numbers, read as x, y, z in order.
		/// Returns false when there is no array for that key or frm has passed the last frame.
		/// </summary>
		private bool AnimationWithTable(string mode)
		{
			animset = animTable[mode].AsArray;
			if (animset == null)
				return false;
			vset = animset[frm++];
			if (vset == null)
				return false;

			int v = 0;
			for (int l = vertices_guide.Length, i = 0; i < l; i++)
			{
				vertices_guide[i] = new Vector3(vset[v++].AsFloat, vset[v++].AsFloat, vset[v++].AsFloat);
			}
			Sync(false);
			return true;
		}
	}
}
