#region Description
// - GamePiece.cs
#endregion

using JetBrains.Annotations;
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;
using DisplayObject = pumpkin.display.DisplayObject;
using Easing = EvdeMex.App.ReversiD.Utils.Easing;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	/// <summary>
	/// ゲームピースのためのユーティリティ
	/// </summary>
	public class GamePiece : MonoBehaviour, ICanPrevent, IResetable, ICameraMoveListenr
	{
		/// <summary>
		/// Not read anywhere in this class; other classes can use it through the public static
		/// field.
		/// </summary>
		public static readonly float PositionY = 1.2f;

		/// <summary>
		/// Found in Awake as the child "PieceBody". Its local rotation shows which side is up. Lose
		/// deactivates it and Reset turns it back on.
		/// </summary>
		public GameObject Body { get; private set; }
		/// <summary>
		/// Stays null until a RegisterChara call builds it. Its concrete type depends on the
		/// overload used: GamePieceThumbnail for the player-piece overload and SummonThumbnail for
		/// the material overload. BuildTumbnail replaces it when the type does not match.
		/// </summary>
		[CanBeNull] public IGamePieceThumbnail Thumb { get; private set; }
		private GameObject Icon;
		private GameObject AvoidMark;
		public ParticleSystem Piece_flare { get; private set; }

		/// <summary>
		/// The character texture, kept so that the IsSecret setter can put it back after showing
		/// the question-mark texture.
		/// </summary>
		private Texture2D thumbTx;
		public Tribe Tribe { get; private set; }
		private SkillIconLv skillIcon;
		private bool isSecret;
		/// <summary>
		/// Guards Prevent and UnPrevent, so each one only does work when the state actually
		/// changes.
		/// </summary>
		private bool IsPrevent;
		public string AssetId { get; private set; }
		public string CardUqId { get; private set; }
		public string VoiceId { get; private set; }
		public bool HasRichVoice { get; private set; }
		public bool IsLock
		{
			get { return false; }
		}
		/// <summary>
		/// While set, ActivateSkillIcon and RecoverySkillIcon do nothing.
		/// </summary>
		private bool isTrapPiece;
		/// <summary>
		/// Handle to the running FrareTask routine, so that HideFrare and HideFrareImmidiate can
		/// stop it.
		/// </summary>
		private Routine2 flarePlay;
		/// <summary>
		/// Stays UNKNOWN after Reset until the Region setter gives it a side.
		/// </summary>
		private Region region;

		#region Awake
		/// <summary>
		/// Transform.Find returns null for a missing child, so each named child must exist or these
		/// lines throw. Registering with CameraWork makes OnMoveCamera run when the camera moves.
		/// </summary>
		public virtual void Awake()
		{
			Body = gameObject.transform.Find("PieceBody").gameObject;
			Piece_flare = transform.Find("Piece_flare").GetComponent<ParticleSystem>();
			Icon = transform.Find("Icon").gameObject;
			
			if (CameraWork.Instance != null)
				CameraWork.Instance.AddListener(this);
		}
		#endregion
		#region OnDestroy
		/// <summary>
		/// Releases the thumbnail, the skill icon and the avoid mark before destroying this object
		/// and its flare. It then unregisters from CameraWork so the camera no longer calls back
		/// into a destroyed piece.
		/// </summary>
		private void OnDestroy()
		{
			DisposeCharaThumb();
			StopBlinkSkillIcon();
			DestroySkillIcon();
			DisposeAvoidMark();
			Destroy(gameObject);
			if (Piece_flare != null && Piece_flare.gameObject != null)
			{
				Destroy(Piece_flare.gameObject);
			}
			if (CameraWork.Instance != null)
				CameraWork.Instance.RemoveListener(this);
		}
		#endregion
		

		#region Reset
		/// <summary>
		/// Puts a pooled piece back into a blank state and deactivates it. Body and Icon are
		/// re-enabled so that a later Region assignment, which calls SetActive(true), shows them
		/// again after Lose hid Body. The thumbnail is only reset, not destroyed, so the next
		/// BuildTumbnail of the same type can reuse it.
		/// </summary>
		public void Reset()
		{
			AssetId = null;
			CardUqId = null;
			VoiceId = null;
			isSecret = false;
			IsPrevent = false;
			isTrapPiece = false;
			Tribe = Tribe.UNKNOWN;
			region = Region.UNKNOWN;

			RemoveVoice();
			gameObject.SetActive(false);
			Body.SetActive(true);
			Icon.SetActive(true);
			DisposeAvoidMark();
			thumbTx = null;
			
			if (Thumb != null)
				Thumb.Reset();
			
			DestroySkillIcon();
			
			// ピースの煙もとりあえずはじいとく
			HideFrareImmidiate();
			RemoveInteraction();
		}

		/// <param name="uqid">Uqid of the character who is going to own this</param>
		public void AttachInteraction(string uqid)
		{
			// Safe to call repeatedly: if the component already exists, the uqid registered first
			// stays and the new one is ignored.
			var existing = gameObject.GetComponent<PieceOnBoardInteraction>();
			if (existing != null)
				return;
			var interaction = gameObject.AddComponent<PieceOnBoardInteraction>();
			interaction.RegisterInteraction(uqid);
		}

		/// <summary>
		/// Unity's Destroy takes effect at the end of the frame. Until then GetComponent can still
		/// find this component, so an AttachInteraction call in the same frame returns early.
		/// </summary>
		private void RemoveInteraction()
		{
			var interaction = gameObject.GetComponent<PieceOnBoardInteraction>();
			if (interaction == null)
				return;
			Destroy(interaction);
		}
		#endregion
		
		public override string ToString()
		{
			return $"GamePiece[{gameObject.name}]{region}";
		}

		public void ReturnToPool()
		{
			BattleObjectPool.PiecePool.Return(this);
		}

		#region BuildChara
		/// <summary>
		/// Nothing runs until the caller iterates the result. The thumbnail is built first, which
		/// may wait on an asset bundle; only then are the name, the skill icon and the identity
		/// fields set. The object name gains "_" plus cardUqId on every call.
		/// </summary>
		public IEnumerator RegisterChara(string assetId, string cardUqId, bool isPlayersPiece, Tribe tribe, string skillID, int skillLv,bool hasRichVoice,string voiceId)
		{
			return Routine.Serial(
				// build Thumbnail object
				BuildTumbnail(assetId, cardUqId, isPlayersPiece),
				Routine.Func(() =>
				{
					// build skillIcon
					gameObject.name = gameObject.name + "_" + cardUqId;

					BuildSkillIcon(skillID, skillLv);

					CardUqId = cardUqId;
					Tribe = tribe;
					AssetId = assetId;
					VoiceId = voiceId;
					HasRichVoice = hasRichVoice;
				})
				);
		}

		/// <summary>
		/// Summon variant: builds a SummonThumbnail from the given material and, unlike the other
		/// overload, activates the skill icon right away.
		/// </summary>
		public IEnumerator RegisterChara(Material material, string assetId, string cardUqId, Tribe tribe, string skillID, int skillLv, bool hasRichVoice, string voiceId = null)
		{
			return Routine.Serial(
				// build Thumbnail object
				BuildTumbnail(assetId, tribe, material),
				Routine.Func(() =>
				{
					// build skillIcon
					gameObject.name = gameObject.name + "_" + cardUqId;

					BuildSkillIcon(skillID, skillLv);
					ActivateSkillIcon();

					CardUqId = cardUqId;
					Tribe = tribe;
					AssetId = assetId;
					VoiceId = voiceId;
					HasRichVoice = hasRichVoice;
				})
				);
		}

		/// <summary>
		/// Reuses a thumbnail that is already a GamePieceThumbnail and rebuilds any other kind. In
		/// first-play mode it skips the texture load, so thumbTx stays null.
		/// </summary>
		private IEnumerator BuildTumbnail(string assetId, string charaUqId, bool isPlayersPiece)
		{
			if ((Thumb == null) || !(Thumb is GamePieceThumbnail))
			{
				DisposeCharaThumb();
				var piece = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.CharaThumb);
				Thumb = new GamePieceThumbnail(piece);
				Thumb.SetParent(transform);
			}
			Thumb.Initialize(assetId, charaUqId, isPlayersPiece);

			// チュートリアルでキャラサムネイルリソースが読みこまれてないなどのエラーが発生したため先に進める
			if (ApplicationSettings.IsGameModeFirstPlay)
				yield break;
			var request = AssetBundleUtils.LoadChara(assetId, "Piece");
			// Polls the asset request once per frame until it finishes.
			while (request.keepWaiting)
				yield return null;
			thumbTx = request.GetAsset<Texture2D>();
		}

		private IEnumerator BuildTumbnail(string charaID, Tribe tribe, Material mat)
		{
			if ((Thumb == null) || !(Thumb is SummonThumbnail))
			{
				DisposeCharaThumb();
				var piece = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.CharaThumb);
				Thumb = new SummonThumbnail(piece);
				Thumb.SetParent(transform);
			}

			Thumb.Initialize(charaID, tribe, mat);
			// The texture comes from the thumbnail's shared material. The cast with "as" leaves
			// thumbTx null if the main texture is not a Texture2D.
			thumbTx = Thumb.gameObject.GetComponent<MeshRenderer>().sharedMaterial.mainTexture as Texture2D;
			yield break;
		}

		#endregion
		public void SyncAtlasToThumb()
		{
			if (Thumb == null)
				return;
			Thumb.Sync(true);
		}

		/// <summary>
		/// Thumb must be non-null. The hide happens on the first iteration, followed by a one-frame
		/// wait.
		/// </summary>
		public IEnumerator GoneCharaThumb()
		{
			Thumb.Hide();
			yield return null;
		}

		public IEnumerator BackCharaThumb(SubstanceMode mode)
		{
			// Thumb is read inside the lambda, so the thumbnail that runs Back is whichever one is
			// present when the lambda executes.
			return Routine2.Lazy(() => Thumb.Back(mode));
		}


		#region DestroyChara
		private void DisposeCharaThumb()
		{
			if (Thumb != null)
				Thumb.Destroy();
			Thumb = null;
			thumbTx = null;
		}
		#endregion

		public bool IsSecret
		{
			get { return isSecret; }
			// Setting the same value again is a no-op. True shows the question texture with
			// Tribe.UNKNOWN; false restores thumbTx and the stored Tribe. Thumb must exist
			// whenever the value changes.
			private set
			{
				if (isSecret == value) return;
				isSecret = value;
				Thumb.SetTexture((value) ?
					BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.question) : thumbTx, (value) ? Tribe.UNKNOWN : Tribe);
			}
		}

		/// <summary>
		/// A trap piece stays secret unless combo icons are visible. Example: isTrap=true,
		/// comboIconVisiblity=false gives IsSecret=true and a deactivated icon. isTrap=false clears
		/// both flags, so ActivateSkillIcon passes its guards. isTrapPiece is assigned first so
		/// those guards see the new value.
		/// </summary>
		public void SetTrapStatus(bool isTrap, bool comboIconVisiblity)
		{
			isTrapPiece = isTrap;
			IsSecret = isTrap && !comboIconVisiblity;
			if (isTrap) DeActivateSkillIcon();
			else ActivateSkillIcon();
		}

		#region Prevent Chara
		/// <summary>
		/// Places the mark at local height 0.121, the same height where ShowAvoidEffect ends its
		/// drop. It is turned 90 degrees about X and put on layer 14, the layer thumbnails use.
		/// </summary>
		private void BuildAvoidMark()
		{
			AvoidMark = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.AvoidMark);
			AvoidMark.name = "AvoidMark";
			AvoidMark.transform.parent = transform;
			AvoidMark.transform.localPosition = new Vector3(0, 0.121f, 0);
			AvoidMark.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
			AvoidMark.transform.localScale = new Vector3(2, 2, 2);
			AvoidMark.gameObject.layer = 14;
			AvoidMark.GetComponent<Renderer>().material.mainTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.void_mini);
		}

		/// <summary>
		/// Builds the mark on first use. HideAvoidMark only disables the renderer, so the object is
		/// kept for the next show.
		/// </summary>
		private void ShowAvoidMark()
		{
			if (AvoidMark == null)
				BuildAvoidMark();
			AvoidMark.GetComponent<Renderer>().enabled = true;
		}

		private void HideAvoidMark()
		{
			if (AvoidMark == null)
				return;
			AvoidMark.GetComponent<Renderer>().enabled = false;
		}

		private void DisposeAvoidMark()
		{
			Destroy(AvoidMark);
			AvoidMark = null;
		}

		/// <summary>
		/// Not an iterator, so the temporary quad is created as soon as this is called, before the
		/// routine runs. Over 0.7 seconds it drops from y=0.5 to 0.121 while "_Transparent" goes
		/// from 1 to 0. The quad is then destroyed; its Hide returns early because the quad was
		/// never initialized.
		/// </summary>
		private IEnumerator ShowAvoidEffect()
		{
			var avoidGo = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.CharaThumb);
			var thumb = new GamePieceThumbnail(avoidGo);
			thumb.SetTransform(new Vector3(0, 0.5f, 0), Quaternion.identity, new Vector3(2, 2, 2), transform);
			thumb.gameObject.layer = 14;
			avoidGo.GetComponent<Renderer>().material.mainTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.void_effect);

			return Routine2.Serial(
				Routine2.Parallel(
					Tween.Create(0.5f, 0.121f, 0.7f, 0, Easing.easeOutExpo)
						.OnUpdate((v) =>
						{
							avoidGo.transform.localPosition = new Vector3(0, v, 0);
						})
						.ToRoutine(),
					Tween.Create(1, 0, 0.7f, 0, Easing.easeInOutExpo)
						.OnUpdate((v) =>
						{
							avoidGo.GetComponent<Renderer>().material.SetFloat("_Transparent", v);
						})
						.ToRoutine()
					),
				Routine2.Func(thumb.Destroy)
				);
		}

		/// <summary>
		/// Skill types NONE, DEBUFF and POISON get no icon.
		/// </summary>
		private void BuildSkillIcon(string skillID, int lv)
		{
			var type = CommonDefinition.SkillIdToSkillType(skillID);
			if (type == SkillType.NONE)
				return;

			if (type == SkillType.DEBUFF)
				return;

			if (type == SkillType.POISON)
				return;

			skillIcon = SkillIconLv.Create(Icon, skillID, lv);
		}

		public void RecoverySkillIcon()
		{
			if (skillIcon == null)
				return;
			if (isSecret)
				return;
			if (isTrapPiece)
				return;
			skillIcon.Recovery();
		}

		public void ActivateSkillIcon()
		{
			if (skillIcon == null)
				return;
			if (isSecret)
				return;
			if (isTrapPiece)
				return;
			skillIcon.Activate();
		}

		private void DeActivateSkillIcon()
		{
			if (skillIcon == null)
				return;
			skillIcon.DeActivate();
		}

		/// <summary>
		/// Blinking is stopped before the icon is destroyed.
		/// </summary>
		public void DestroySkillIcon()
		{
			StopBlinkSkillIcon();
			if (skillIcon == null)
				return;

			skillIcon.Destroy();
			skillIcon = null;
		}

		public void StartBlinkSkillIcon()
		{
			if (skillIcon == null)
				return;
			// Scale swings between 0.9 and 1.4 times the initial scale. Alpha is the scale value
			// doubled and clamped to 0..1, so it stays fully opaque whenever the value is 0.5 or
			// more.
			Blink.StartBlink(skillIcon, 1f, skillIcon.InitialScale * 0.9f, skillIcon.InitialScale * 1.4f, (DisplayObject disp, float v) =>
			{
				disp.scaleX = disp.scaleY = v;
				disp.alpha = Mathf.Clamp01(v * 2);
			}, BlinkType.SOFT);
		}

		public void StopBlinkSkillIcon()
		{
			if (skillIcon == null)
				return;

			Blink.StopBlink(skillIcon);
			skillIcon.ResetScale();
		}

		public void AdjustSkillIconPos()
		{
			if (skillIcon == null)
				return;
			if (!skillIcon.IsActive) return;
			skillIcon.AdjustPosition();
		}

		public void OnMoveCamera()
		{
			AdjustSkillIconPos();
		}

		/// <summary>
		/// The parallel routine starts empty and is filled inside the Func. This way Show is only
		/// requested after the new "AVOID" icon exists, and the Serial then runs that show. Any
		/// existing skill icon is replaced.
		/// </summary>
		public IEnumerator EternalPrevent()
		{
			var parallel = Routine2.Parallel();
			
			return Routine2.Serial(
				Routine2.Func(() =>
				{
					DestroySkillIcon();
					skillIcon = SkillIconLv.Create(Icon, "AVOID", 0);
					skillIcon.Activate();
					parallel.Add(skillIcon.Show());
				}),
				parallel);
		}

		public IEnumerator Prevent()
		{
			// The flag changes at call time, not when the returned routine runs. A second call
			// before the effect finishes gets an empty routine.
			if (IsPrevent) return Routine2.Empty();
			IsPrevent = true;

			return Routine2.Serial(
				ShowAvoidEffect(),
				Routine2.Func(ShowAvoidMark)
				);
		}

		public IEnumerator UnPrevent()
		{
			if (!IsPrevent) return Routine2.Empty();
			IsPrevent = false;

			return Routine2.Parallel(
				Routine2.Func(HideAvoidMark)
				);
		}

		public void Lock(bool useIcon = true)
		{
		}

		public void UnLock()
		{
		}

		#endregion

		public IEnumerator ShowFrare()
		{
			HideFrare();
			// The routine is stored in flarePlay so that the hide methods can stop it.
			return flarePlay = Routine2.FromEnumerator(FrareTask());
		}

		/// <summary>
		/// Plays the flare until 0.5 seconds in, then pauses it so it holds that frame.
		/// </summary>
		public IEnumerator FrareTask()
		{
			Piece_flare.Play();

			while (Piece_flare.time < 0.5f)
			{
				yield return null;
			}
			Piece_flare.Pause();
		}

		/// <summary>
		/// Stops any running show routine, then resumes the flare from where it paused. Once it
		/// reaches its full duration it is stopped and rewound to 0.
		/// </summary>
		public IEnumerator HideFrare()
		{
			if (flarePlay != null)
				flarePlay.Stop();
			flarePlay = null;

			Piece_flare.Play();
			var flare_main = Piece_flare.main;
			while (Piece_flare.time < flare_main.duration)
			{
				yield return null;
			}
			Piece_flare.Stop();
			Piece_flare.time = 0;
		}

		private void HideFrareImmidiate()
		{
			if (flarePlay != null)
				flarePlay.Stop();
			flarePlay = null;

			Piece_flare.Stop();
			Piece_flare.time = 0;
		}

		internal Region Region
		{
			get { return region; }
			set
			{
				// UNKNOWN is ignored, so this setter cannot clear the side. Any other value
				// applies the side's rotation and re-activates the object that Reset deactivated.
				if (value == Region.UNKNOWN) return;
				region = value;
				SetBlackOrWhiteByRegion();
				gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Resets the root rotation. WHITE turns Body 180 degrees about Z; BLACK restores identity.
		/// </summary>
		private void SetBlackOrWhiteByRegion()
		{
			transform.localRotation = Quaternion.Euler(Vector3.zero);
			switch (region)
			{
				case Region.WHITE:
					Body.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -180));
					break;
				case Region.BLACK:
					Body.transform.localRotation = Quaternion.Euler(Vector3.zero);
					break;
			}
		}

		/// <summary>
		/// SetBlackOrWhiteByRegion runs before the field is updated, so Body starts on the old side
		/// while the root faces along direction. The field is assigned at the end, immediately,
		/// while the flip animation is still running. The captured piece loses its thumbnail state,
		/// skill icon and tribe; after the animation, the root rotation is reset and IsSecret is
		/// cleared.
		/// </summary>
		public void Flip(Region region, Vector3 direction)
		{
			if (Thumb != null) Thumb.Reset();

			SetBlackOrWhiteByRegion();
			var angle = MathUtils.AngleVec2(direction, Vector3.right);
			transform.localRotation = Quaternion.Euler(new Vector3(0f, angle, 0f));
			UnityUtils.StartCoroutine(
				Routine2.Serial(
					GamePieceBehaviour.Flip(this),
					Routine2.Func(() =>
					{
						transform.localRotation = Quaternion.Euler(Vector3.zero);
						IsSecret = false;
					})));

			if (AvoidMark != null)
			{
				AvoidMark.SetActive(false);
				AvoidMark.GetComponent<Renderer>().enabled = false;
			}

			DestroySkillIcon();
			Tribe = Tribe.UNKNOWN;
			this.region = region;
		}

		public void Win()
		{
			// Only pieces that carry a character, that is a non-empty AssetId, spawn the star
			// particle at the piece's screen position.
			if (string.IsNullOrEmpty(AssetId)) return;
			ParticleManager.Instance.CreateBasicParticle_On_OVLPCam(BattleBasicParticle.STAR2, UnityUtils.WorldToScreen(transform.position), 3f);
		}

		/// <summary>
		/// Hides the thumbnail and Body, clears IsSecret and destroys the skill icon.
		/// </summary>
		public void Lose()
		{
			// player miss send play prticles
			ParticleManager.Instance.CreateBasicParticle_On_OVLPCam(BattleBasicParticle.SMOKE, UnityUtils.WorldToScreen(transform.position), 3f);
			if (Thumb != null) Thumb.Hide();
			if (isSecret) IsSecret = false;
			Body.SetActive(false);
			DestroySkillIcon();
		}

		public void RemoveVoice()
		{
			HasRichVoice = false;
		}
	}
}
