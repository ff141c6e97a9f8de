/*
 * Loads and caches the piece and character materials for every summon in a battle, then builds the
 * coroutine that plays one summon on the board. LoadAssets must run before a presentation, because
 * CreateSummoned and SummonedToPiece look materials up in the shared static cache by asset id. A
 * presentation runs as one serial chain: an optional clock-bomb popup on the summoner's cell, a
 * summon particle on the target cell, then the piece and character set-up. After that come the
 * summon's primary skill effects and the skill icons. Reset clears the cache between battles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public static class SummonPresentation
	{
		/// <summary>
		/// Both shaders are looked up once, when the class is first used, and every material this
		/// class creates shares them.
		/// </summary>
		private static readonly Shader summonShader = Shader.Find("Custom/Summon");
		private static readonly Shader substanceShader = Shader.Find("Custom/Chara");
		/// <summary>
		/// There is one entry per summon, in the order LoadAssets received them. The list is
		/// replaced as a whole by LoadAssets and emptied by Reset.
		/// </summary>
		private static List<SummonMaterialCache> _summonsCache = new List<SummonMaterialCache>();

		#region Assets load operations

		public static void Reset()
		{
			_summonsCache.Clear();
		}

		/// <summary>
		/// Builds one material cache per summon. Summons load one after another, but each summon's
		/// piece and character textures load in parallel.
		/// </summary>
		public static IEnumerator LoadAssets(List<SummonCache> allSummonCache)
		{
			_summonsCache = allSummonCache.Select(summonCache => new SummonMaterialCache(summonCache.Summoned))
				.ToList();
			return Routine2.Serial(
				_summonsCache.Select(materialCache =>
					Routine2.Parallel(
						LoadPieceTextureThenCreateMaterial(materialCache),
						LoadCharaTextureThenCreateMaterial(materialCache)
					)
				).Cast<IEnumerator>()
			);
		}

		/// <summary>
		/// A failed load ends quietly, so this cache simply has no piece material.
		/// </summary>
		private static IEnumerator LoadPieceTextureThenCreateMaterial(SummonMaterialCache cache)
		{
			var request = AssetBundleUtils.LoadChara(cache.Summoned.AssetId, "Piece");
			while (request.keepWaiting)
			{
				yield return null;
			}

			if (request.error != null)
			{
				yield break;
			}

			RegisterPieceMaterial(request.GetAsset<Texture2D>(), cache, AssetType.PIECE);
		}

		/// <summary>
		/// Before creating anything, it checks the first cache with this asset id for a piece
		/// material and reuses it if present, so summons that share an asset id can share one
		/// material. Otherwise it tints the texture with the tribe colour and wraps it in a new
		/// material, but only if this cache holds none of this type yet.
		/// </summary>
		private static void RegisterPieceMaterial(Texture2D texture, SummonMaterialCache cache, AssetType type)
		{
			if (texture == null)
			{
				return;
			}

			Material material = GetPieceMaterial(cache.Summoned.AssetId);
			if (material != null)
			{
				cache.AddMaterial(type, material);
				return;
			}

			if (!cache.HasMaterial(type))
			{
				PieceAtlasGenerator.DrawTribeColorToTexture(texture, cache.Summoned.Tribe);
				Material _material = CreatePieceMaterial(texture);
				cache.AddMaterial(type, _material);
			}
		}

		/// <summary>
		/// Matches on asset id only, so with duplicate ids the earliest entry in the list answers.
		/// </summary>
		private static Material GetPieceMaterial(string assetId)
		{
			var cache = _summonsCache.FirstOrDefault(i => i.Summoned.AssetId == assetId);
			return cache.Material_Piece;
		}

		private static Material GetCharaMaterial(string assetId)
		{
			var cache = _summonsCache.FirstOrDefault(i => i.Summoned.AssetId == assetId);
			return cache.Material_Chara;
		}

		private static Material CreatePieceMaterial(Texture texture)
		{
			return new Material(summonShader)
			{
				name = $"summon_piece_{texture.name}",
				mainTexture = texture
			};
		}

		private static Material CreateCharaMaterial(Texture texture)
		{
			return new Material(substanceShader)
			{
				name = $"summon_chara_{texture.name}",
				mainTexture = texture
			};
		}

		/// <summary>
		/// Works like RegisterPieceMaterial, but it does not tint the texture and uses the
		/// character shader.
		/// </summary>
		private static void RegisterCharaMaterial(Texture texture, SummonMaterialCache cache, AssetType type)
		{
			if (texture == null)
			{
				return;
			}

			Material material = GetCharaMaterial(cache.Summoned.AssetId);
			if (material != null)
			{
				cache.AddMaterial(type, material);
				return;
			}

			if (!cache.HasMaterial(type))
			{
				Material _material = CreateCharaMaterial(texture);
				cache.AddMaterial(type, _material);
			}
		}

		/// <summary>
		/// It asks for the "512" variant of the character texture. A failed load leaves this cache
		/// without a character material.
		/// </summary>
		private static IEnumerator LoadCharaTextureThenCreateMaterial(SummonMaterialCache cache)
		{
			var request = AssetBundleUtils.LoadChara(cache.Summoned.AssetId, "512");
			while (request.keepWaiting)
			{
				yield return null;
			}

			if (request.error != null)
			{
				yield break;
			}

			RegisterCharaMaterial(request.GetAsset<Texture2D>(), cache, AssetType.CHARA);
		}

		#endregion

		#region Presentation

		/// <summary>
		/// The started count goes up as soon as this method builds the routine, and the finished
		/// count goes up only when its last step runs. A caller can compare the two to tell whether
		/// summons are still playing. With no target cell, nothing is counted and an empty routine
		/// comes back.
		/// </summary>
		public static IEnumerator Presentation(SummonInfo info,
			ModelVisitor mVisitor,
			bool isMultiple, SummonPresentationCount presentationCount)
		{
			var targetCard = info.Summoned;
			var targetCell = info.TargetCell;
			if (targetCell == null)
			{
				return Routine2.Empty();
			}

			var cellView = GameBoardView.Instance[targetCell.Col, targetCell.Row];
			var piece = cellView.Piece;
			// The battle's wave id is passed on as CreateSummoned's waveId and picks the warm-up
			// pool for this summon.
			var mutex = mVisitor.Battle.WaveID;
			var sSkill = info.CreatedSkill_Primary;

			presentationCount.presentationCount++;
			// Fixed timing: a 0.2 s lead-in, the clock-bomb popup, the particle, then a 0.4 s
			// pause before the piece and character are created. When several summons play, the
			// shorter particle is chosen.
			return Routine2.Serial(
				Routine2.Wait(0.2f),
				ClockBombSummonEffect(info.SummonerLocation, mVisitor, info.SummonerSkill),
				Routine2.Parallel(
					ShowSummonParticle(isMultiple ? "SMN_FX_SHORT" : "SMN_FX_LONG", cellView.transform)
				),
				Routine2.Wait(0.4f),
				CreateSummoned(piece, targetCard, cellView, mutex, sSkill, mVisitor,
					mVisitor.SummonsRegistory),
				ShowSkillEffect(sSkill, mVisitor),
				Routine2.Lazy(() =>
				{
					// The icon is switched on only after the skill effect has finished, just
					// before all skill levels and clocks are shown.
					piece.ActivateSkillIcon();
					return Routine2.Parallel(
						SkillIconLv.ShowAll(),
						AbstractClockView.ShowAll()
					);
				}),
				Routine2.Func(() => presentationCount.finishedPresentationCount++)
			).EndTime(0.8f);
		}

		/// <summary>
		/// This only plays while the visitor is in clock-bomb traversal. The summoner's clock fires
		/// in parallel with a valueless skill popup, which is shown, held 0.1 s, hidden and
		/// destroyed.
		/// </summary>
		public static IEnumerator ClockBombSummonEffect(ILocation summonerLocation, ModelVisitor mVisitor,
			ISkill summonerSkill)
		{
			if (!mVisitor.IsClockBombTraverse)
			{
				return Routine2.Empty();
			}

			var skillDisplay =
				SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, summonerSkill, mVisitor) as
					SkillDisplay;
			if (skillDisplay == null)
			{
				return Routine2.Empty();
			}

			UniSWFUtils.AddToDisplayList(skillDisplay, true, Layer.OVERLAY);
			var cellView = GameBoardView.Instance.GetCellByLocation(summonerLocation);
			return Routine2.Parallel(
				cellView.FireClockView(),
				Routine2.Serial(
					skillDisplay.Show(),
					Routine2.Wait(0.1f),
					skillDisplay.Hide(),
					Routine2.Func(skillDisplay.Destroy)
				)
			);
		}

		/// <summary>
		/// The character object is taken from the pool and renamed at once, when the routine is
		/// built, not when it runs. The piece is set up first. After a 0.4 s pause the character
		/// gets its material and is attached to the cell and to a detail view. Then the secondary
		/// skill's prefabs are warmed up.
		/// </summary>
		public static IEnumerator CreateSummoned(GamePiece piece, IBattleCard card,
			GameBoardCellView cellView,
			int waveId, ISkill skill_primary, ModelVisitor mVisitor, SummonsRegistory summonRegistry)
		{
			var uqid = card.UqId;
			var assetId = card.AssetId;
			var chara = BattleObjectPool.CharaPool.New();
			chara.name += ":smn:" + assetId;

			return Routine2.Serial(
				SummonedToPiece(piece, card, skill_primary, mVisitor, summonRegistry),
				Routine2.Wait(0.4f),
				chara.SetTex(GetCharaMaterial(assetId)),
				Routine2.Func(() =>
				{
					chara.ResetShader();
					// set chara object to cell
					if (cellView != null)
					{
						cellView.Chara = chara;
					}

					BattlePresentation.CreateCharaDetail(piece, card, card.Id, summonRegistry);

					// The warm-up pool is keyed by unique id. If an entry already exists for this
					// id it is kept, and this character is not added.
					var pool = BattleWarmup.GetPool(waveId);
					if (pool.ContainsKey(uqid))
					{
						return;
					}

					pool.Add(uqid, new CharaAssetPool(piece, chara));
				}),
				BattleWarmup.WarmUpPrefabs_Skill(waveId, card.UqId, card.Skill_Secondary)
			);
		}

		/// <summary>
		/// Gives the piece the summon's piece material and identity, then sets its trap display.
		/// The trap shows only when the primary skill is a trap that is not dead. The trap step is
		/// skipped when the skill or visitor is null.
		/// </summary>
		private static IEnumerator SummonedToPiece(GamePiece piece, IBattleCard card, ISkill skill_primary,
			ModelVisitor mVisitor, SummonsRegistory summonRegistry)
		{
			var uqid = card.UqId;
			var assetId = card.AssetId;
			return Routine2.Serial(
				piece.RegisterChara(GetPieceMaterial(assetId), assetId, uqid, card.Tribe, card.Skill_Secondary.Id, 1,
					false),
				Routine2.Func(() =>
				{
					if (skill_primary == null || mVisitor == null)
					{
						return;
					}

					var showTrape = skill_primary.IsTrap && !skill_primary.IsDead;
					piece.SetTrapStatus(showTrape, mVisitor.IsPlayersTurn);
				})
			);
		}

		#endregion

		#region Particle

		/// <summary>
		/// The effect is parented to the cell and reset to a local identity transform, so it sits
		/// exactly on the cell. It is destroyed after 2.5 s. The sound plays only when the effect
		/// loaded; a load error ends the routine silently.
		/// </summary>
		private static IEnumerator ShowSummonParticle(string fxName, Transform parent)
		{
			var request = AssetBundleUtils.LoadBattleParticle(fxName, true);
			while (request.keepWaiting)
			{
				yield return null;
			}

			if (request.error != null)
			{
				yield break;
			}

			var skillparticle = UnityEngine.Object.Instantiate(request.GetAsset<GameObject>());
			skillparticle.transform.parent = parent;
			skillparticle.transform.localPosition = Vector3.zero;
			skillparticle.transform.localScale = Vector3.one;
			skillparticle.transform.localRotation = Quaternion.identity;
			UnityEngine.Object.Destroy(skillparticle, 2.5f);

			AudioManager.PlayAudioEvent("sfx_btl041");
		}

		/// <summary>
		/// Runs the primary skill's visuals in parallel. A popup appears unless the skill is
		/// indirect, a kept heal or damage. Keep or protection effects play for protection (unless
		/// flip-triggered) or disclosure skills, and undead effects for undead ones. The board
		/// effect always plays. Status icons follow: a composite skill adds one per child skill the
		/// visitor invoked, and any other skill adds its own icon.
		/// </summary>
		private static IEnumerator ShowSkillEffect(ISkill skill, ModelVisitor mVisitor)
		{
			if (skill == null)
			{
				return Routine2.Empty();
			}

			var isIndirect = SkillUtils.SkillVerification(skill, SkillVerificationType.PS_S);
			var isKeep = SkillUtils.SkillVerification(skill, SkillVerificationType.HL_S) && skill.IsKeep;
			var isProtection = SkillUtils.SkillVerification(skill, SkillVerificationType.PR_S) &&
			                   !SkillUtils.IsPieceFlippedTrigger(skill.SkillDef);
			var isDisclosure = SkillUtils.SkillVerification(skill, SkillVerificationType.DSCL_S);
			var isUndead = SkillUtils.SkillVerification(skill, SkillVerificationType.UND_S);
			var isDamage = SkillUtils.SkillVerification(skill, SkillVerificationType.DMG_S);
			var fxId = ParticleManager.GetFxIdBySkill(skill, mVisitor.TrapComboStatusManager,
				mVisitor.PlayersRegion);
			Routine2 skillDisplayPresentation = Routine2.Empty();
			if (!isIndirect && !isKeep && !isDamage)
			{
				var skillDisplay =
					SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, skill, mVisitor) as
						SkillDisplay;
				if (skillDisplay != null)
				{
					UniSWFUtils.AddToDisplayList(skillDisplay, true, Layer.OVERLAY);
					skillDisplayPresentation = Routine2.Serial(
						skillDisplay.Show(),
						skillDisplay.Hide(),
						Routine2.Func(skillDisplay.Destroy)
					);
				}
			}

			return Routine2.Parallel(
				skillDisplayPresentation,
				isProtection || isDisclosure
					? Routine2.Lazy(() => BattlePresentation.ShowKeepProtectionEffects(mVisitor, skill))
					: Routine2.Empty(),
				isUndead
					? BattlePresentation.ShowUndeadEffects(mVisitor, skill)
					: Routine2.Empty(),
				BattlePresentation.FXOnBoard(mVisitor.PlayersRegion, mVisitor.IsPlayersTurn, skill, fxId, Vector3.zero,
					Vector3.one, Quaternion.identity,
					skill.IsKeep && !skill.IsTrap),
				SkillUtils.IsCompositeSkill(skill)
					? Routine2.Parallel(
						mVisitor.InvokedCompositeChildSkill.Select(childSkill =>
							StatusIconPresentation.AddStatusIcon(childSkill, mVisitor.PlayersRegion, false))
					)
					: StatusIconPresentation.AddStatusIcon(skill, mVisitor.PlayersRegion, false)
			);
		}

		#endregion
	}
}
