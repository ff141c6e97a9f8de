/*
 * Builds and drives the opponent's half of the battle screen. A movie clip asset is split into
 * parts (background, boss art, menu button, name plates, HP bar, effects), and those parts are
 * re-parented onto this container. The rest of the battle code then changes them through
 * properties and routine-returning methods. The last constructed instance is kept in the static
 * Instance, and boss material ids loaded by DrawBoss are kept in a static list so that Destroy can
 * unload them at shutdown. Back-stage pieces live in backStagePieces and are added, looked up by
 * card or skill id, locked, cursed and removed here.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using pumpkin.geom;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public class EnemyUI : DisplayObjectContainer, IBattleUI
	{
		private static readonly float STAGE_WIDTH = 1024f;
		private static readonly float IMAGE_WIDTH = 1024f;
		private static readonly float IMAGE_HEIGHT = 256f;
		/// <summary>
		/// Height of the clip rectangle that DrawRect puts on the outer boss frame.
		/// </summary>
		private static readonly float DRAWABLE_IMAGE_HEIGHT = 250f;
		private static readonly float DEFAULT_Y = -97f;
		/// <summary>
		/// SCALE is 1024 / 820, about 1.249; BossDefaultSize uses it to size the boss art to about
		/// 1278.8 by 319.7.
		/// </summary>
		private static readonly float SCALE = STAGE_WIDTH / 820f;
		/// <summary>
		/// Static and untouched by Reset; it holds every boss asset id drawn by DrawBoss until
		/// DestroyBoss unloads them all and clears it.
		/// </summary>
		private static List<string> _bossAssetIds = new List<string> ();

		private List<IBackStagePiece> backStagePieces;
		private readonly MovieClip asset;
		private readonly MovieClip bossFrame_outer;
		private readonly MovieClip bossFrame_inner;
		private MovieClip bossName;
		private MovieClip bg;
		private MovieClip bgLower;
		private MovieClip bsPlaceHolder;
		private EnemyBackgroundEffect backstageBgEffect;
		private EnemyOverlayEffect overlayEffect;
		private EnemyOverlayEffect backstageOverlayEffect;
		private MovieClip giveupChild;
		private MovieClip stageName;
		private MovieClip bossName_bg;
		private MovieClip icon;
		/// <summary>
		/// Maps each piece created by AddBackStagePiece to its primary skill uqid; AddAuraDisplay
		/// searches it to find the piece that should show an aura.
		/// </summary>
		private readonly Dictionary<MovieClip, string> pieceToSkillUqId;
		private DisplayObject rangeGuide;
		/// <summary>
		/// X positions for the four slots, 74 apart; AddBackStagePiece indexes this by
		/// emptySlotIndex, so only 0 to 3 are valid and any other index makes the indexer throw.
		/// </summary>
		private readonly List<int> pieceX = new List<int> () { -466, -392, -318, -244 };
		/// <summary>
		/// Positions captured in the constructor for MenuBtn, bgLower and bossName_bg; the Position
		/// setter adds its offset to these, so repeated calls do not accumulate.
		/// </summary>
		private Dictionary<DisplayObject, UnityEngine.Vector2> defaultPos = new Dictionary<DisplayObject, UnityEngine.Vector2> ();

		internal EnemyUI()
		{
			// Instance is set before anything else, and RemoveBackStagePieceAll here only creates
			// the empty piece list because the field is still null.
			Instance = this;
			name = "EnemyUI";
			RemoveBackStagePieceAll ();
			asset = LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_ENEMY_UI, "enemyUI");
			// The order of the addChild calls below sets the stacking of the parts.
			addChild (asset);
			// Scales the whole container so the 1024-wide layout fills the screen width; for
			// example, a 2048-pixel-wide screen gives a scale of 2.
			float screenScale = UnityEngine.Screen.width / IMAGE_WIDTH;
			scaleX = scaleY = screenScale;

			bg = asset.getChildByName<MovieClip> ("bg");
			bg.width = bg.width + 2f;

			backstageBgEffect = EnemyBackgroundEffect.Create ();
			backstageBgEffect.name = "backstageBgEffect";
			addChild (backstageBgEffect);

			// Boss is moved out of the asset into two nested frames. The outer frame carries the
			// clip rectangle and DEFAULT_Y, and the inner one carries the BossPosition and
			// BossScale values. The -512 x offset centres the 1024-wide image on the frames'
			// origin.
			Boss = asset.getChildByName<MovieClip> ("bossMC");
			bossFrame_outer = new MovieClip ();
			bossFrame_outer.name = "bossFrame_outer";
			bossFrame_inner = new MovieClip ();
			bossFrame_inner.name = "bossFrame_inner";
			bossFrame_outer.addChild (bossFrame_inner);
			bossFrame_inner.addChild (Boss);
			Boss.x = -IMAGE_WIDTH / 2f;
			addChild (bossFrame_outer);

			bsPlaceHolder = asset.getChildByName<MovieClip> ("bsPlaceHolder");
			addChild (bsPlaceHolder);

			MenuBtn = asset.getChildByName<MovieClip> ("giveup");
			MenuBtn.mouseChildrenEnabled = false;
			addChild (MenuBtn);
			defaultPos.Add (MenuBtn, new UnityEngine.Vector2 (MenuBtn.x, MenuBtn.y));

			bgLower = asset.getChildByName<MovieClip> ("bgLower");
			addChild (bgLower);
			defaultPos.Add (bgLower, new UnityEngine.Vector2 (bgLower.x, bgLower.y));

			overlayEffect = EnemyOverlayEffect.Create ();
			overlayEffect.name = "overlayEffect";
			addChild (overlayEffect);

			backstageOverlayEffect = EnemyOverlayEffect.Create ();
			backstageOverlayEffect.name = "backstageOverlayEffect";
			addChild (backstageOverlayEffect);

			Hpbar = HpBar.Create ();
			Hpbar.name = "Hpbar";
			addChild (Hpbar);
			Hpbar.SetPosition (-503f, 130f);

			bossName_bg = asset.getChildByName<MovieClip> ("bossName");
			bossName_bg.gotoAndStop (1);
			addChild (bossName_bg);
			defaultPos.Add (bossName_bg, new UnityEngine.Vector2 (bossName_bg.x, bossName_bg.y));
			bossName = bossName_bg.getChildByName<MovieClip> ("tx");

			stageName = asset.getChildByName<MovieClip> ("stageName");
			addChild (stageName);

			icon = asset.getChildByName<MovieClip> ("enemyIcon");
			addChild (icon);

			Icon_status = SkillIcon_Status.Create ();
			Icon_status.y = 235f;
			addChild (Icon_status);

			// If no scene object named menuHitArea exists, MenuHitArea stays null.
			UnityEngine.GameObject hitAreaObject = UnityEngine.GameObject.Find ("menuHitArea");
			if (hitAreaObject != null)
			{
				MenuHitArea = hitAreaObject.GetComponent<TouchScript.Gestures.TapGesture> ();
			}

			StatusDisplays = new List<BackStageStatusDisplay> ();
			pieceToSkillUqId = new Dictionary<MovieClip, string> ();
			rangeGuide = asset.getChildByName ("rangeGuide");
			// Must run last, since the Env setter touches bg, bgLower, MenuBtn, bsPlaceHolder and
			// all three effects created above.
			Env = Common.Essentials.Env.HEAVEN;
		}
			
		// ------------- //
		//  Properties   //
		// ------------- //
		public static IBattleUI Instance { get; private set; }

		public static EnemyUI Create()
		{
			var screen = new EnemyUI();
			// Replaces the name set in the constructor, then puts the instance on the overlay
			// layer.
			screen.name = "enemyUI";
			UniSWFUtils.AddToDisplayList(screen, true, Layer.OVERLAY);
			return screen;
		}
		public IList<IBackStagePiece> BackStagePieces
		{
			// Callers get a read-only wrapper, so pieces can only be added or removed through the
			// methods below.
			get { return backStagePieces.AsReadOnly (); }
		}

		public MovieClip Boss { get; private set; }
		public MovieClip MenuBtn { get; private set; }
		public SkillIcon_Status Icon_status { get; private set; }
		public TouchScript.Gestures.TapGesture MenuHitArea { get; private set; }

		public HpBar Hpbar { get; private set; }

		private float _slide;
		public float Slide
		{
			get{ return _slide; }
			set
			{
				_slide = value;
				// Moves the whole container up in proportion to value and fades the boss out; with
				// scaleX 2 and value 0.5, y becomes -120 and Boss.alpha becomes 0.5. The HP bar is
				// then told to resync its damage display position.
				y = -120 * scaleX * value;
				Boss.alpha = 1 - value;
				if (Hpbar != null)
				{
					this.Hpbar.SyncTotalDmgDispPos ();
				}
			}
		}

		// ----------------------- //
		//  public methods : init  //
		// ----------------------- //
		// GameMode
		public Common.Essentials.GameMode Mode
		{
			// PVP shows frame 2 of the icon; every other mode shows frame 1.
			set{ icon.gotoAndStop(value == Common.Essentials.GameMode.PVP ? 2 : 1); }
		}
		// Random , Heaven , Hell
		public Common.Essentials.Env Env
		{
			set
			{
				// The enum's integer value is used directly as the frame number of each part.
				bg.gotoAndStop ((int)value);
				bgLower.gotoAndStop ((int)value);
				MenuBtn.gotoAndStop ((int)value);
				// The menu button's first child is fetched again after the frame change, since the
				// new frame may hold a different child, and it is reset to frame 1. EnableMenu and
				// DisableMenu later use this reference.
				giveupChild = MenuBtn.numChildren > 0 ? MenuBtn.getChildAt<MovieClip> (0) : null;
				if (giveupChild != null) giveupChild.gotoAndStop (1);
				overlayEffect.Env = value;
				backstageBgEffect.Env = value;
				backstageOverlayEffect.Env = value;
				if (bsPlaceHolder != null)
				{
					bsPlaceHolder.gotoAndStop ((int)value);
				}
			}
		}

		public UnityEngine.Vector2 BossPosition
		{
			set
			{
				bossFrame_inner.x = value.x;
				bossFrame_inner.y = value.y;
			}
		}
		public UnityEngine.Vector2 BossScale
		{
			set
			{
				bossFrame_inner.scaleX = value.x;
				bossFrame_inner.scaleY = value.y;
			}
		}
		public UnityEngine.Vector2 GuideRange
		{
			get
			{
				// Returns the range guide's position in global coordinates, or zero when the asset
				// has no child named rangeGuide.
				return (rangeGuide == null)
					? UnityEngine.Vector2.zero
					: this.localToGlobal (new UnityEngine.Vector2 (rangeGuide.x, rangeGuide.y));
			}
		}

		// ----------------------- //
		//  public methods : start //
		// ----------------------- //
		public IEnumerator ShowEffect(string frameLabel)
		{
			return Routine.Func(() =>
			{				
				Presentations.BattleUIParticle.Create (frameLabel, Common.Essentials.PlayerType.OPPONENT);
				this.overlayEffect.Show (frameLabel);
			});
		}
		public IEnumerator StartBlinkBS(Common.Essentials.BattleUIAction state)
		{
			// The label is the lower-case enum name; for example, DAMAGE_HEAVY becomes
			// damage_heavy.
			string frameLabel = state.ToString().ToLowerInvariant();
			// A heavy-damage blink is skipped while the back-stage background effect is playing
			// the hp25 or hp50 label, leaving that effect in place.
			if (state == Common.Essentials.BattleUIAction.DAMAGE_HEAVY
			 && (this.backstageBgEffect.PlayingName == Common.Essentials.BattleUIAction.HP25.ToString ().ToLower ()
			 || this.backstageBgEffect.PlayingName == Common.Essentials.BattleUIAction.HP50.ToString ().ToLower ()))
			{
				return Routine2.Empty ();
			}
			return Routine.Func(() =>
			{				
				this.backstageBgEffect.Show(frameLabel);
				this.backstageOverlayEffect.Show(frameLabel);
			});
		}
		public void StopBlinkBS()
		{
			this.backstageBgEffect.InitFrame ();
			this.backstageOverlayEffect.InitFrame ();
		}
		public void ResetEffect()
		{
			overlayEffect.InitFrame ();
		}

		public void DrawRect()
		{
			// Clips the outer boss frame to x -512 to 512 and y 0 to 250 in its own coordinates,
			// matching Boss's -512 offset.
			bossFrame_outer.clipRect = new UnityEngine.Rect (-IMAGE_WIDTH / 2f, 0, IMAGE_WIDTH, DRAWABLE_IMAGE_HEIGHT);
		}

		public UnityEngine.Vector2 Position
		{
			set
			{
				// The asset moves to value, while the parts lifted out of it are placed at their
				// captured default plus value; for example, a default of (10, 20) with value (5,
				// -3) gives (15, 17).
				asset.x = value.x;
				asset.y = value.y;
				defaultPos.ToList ().ForEach (kvp =>
				{
					DisplayObject displayObject = kvp.Key;
					var newPos = defaultPos [displayObject] + value;
					displayObject.x = newPos.x;
					displayObject.y = newPos.y;
				});
			}
		}

		public IEnumerator Die()
		{
			// The tween's value v is applied as an equal grey on all three colour channels of bg,
			// bgLower and MenuBtn, darkening them; Initialize sets them back to white.
			return Routine.Serial (
				Routine.Then (0.1f,
					Routine.Tween (Tween.Create (1, 0.5f, 1.5f, 0, Easing.easeInOutExpo).OnUpdate (v =>
					{
						bg.colorTransform = new UnityEngine.Color(v, v, v);
						bgLower.colorTransform = new UnityEngine.Color(v, v, v);
						MenuBtn.colorTransform = new UnityEngine.Color(v, v, v);
					}))));
		}
		//drawbossに直接かけるとだめなんだけど、サイズを再設定する。
		private void BossDefaultSize()
		{
			Boss.width = IMAGE_WIDTH * SCALE;
			Boss.height = IMAGE_HEIGHT * SCALE;
			// Also resets the outer frame to y -97 and makes the boss fully opaque again, undoing
			// the fade that Slide applies.
			bossFrame_outer.y = DEFAULT_Y;
			Boss.alpha = 1;
		}

		public void Initialize()
		{
			// Returns the boss size, overlay effect and colours to their starting state, undoing
			// Die's darkening.
			BossDefaultSize ();
			overlayEffect.InitFrame ();
			bg.colorTransform = new UnityEngine.Color(1f,1f,1f);
			asset.colorTransform = new UnityEngine.Color(1f,1f,1f);
			bgLower.colorTransform = new UnityEngine.Color(1f,1f,1f);
			MenuBtn.colorTransform = new UnityEngine.Color(1f,1f,1f);
		}
		public IEnumerator DrawBoss(string bossAssetId)
		{
			// Returns at once when the same id was the last one drawn; only the last recorded id
			// is compared.
			if (_bossAssetIds != null && _bossAssetIds.Count > 0 && _bossAssetIds.Last() == bossAssetId)
			{
				yield break;
			}
			// The id is recorded before loading so that DestroyBoss will unload it.
			_bossAssetIds.Add (bossAssetId);
			var request = AssetBundleUtils.LoadCharaMaterial (bossAssetId, "Boss");
			// Polls the load request once per frame until it stops waiting.
			while (request.keepWaiting) { yield return null; }
			var bossMat = request.GetMaterial ();
			// After the material is drawn, the boss is resized and the clip rectangle is
			// reapplied.
			UniSWFUtils.DrawMaterial (bossMat, Boss);
			BossDefaultSize ();
			DrawRect ();
			yield break;
		}
		public Common.Essentials.Tribe BossTribe
		{
			set
			{
				// The tribe's integer value picks the frame of the name plate.
				bossName_bg.gotoAndStop((int)value);
			}
		}
		public string StageName
		{
			set
			{
				// Any previous text is removed before the new shadowed text is added.
				stageName.removeAllChildren ();
				stageName.addChild (Common.Views.ReversidText.CreateShadowText (Common.Views.FontFace.MODEMIN, 34,
				     Common.Views.ReversidColor.WHITE, Common.Views.ReversidColor.BLACK, value,
				     pumpkin.text.TextFieldAlign.LEFT, 3, 1, 2));
			}
		}
		public string BossName
		{
			set
			{
				bossName.removeAllChildren ();
				// A space is appended to the name before it is rendered at size 28.
				bossName.addChild (Common.Views.ReversidText.CreateShadowText (Common.Views.FontFace.MODEMIN, 28,
					Common.Views.ReversidColor.WHITE, Common.Views.ReversidColor.BLACK, value + " ",
					pumpkin.text.TextFieldAlign.LEFT, 3, -1, 2));
			}
		}
		public void Reset()
		{
			// Clears pieces and status icons but leaves the boss, the static id list and the HP
			// bar as they are.
			RemoveBackStagePieceAll ();
			Icon_status.Clear ();
		}
		// アプリ終了時のみ呼ばれることを想定している
		public static void Destroy()
		{
			// Boss materials are unloaded even when no instance exists.
			DestroyBoss ();

			if (Instance == null)
			{
				return;
			}
			if (Instance.Hpbar != null)
			{
				Instance.Hpbar.Destroy ();
			}
			Instance = null;		// シングルトンなのでnullを入れておく
		}
		public static void DestroyHpBar()
		{
			// Unlike Destroy, this leaves Instance set.
			if (Instance != null && Instance.Hpbar != null)
			{
				Instance.Hpbar.Destroy ();
			} 
		}
		private static void DestroyBoss()
		{
			if (_bossAssetIds != null)
			{
				// Every recorded id is unloaded once per entry, then the list is emptied.
				_bossAssetIds.ForEach (bossAssetId =>
				{
					AssetBundleUtils.UnloadCharaMaterial(bossAssetId, "Boss");
				});
			}
			_bossAssetIds.Clear ();
		}

		public IEnumerator AddKeepProtection(Battles.Core.Skills.ISkill skill)
		{
			// The protection methods here pass straight through to the HP bar.
			return Hpbar.AddKeepProtection (skill);
		}
		public IEnumerator RemoveKeepProtection(Battles.Core.Skills.ISkill skill)
		{
			return Hpbar.RemoveKeepProtection (skill);
		}
		public IEnumerator RemoveDeadProtection()
		{
			return Hpbar.RemoveDeadProtection ();
		}
		public void ClearProtection()
		{
			Hpbar.ClearProtection ();
		}
		public IEnumerator AddProtectionEffect(Common.Essentials.ProtectionType type, bool isCounter)
		{
			return Hpbar.AddProtectionEffect (type, isCounter);
		}
		/// <summary>
		/// The enemy side shows no undead display; these routines finish at once.
		/// </summary>
		public IEnumerator AddUndeadEffect(Battles.Core.Skills.ISkill skill){ yield break; }
		public IEnumerator RemoveUndeadEffect (Battles.Core.Skills.ISkill skill){ yield break; }
		public IEnumerator RefreshUndeadEffect(){ yield break; }

		// メニューボタン有効/無効=====================================================================
		public void EnableMenu()
		{
			// Frame 1 of the give-up child goes with an enabled button and frame 2 with a disabled
			// one.
			if (this.giveupChild != null) this.giveupChild.gotoAndStop (1);
			this.MenuBtn.mouseEnabled = true;
		}
		public void DisableMenu()
		{
			if (this.giveupChild != null) this.giveupChild.gotoAndStop (2);
			this.MenuBtn.mouseEnabled = false;
		}

		// ここから下凍結
		public IEnumerator SetATKBonus (Dictionary<BackStageStatusDisplay, float> bonus, Battles.Core.ViewModels.ExpressionType type)
		{
			return Routine.Empty(); 
		}

		public IEnumerator SetATKBonusWithEffect (Dictionary<BackStageStatusDisplay, float> bonus, Battles.Core.ViewModels.ExpressionType type, Common.Essentials.BattleUIAction actionState)
		{
			return Routine.Empty(); 
		}

		public List<BackStageStatusDisplay> StatusDisplays { get; private set; }

		// ----------------------------------------------------------------------- //
		//  public methods : display eenmy back stage
		// ----------------------------------------------------------------------- //
		public IBackStagePiece GetBackStagePieceByUqID (string uqid)
		{
			// Returns the first piece whose card uqid matches, or null.
			return this.backStagePieces.FirstOrDefault (p => p.CardUqId == uqid);
		}

		public IBackStagePiece GetBackStagePieceBySkillUqId (string skillUqId)
		{
			// The composite postfix is trimmed first, and the result is compared with each piece's
			// primary skill uqid.
			string targetUqId = Battles.Core.Skills.SkillUtils.TrimCompositeSkillUqIDPostfix (skillUqId);
			return this.backStagePieces.FirstOrDefault (
				bs => bs.SkillUqId_Primary == targetUqId); 
		}

		public IBackStagePiece AddBackStagePiece(Common.Essentials.Region region, string assetID, string voiceID, string uqid, Common.Essentials.Tribe tribe, bool isLeader, bool isHelper, int lv, string skillID_primary, int skillLv_primary, int skillLvMax_primary, string skillUqId_primary, string skillID_secondary, int skillLv_secondary, int skillLvMax_secondary, int atk, float buffBonus, float debuffBonus, int emptySlotIndex)
		{
			var bsPiece = new EnemyUIBsPiece (
				              LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_ENEMY_UI, "enemyUI_piece"),
				              region, uqid, skillUqId_primary);
			this.backStagePieces.Add (bsPiece);
			bsPiece.name = uqid;
			// The piece is also recorded against its primary skill uqid for AddAuraDisplay; each
			// piece here is a new key, so Add does not meet a duplicate.
			this.pieceToSkillUqId.Add (bsPiece, skillUqId_primary);
			// スキルの置き場所は元に戻ったのでいじらない（重ならないように対処した）
			bsPiece.x = (float)this.pieceX [emptySlotIndex];
			bsPiece.y = 89;
			// The piece starts at scale 0 with its aura hidden.
			bsPiece.scaleX = bsPiece.scaleY = 0f;
			addChild (bsPiece);
			bsPiece.HideAura();
			return bsPiece;
		}
		public IEnumerator ShowPieceByCardUqId(string cardUqId, bool reqPopupAnim, float delay, bool withSE, bool withRichVoice)
		{
			IBackStagePiece piece = this.GetBackStagePieceByUqID(cardUqId);		// この時点で始動しないこと、Job(エクステンション)の衝突を避けるため
			return this.ShowPiece (piece, reqPopupAnim, delay, withSE, withRichVoice);
		}
		public IEnumerator ShowPiece(IBackStagePiece piece, bool reqPopupAnim, float delay, bool withSE, bool withVoice = true)
		{
			// The delay is used only when the popup animation is requested; otherwise the piece is
			// shown with delay 0.
			return piece.Show(reqPopupAnim ? delay : 0, reqPopupAnim, withSE);
		}

		// Enemyの裏画面バトラーすべてを表示する
		//   BaseObjectのShow : 終了通知はBaseObjectのPopupコールバックで検知されている -> 0.27秒ごとにコルーチンを起動し開始している
		public IEnumerator ShowAllPieces(bool reqPopupAnim, bool withSE, bool withVoice = true)
		{
			// 各 BackStage.Show() を呼び出した時点で表示が始まっているので -> Lazy で囲っておいて後で走らせる
			return Routine2.Lazy (() =>
				Routine2.Parallel (this.backStagePieces.Select
				                   ((piece, i) => this.ShowPiece (piece, reqPopupAnim, i * 0.27f, withSE, withVoice)))
			);
		}
		public void RemoveBackStagePieceAll()
		{
			// The first call, from the constructor, only creates the list.
			if (this.backStagePieces == null)
			{
				this.backStagePieces = new List<IBackStagePiece>(4);
				return;
			}
			// Pieces are removed by iterating a copy because RemoveBackStagePiece changes
			// backStagePieces while the loop runs; the list is then replaced with a new one.
			var temp = new List<IBackStagePiece> (this.backStagePieces);
			temp.ForEach(p => RemoveBackStagePiece (p.CardUqId));
			this.backStagePieces = new List<IBackStagePiece> (4);
		}
		public void RemoveBackStagePiece(string uqid)
		{
			// An unknown uqid does nothing; otherwise the piece leaves the list and is destroyed.
			var piece = this.backStagePieces.FirstOrDefault (p => p.CardUqId == uqid);
			if (piece == null)
			{
				return;
			}
			this.backStagePieces.Remove (piece);
			piece.Destroy ();
		}
		// BsAuraを登録
		public IEnumerator AddAuraDisplay (string auraID, string auraUqId)
		{
			string id = auraUqId;
			// Searches the container's children of type EnemyUIBsPiece for the one whose recorded
			// primary skill uqid equals auraUqId; if none matches, nothing changes.
			DisplayObject targetPice = UniSWFUtils.getAllChildren<EnemyUIBsPiece> (this)
				.FirstOrDefault (mc => mc != null && this.pieceToSkillUqId.ContainsKey (mc) && this.pieceToSkillUqId [mc] == id);
			if (targetPice == null)
			{
				return Routine.Empty ();
			}
 			var piece = (EnemyUIBsPiece)targetPice;
			piece.ShowAura();
			return Routine.Empty ();
		}

		public void HideAuraDisplayAll()
		{
		}

		/// <summary>MainUI用
		/// BackStagePieces の指定したカードUqId以外をEffect（平たくいうとステンドグラスにする）
		/// </summary>
		/// <param name="uqid">Uqid.</param>
		/// <param name="useIcon">If set to <c>true</c> use icon.</param>
		public IBackStagePiece LockPiecesExcept(string uqid, bool useIcon = true)
		{
			// Every piece except the match is locked, and the match is unlocked and returned, or
			// null is returned if none matches. When several pieces share the uqid, the last one
			// is returned.
			IBackStagePiece targetPiece = null;
			this.backStagePieces.ForEach (p =>
			{
				if (p.CardUqId != uqid)
				{
					p.Lock (useIcon);
				} else
				{
					targetPiece = p;
					p.UnLock ();
				}
			});
			return targetPiece;
		}

		/// <summary>MainUI用
		/// BackStagePieces の指定したカードUqId以外の Effect をすべて解除
		/// </summary>
		public void UnLockPieces()
		{
			this.backStagePieces.ForEach (p => { p.UnLock (); });
		}

		public IEnumerator UpdateConfuseEffect (List<string> confusedUqId)
		{
			// Each piece whose card uqid is in the list gets its confuse routine, and every other
			// piece gets ClearConfusion wrapped as a routine; all of them run in parallel.
			return Routine2.Parallel (this.backStagePieces.Select (bs =>
				confusedUqId.Any (uqid => uqid == bs.CardUqId) ? bs.Confuse () : Routine2.Func (bs.ClearConfusion)));
		}

		public void HideConfuseEffect ()
		{
			this.backStagePieces.ForEach (bs => bs.ClearConfusion ());
		}

		public IEnumerator CurseEffect (string targetUqId, int curseDamage, int curseAmount)
		{
			// The target id NullSkillDef produces no effect, as does an id with no matching piece.
			if (targetUqId == "NullSkillDef")
			{
				return Routine2.Empty ();
			}
			IBackStagePiece target = this.GetBackStagePieceByUqID (targetUqId);
			if (target == null)
			{
				return Routine2.Empty ();
			}
			return target.Curse (curseDamage, curseAmount);
		}

		public IEnumerator ShiftCurseEffect (string targetUqId, int shiftCurseAmount)
		{
			IBackStagePiece target = this.GetBackStagePieceByUqID (targetUqId);
			if (target == null)
			{
				return Routine2.Empty ();
			}
			// The new amount is the current amount minus the shift, with no damage; for example, a
			// current amount of 5 and a shift of 2 gives Curse(0, 3).
			return target.Curse (0, target.CurseDisplay.CurrentCurseAmount - shiftCurseAmount);
		}

		// Exploding版で使う想定
		public IEnumerator Win()
		{
			// Yields a single frame and does nothing else; Lose does the same.
			yield return null;
		}
		public IEnumerator Lose()
		{
			yield return null;
		}
	}
}
