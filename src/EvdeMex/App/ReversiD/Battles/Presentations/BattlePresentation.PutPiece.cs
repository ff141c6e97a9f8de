/*
 * Builds the coroutine sequences that present a piece being placed in a battle. These cover
 * binding the pooled piece and character to the board, an optional last-shot voice, the placement
 * animation, tribe and special-cell bonuses, the camera zoom, the character's appearance and the
 * attack display. Most public methods return an IEnumerator assembled from Routine2 combinators
 * for a caller to run. State passes between them through IPresentationVisitor: PutPiece_Begin
 * stores Piece and Chara, which PutPiece_End, Substance, HideParticles and the trap methods read
 * later. ShowATKDisp stores ATKDisp there for reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public static partial class BattlePresentation
	{
		// Public Methods

		public static IEnumerator PutPiece_Begin(ModelVisitor mVisitor, IPresentationVisitor visitor, IBattleCard card)
		{
			// Piece and chara come from one pool entry, looked up by the battle's wave id and the
			// card's unique id.
			var assets = BattleWarmup.RetrieveCharaAssetPool(mVisitor.Battle.WaveID, card.UqId);
			var piece = assets.Piece;
			var chara = assets.Chara;

			// これで2Dの画像の設定もされているということ
			visitor.Piece = piece;
			visitor.Chara = chara;
			CameraWork.Instance.RegisterLayoutObj(chara);
			// The same chara instance is shared by the visitor, the camera layout and the board
			// cell at the visitor's location.
			GameBoardView.Instance.GetCellByLocation(visitor.Location).Chara = chara;

			// The lambda hands the LastShootVoice call to Routine2.Lazy instead of making it here.
			// The voice ids come from the card argument, while LastShootVoice checks HasRichVoice
			// on mVisitor.Card.
			return Routine2.Lazy(() => LastShootVoice(mVisitor, visitor, card.Id, card.CharacterVoice));
		}

		public static void CreateCharaDetail(
			GamePiece piece,
			IBattleCard card,
			string detailID,
			SummonsRegistory summonsRegistory)
		{
			var primary = card.Skill_Primary;
			var secondary = card.Skill_Secondary;
			try
			{
				// Any exception from either call is caught and ignored, so the method always
				// returns normally; if AttachInteraction throws, Register is never reached.
				piece.AttachInteraction(detailID);
				// For a null skill, its type, id, level and max level arrive as default values
				// through ValueOrDefault, and its description as an empty string.
				CharaDetailPresentation.Register(
					detailID,
					card.Name_JP, card.CardType, card.Tribe,
					ValueOrDefault(primary, s => s.Type), ValueOrDefault(primary, s => s.Id), ValueOrDefault(primary, s => s.Level), ValueOrDefault(primary, s => s.MaxLevel), primary != null ? SkillDescription.GenerateCompText(primary) : string.Empty,
					ValueOrDefault(secondary, s => s.Type), ValueOrDefault(secondary, s => s.Id), ValueOrDefault(secondary, s => s.Level), ValueOrDefault(secondary, s => s.MaxLevel), secondary != null ? SkillDescription.GenerateCompText(secondary) : string.Empty,
					summonsRegistory);
			}
			catch (Exception)
			{
			}
		}

		private static TResult ValueOrDefault<TSource, TResult>(TSource source, Func<TSource, TResult> selector) where TSource : class
		{
			// A null source skips the selector, so a missing secondary skill with s => s.Level
			// yields the default of that property's type.
			return source != null ? selector(source) : default(TResult);
		}

		private static IEnumerator LastShootVoice(ModelVisitor mVisitor, IPresentationVisitor visitor, string charaId, string voiceId)
		{
			// Three early exits give an empty routine: no rich voice, PvP mode, or an opponent
			// deck still above zero HP. For example, opponent HP 1 plays nothing and HP 0 plays
			// the voice.
			if (!mVisitor.Card.HasRichVoice)
			{
				return Routine2.Empty();
			}

			if (ApplicationSettings.IsGameModePvP)
			{
				return Routine2.Empty();
			}

			if (mVisitor.Deck_opponent.CurrentHP > 0)
			{
				return Routine2.Empty();
			}

			// The flag is set before the sound. In first-play mode, character id "g809b" plays its
			// onBoard audio event in place of the lastShoot battle voice.
			return Routine2.Serial(
				Routine2.Func(() =>
				{
					visitor.HasLastShooting = true;
				}),
				ApplicationSettings.IsGameModeFirstPlay && charaId == "g809b"
					? Routine2.Func(() =>
					{
						AudioManager.PlayAudioEvent("g809b_onBoard");
					})
					: Routine2.Func(() =>
					{
						AudioUtils.PlayBattleVoice(voiceId, "lastShoot");
					}));
		}

		public static IEnumerator PutPiece_End(IPresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill)
		{
			// The backstage UI of the side whose turn it is gets its pieces unlocked, in parallel
			// with the whole placement chain.
			var bs = mVisitor.IsPlayersTurn ? BackstagePresentation.PlayerBS : BackstagePresentation.EnemyBS;
			var piece = visitor.Piece;
			// A dead trap skill is shown as a normal piece.
			var isTrap = (skill.IsTrap) && (!skill.IsDead);
			// The placement location is read from the card's primary skill, not from
			// visitor.Location.
			var location = mVisitor.Card.Skill_Primary.Location;
			piece.SetTrapStatus(isTrap, mVisitor.IsPlayersTurn);
			return Routine2.Parallel(
				Routine2.Func(bs.BattleUI.UnLockPieces),
				Routine2.Serial(
					Routine2.Func(() =>
					{
						// The selection marker is shown here and hidden only after the appear
						// animation and the secret-piece effect finish. Secret pieces also get
						// their own sound.
						GameBoardView.Instance.PutPieceWithChara(location, piece);
						SelectedCellPresentation.ChangeLocation(location);
						SelectedCellPresentation.Show();
						AudioManager.PlayAudioEvent(piece.IsSecret ? "sfx_btl022" : "sfx_btl003");
					}),
					Routine2.Parallel(
						GamePieceBehaviour.AppearPieceAnimationTask(piece),
						Routine2.Lazy(SkillIconLv.HideAll),
						Routine2.Func(AbstractClockView.HideAll)),
					piece.IsSecret ? ParticleManager.Instance.ShowOnBoardFX("B_T", GameBoardView.Instance.GetCellByLocation(location), Vector3.zero, new Vector3(1, 1, 1), Quaternion.identity, skill.UqId, false) : Routine2.Empty(),
					Routine2.Func(SelectedCellPresentation.Hide),
					ConfusePresentation.HideConfusionEffect()));
		}

		public static IEnumerator ShowTribeCellBonus(IPresentationVisitor visitor, ILocation location, Tribe tribe, float atkWithAuraBuff)
		{
			var cellview = GameBoardView.Instance.GetCellByLocation(location);
			// The sound, ATK bonus, floating label and particle all start together.
			return Routine2.Parallel(
				Routine2.Func(() =>
				{
					AudioManager.PlayAudioEvent("sfx_btl031");
				}),
				ShowTribeBonus(visitor, atkWithAuraBuff, tribe),
				ShowTribeBonusLabel(cellview, tribe, visitor.IsPlayersTurn),
				TribeBonusParticle(cellview.transform, tribe));
		}

		private static IEnumerator ShowTribeBonus(IPresentationVisitor visitor, float baseAtk, Tribe tribe)
		{
			// C# evaluates arguments left to right, so ShowATKDisp has created ATKDisp before
			// AddMultiple and Calc are read from it. Tribe.ALL uses the chara buff cell bonus, and
			// every other tribe uses the tribe cell bonus.
			return Routine2.Serial(
				Routine2.Parallel(
					ShowATKDisp(visitor, baseAtk),
					visitor.ATKDisp.AddMultiple(ExpressionType.BONUS, tribe == Tribe.ALL ? Battle.CHARA_BUFF_CELL_BONUS : Battle.TRIBE_CELL_BONUS)),
				visitor.ATKDisp.Calc(-1));
		}

		private static IEnumerator ShowTribeBonusLabel(Component cellview, Tribe tribe, bool isPlayersTurn)
		{
			// The label is tied to the cell and to the HP bar of the side whose turn it is, then
			// shown, hidden and destroyed in order.
			var skillDisp = SkillDisplayPresentation.CreateTribeCellBonus(cellview.gameObject, tribe, isPlayersTurn ? PlayerUI.Instance.Hpbar : EnemyUI.Instance.Hpbar);
			return Routine2.Serial(
				skillDisp.Show(),
				skillDisp.Hide(),
				Routine2.Func(skillDisp.Destroy));
		}

		private static IEnumerator TribeBonusParticle(Transform parent, Tribe tribe)
		{
			// GOD, DEMON and DRAGON have their own effects; any other tribe, ALL included, uses
			// the generic one.
			var assetId = tribe == Tribe.GOD ? BattleEmbededResource.TribeCellBonusGod :
				tribe == Tribe.DEMON ? BattleEmbededResource.TribeCellBonusDemon :
				tribe == Tribe.DRAGON ? BattleEmbededResource.TribeCellBonusDragon :
				BattleEmbededResource.TribeCellBonus;
			// The particle sits 2.5 units above the cell in local space with unit scale and
			// identity rotation, and gets a LifeTime component set to 3.0.
			var particle = BattleEmbededResourceLoader.Instantiate<GameObject>(assetId).GetComponent<ParticleSystem>();
			particle.transform.parent = parent;
			particle.transform.localPosition = new Vector3(0, 2.5f, 0);
			particle.transform.localScale = Vector3.one;
			particle.transform.localRotation = Quaternion.identity;
			var ltime = particle.gameObject.AddComponent<LifeTime>();
			ltime.Time = 3.0f;
			particle.Play();
			// Because of this single yield the method is an iterator, so its setup runs only when
			// the routine is first stepped. It finishes without waiting for the particle to end.
			yield return null;
		}

		public static IEnumerator ShowSpecialCellFX(IPresentationVisitor visitor, ModelVisitor mVisitor, Reason reason)
		{
			var assetId = reason == Reason.HAS_CELL_HEAL ? "3H: 回復マス" :
				reason == Reason.HAS_CELL_DMG_A ? "3H: ダメージマスA" :
				reason == Reason.HAS_CELL_DMG_B ? "3H: ダメージマスB" :
				reason == Reason.HAS_CELL_SAVOID ? "3H: 封印マス" :
				string.Empty;

			// Only the four cell reasons pass; any other reason throws before sound or effects
			// start.
			if (string.IsNullOrEmpty(assetId))
			{
				throw new Exception("invalid reason");
			}

			// The cell is the head of FLines, not the visitor's location.
			var cell = GameBoardView.Instance.GetCellByLocation(mVisitor.FLines.Head.Location);
			// Heal shows CELL_HEAL, or CELL_POISON_BY_UNDEAD_HEAL on an undead turn; seal shows 0;
			// both damage kinds show CELL_DMG.
			var value = reason == Reason.HAS_CELL_HEAL ? mVisitor.IsUndeadTurn_BeforeATK ? (int)mVisitor.DmgRegistry.Value(DmgType.CELL_POISON_BY_UNDEAD_HEAL) : (int)mVisitor.DmgRegistry.Value(DmgType.CELL_HEAL)
				: reason == Reason.HAS_CELL_SAVOID ? 0 : (int)mVisitor.DmgRegistry.Value(DmgType.CELL_DMG);

			// The particle routine ends after one step, so the display follows almost at once.
			return Routine2.Serial(
				Routine2.Func(() => AudioManager.PlayAudioEvent(reason == Reason.HAS_CELL_HEAL ? "sfx_btl031" : "sfx_btl032")),
				SpecialCellParticle(cell.transform, reason),
				ShowSpecialCellDisp(mVisitor, cell, reason, value, visitor.IsPlayersTurn, mVisitor.IsUndeadTurn_BeforeATK));
		}

		private static IEnumerator ShowSpecialCellDisp(ModelVisitor mVisitor, Component cellview, Reason reason, int value, bool isPlayersTurn, bool isUndeadTurn)
		{
			var passetId = reason == Reason.HAS_CELL_HEAL ? "CELL_HEAL" :
				reason == Reason.HAS_CELL_DMG_A ? "CELL_DMG_A" :
				reason == Reason.HAS_CELL_DMG_B ? "CELL_DMG_B" :
				reason == Reason.HAS_CELL_SAVOID ? "CELL_SAVOID" :
				string.Empty;

			// This repeats the reason check because the display asset ids use their own names.
			if (string.IsNullOrEmpty(passetId))
			{
				throw new Exception("invalid reason");
			}

			var skillDisp = SkillDisplayPresentation.CreateSpecialCellDisp(cellview.gameObject, passetId, value, isPlayersTurn ? PlayerUI.Instance.Hpbar : EnemyUI.Instance.Hpbar, mVisitor);
			// Seal cells show and hide after 0.6 without moving to the HP bar. Other cells pass a
			// 0.4 delay to Routine2.Then, followed by HealToPoison (undead-turn heals only) and
			// GoToHPBar.
			return Routine2.Parallel(
				skillDisp.Show(),
				reason == Reason.HAS_CELL_SAVOID ? Routine2.Then(0.6f, skillDisp.Hide()) : Routine2.Then(
					0.4f,
					reason == Reason.HAS_CELL_HEAL && isUndeadTurn ? skillDisp.HealToPoison() : Routine2.Empty(),
					skillDisp.GoToHPBar(mVisitor.TurnCount, 0f, 0)));
		}

		private static IEnumerator SpecialCellParticle(Transform parent, Reason reason)
		{
			var assetId = reason == Reason.HAS_CELL_HEAL ? BattleEmbededResource.CellHeal :
				reason == Reason.HAS_CELL_DMG_A ? BattleEmbededResource.CellDmgA :
				reason == Reason.HAS_CELL_DMG_B ? BattleEmbededResource.CellDmgB :
				reason == Reason.HAS_CELL_SAVOID ? BattleEmbededResource.CellSealed :
				BattleEmbededResource.Unknown;
			// Unlike the two mappings above, an unmatched reason ends quietly here, without an
			// effect or an exception.
			if (assetId == BattleEmbededResource.Unknown)
			{
				yield break;
			}

			var particle = BattleEmbededResourceLoader.Instantiate<GameObject>(assetId).GetComponent<ParticleSystem>();
			particle.transform.parent = parent;
			particle.transform.localPosition = new Vector3(0, 2.5f, 0);
			particle.transform.localScale = Vector3.one;
			particle.transform.localRotation = Quaternion.identity;
			var ltime = particle.gameObject.AddComponent<LifeTime>();
			ltime.Time = 3.0f;
			particle.Play();
			yield return null;
		}

		public static IEnumerator CameraZoom(IPresentationVisitor visitor, bool hasSkill)
		{
			// The skill zoom needs all three: a skill, the player's turn and rich effects. Enemy
			// turns always use the plain zoom.
			var camMode = hasSkill && visitor.IsPlayersTurn && BattleAnimationScheduler.WithRichEffect;
			var loc = visitor.Location;
			var cell = GameBoardView.Instance.GetCellByLocation(loc);
			return camMode ? CamTask_WithSkill(visitor, cell.transform.position) : CamTask_NoSkill();
		}

		// Skillが無い場合のカメラタスク
		private static IEnumerator CamTask_NoSkill()
		{
			return CameraWork.Instance.Zoom_For_NoSkill();
		}

		// Skillが有る場合のカメラタスク
		private static IEnumerator CamTask_WithSkill(IPresentationVisitor visitor, Vector3 targetPiecePosition)
		{
			// The UI slide-out and icon hiding run alongside the zoom, and HideParticles always
			// completes before ZoomToFigure starts.
			return Routine2.Parallel(
				UIPresentation.SlideOut(PlayerType.PLAYER_AND_OPPONENT, false),
				// こいつらはZoom中に実行される。
				SkillIconLv.HideAll(),
				Routine2.Func(AbstractClockView.HideAll),
				Routine2.Serial(
					Routine2.Func(() => HideParticles(visitor)),
					CameraWork.Instance.ZoomToFigure(targetPiecePosition)));
		}

		private static void HideParticles(IPresentationVisitor visitor)
		{
			// The chara's local rotation is reset, then every object tagged BOARD_PARTICLE is
			// moved to layer 17.
			visitor.Chara.transform.localRotation = Quaternion.Euler(new Vector3(0, 0f, 0f));

			var boardParticles = GameObject.FindGameObjectsWithTag(Tags.BOARD_PARTICLE.ToString());
			foreach (var particle in boardParticles)
			{
				UnityUtils.SetLayer(particle, 17);
			}
		}

		public static IEnumerator Substance(IPresentationVisitor visitor, ModelVisitor mVisitor, bool skillInvoked, float atkWithAuraBuff)
		{
			var location = visitor.Location;
			var substanceMode = skillInvoked ? SubstanceMode.CAMERAZOOM : SubstanceMode.DEFAULT;
			// Only an invoked penetrate skill adds 0.6, so the attack display waits 1.1 instead of
			// 0.5.
			var acWait = skillInvoked && mVisitor.PlacedSkill.Type == SkillType.PENETRATE ? 0.6f : 0f;
			// Both branches are built now, so ShowATKDisp creates ATKDisp at this call, even
			// though it is shown only after the delay.
			return Routine2.Parallel(
				Routine2.Serial(
					Routine2.Func(() => visitor.Chara.PrepareShoot(visitor.Flist.Flips.Count)),
					CharaSubstantialTask(visitor.Piece, visitor.Chara, location, substanceMode),
					Routine2.Parallel(EmphasizedPieces(visitor).Select(p => p.ShowFrare())),
					Routine2.Lazy(() => mVisitor.PlacedSkill.Type == SkillType.POISON && !mVisitor.PlacedSkill.IsAura && mVisitor.PlacedSkill.IsPrevented ? visitor.Piece.Prevent() : Routine2.Empty())),
				Routine2.Then(
					0.5f + acWait,
					Routine2.Parallel(
						ShowATKDisp(visitor, atkWithAuraBuff),
						Routine2.Lazy(() => mVisitor.IsPenetrating ? PenetrateEffect.Create(visitor.ATKDisp, mVisitor.IsPlayersTurn) : Routine2.Empty()))));
		}

		private static IEnumerable<GamePiece> EmphasizedPieces(IPresentationVisitor pVisitor)
		{
			var flist = pVisitor.Flist;
			var piece = pVisitor.Piece;
			// ToList fixes the list now: three flipped cells with two holding pieces give three
			// entries, with the placed piece first.
			var result = flist.AllCells.Select(cell => GameBoardView.Instance[cell.Col, cell.Row])
				.Where(cell => cell.HasPiece)
				.Select(cell => cell.Piece).ToList();
			result.Insert(0, piece);
			return result;
		}

		public static IEnumerator SetTrapByOpponent(IPresentationVisitor visitor, float atkWithAuraBuff)
		{
			// After the flares and attack display, the fireball-only mode is reverted after 3.
			return Routine2.Serial(
				Routine2.Func(() => PrepareTrapCharaShoot(visitor)),
				Routine2.Parallel(EmphasizedPieces(visitor).Select(p => p.ShowFrare())),
				ShowATKDisp(visitor, atkWithAuraBuff),
				Routine2.Then(3f, Routine2.Func(visitor.Chara.Revert_ActiveOnlyFireBall)));
		}

		private static void PrepareTrapCharaShoot(IPresentationVisitor visitor)
		{
			// The shot is sized by the flip count before only the fireball is activated and shown.
			visitor.Chara.PrepareShoot(visitor.Flist.Flips.Count);
			visitor.Chara.ActiveOnlyFireBall();
			visitor.Chara.ShowFireBall(shooter: 0, visible: true);
		}

		private static IEnumerator CharaSubstantialTask(GamePiece piece, GameChara chara, ILocation location, SubstanceMode mode, bool withFireBall = true)
		{
			var boardView = GameBoardView.Instance;
			// Every step starts at once. Every caller in this file keeps withFireBall true, and
			// the sound depends on whether the camera zoom mode is used.
			return Routine2.Parallel(
				SkillIconLv.HideAll(),
				Routine2.Func(AbstractClockView.HideAll),
				Routine2.Func(() => boardView.AttachChara(location, chara, mode)),
				CharaSubstance(piece, chara),
				Routine2.Func(() =>
				{
					if (withFireBall) chara.ShowFireBall(shooter: 0, visible: true);
					AudioManager.PlayAudioEvent(mode == SubstanceMode.CAMERAZOOM ? "sfx_btl017" : "sfx_btl005");
				}),
				Routine2.Lazy(LightsManager.ToDark));
		}

		public static IEnumerator CharaSubstance(GamePiece piece, GameChara chara)
		{
			// Particles start at once, and the thumbnail removal and chara show start together
			// after the delay.
			return Routine2.Parallel(
				chara.ShowParticles(),
				Routine2.Then(
					0.15f, // 0.1秒だと全身が出揃ってない感じ
					Routine2.Parallel(
						Routine2.Lazy(piece.GoneCharaThumb),
						Routine2.Lazy(chara.Show))));
		}

		private static IEnumerator ShowATKDisp(IPresentationVisitor visitor, float atkWithAuraBuff, SkillType skillType = SkillType.UNKNOWN)
		{
			// The display is created only on the first call for a visitor. Later calls ignore the
			// attack value and skill type and just show the existing one. No method is an
			// iterator, so creation happens when it is called.
			if (visitor.ATKDisp == null)
			{
				// 表示域のレイアウト計算
				var rect = GetDisplayableRange(visitor);

				// ラベルを計算する
				var atkType = ATKDisplay.SkillTypeToATKDisplayType(skillType);

				// AtkDispを作成する
				visitor.ATKDisp = SkillDisplayPresentation.CreateATKDisplay(
					atkWithAuraBuff,
					atkType,
					visitor.IsPlayersTurn,
					rect);

				// Every caller in this file leaves the skill type as UNKNOWN, so no label is added
				// through them.
				if (skillType != SkillType.UNKNOWN)
				{
					visitor.ATKDisp.AddLabel(atkType);
				}
			}

			return visitor.ATKDisp.Show();
		}
	}
}
