/*
 * Builds routines that place and reveal the opponent's preset characters on the board for the
 * current wave. Each method only returns an IEnumerator assembled from Routine2 combinators, so
 * nothing happens until the caller runs it. The opponent deck is looked up by wave ID, and each
 * cell's nonzero PresetCharacterIndex selects a card from it. ShowUpPresetCharacter creates those
 * pieces with staggered appear animations, skill effects and status icons, and ShowFX plays one
 * skill's board effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public static class BoardArrangement
	{
		public static IEnumerator SetPresetCharacter(GameMaster gameMaster)
		{
			// Cells with PresetCharacterIndex 0 hold no preset. Every other cell gets one routine,
			// and all of them run in parallel. The card lookup happens only when that routine's
			// delegate runs, not when the array is built.
			IDeck opponentDeck = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, gameMaster.Battle.WaveID);
			return Routine2.Parallel((from cell in gameMaster.Board.AllCells
				where cell.PresetCharacterIndex != 0
				select Routine2.Func(delegate
				{
					IBattleCard cardByIndex = opponentDeck.GetCardByIndex(cell.PresetCharacterIndex);
					DevTools.UpdateTurnStateMachine(gameMaster, gameMaster.OpponentsDeck.Region, cardByIndex, cell.Col, cell.Row, true, true);
				})).ToArray());
		}

		public static IEnumerator SetActivePresetCharacter(GameMaster gameMaster)
		{
			// Routine2.Lazy delays reading FilledCells until the lambda is invoked, so the set of
			// filled cells is taken when the routine starts rather than at call time.
			return Routine2.Lazy(() => Routine2.Parallel((from cell in gameMaster.Board.FilledCells
				select Routine2.Lazy(() => Routine2.Parallel(Routine2.Func(delegate
				{
					GameBoardView.Instance[cell.Col, cell.Row].Piece.Region = cell.Region;
					GameBoardView.Instance[cell.Col, cell.Row].Piece.gameObject.SetActive(true);
				})))).ToArray()));
		}

		public static IEnumerator ShowUpPresetCharacter(GameMaster gameMaster)
		{
			// With no preset indexes on the board, an empty routine is returned and no deck lookup
			// happens.
			if (!gameMaster.Board.HasPresetCharacterIndexes)
			{
				return Routine2.Empty();
			}
			IDeck deck = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, gameMaster.Battle.WaveID);
			// This counter is shared by every cell's creation callback. Each created piece waits
			// num * 0.1 seconds before appearing, so the first waits 0, the second 0.1 and the
			// third 0.2.
			int num = 0;
			return Routine2.Lazy(() => Routine2.Serial(Routine2.Parallel(gameMaster.Board.AllCells
				.Where((ICell cell) => cell.PresetCharacterIndex != 0)
				.Select(delegate(ICell cell)
				{
					IBattleCard icard = deck.GetCardByIndex(cell.PresetCharacterIndex);
					// The primary skill def passes through SkillUtils.ReplaceSkillDefForClockSkill
					// before SkillFactory builds the one skill instance used for both the FX and
					// the status icon.
					ISkillDef skillDef = SkillUtils.ReplaceSkillDefForClockSkill(icard.Skill_Primary);
					ISkill skill = SkillFactory.Create(skillDef);
					// This starts empty and is filled by the CreatePiece callback. It sits after
					// CreatePiece in the serial chain, so it runs only after the creation step
					// that adds the delayed appear animation.
					Routine2 pieceAnimation = Routine2.Parallel();
					// For each cell, creation, the appear animation, then skill FX and clock
					// display run in order, alongside the HP bar recovery and the status icon.
					// SkillIconLv.ShowAll runs only after every cell's routine has finished.
					return Routine2.Lazy(() => Routine2.Serial(Routine2.Parallel(Routine2.Serial(DevTools.CreatePiece(gameMaster, gameMaster.OpponentsDeck.Region, icard, cell.Col, cell.Row, true, true, delegate(GamePiece piece)
					{
						float num2 = (float)num * 0.1f;
						num++;
						pieceAnimation.Add(Routine2.Serial(Routine2.Wait(num2), Routine2.Parallel(GamePieceBehaviour.AppearPieceAnimationTask(piece), Routine2.Func(delegate
						{
							AudioManager.PlayAudioEvent("sfx_btl003");
						}))));
					}), pieceAnimation, Routine2.Lazy(() => Routine2.Serial(ShowFX(gameMaster, skill), Routine2.Lazy(AbstractClockView.ShowAll)))), BattleRecovery.RecoveryHpBar(gameMaster), StatusIconPresentation.AddStatusIcon(skill, gameMaster.PlayersRegion, false))));
				}).ToArray()), Routine2.Lazy(SkillIconLv.ShowAll)));
		}

		private static IEnumerator ShowFX(GameMaster gameMaster, ISkill skill)
		{
			return ShowFX(gameMaster.PlayersRegion, gameMaster.IsPlayersTurn, skill, gameMaster.TrapComboStatusManager);
		}

		public static IEnumerator ShowFX(Region region, bool isPLayersTurn, ISkill skill, TrapComboStatusManager tcm)
		{
			// A NullSkillDef means there is no skill, so no effect is shown.
			if (skill.SkillDef is NullSkillDef)
			{
				return Routine2.Empty();
			}
			string fxIdBySkill = ParticleManager.GetFxIdBySkill(skill, tcm, region);
			// The effect is placed at the origin with unit scale and no rotation. The final flag
			// is true only for kept skills that are not traps.
			return BattlePresentation.FXOnBoard(region, isPLayersTurn, skill, fxIdBySkill, Vector3.zero, Vector3.one, Quaternion.identity, skill.IsKeep && !skill.IsTrap);
		}
	}
}
