/*
 * Scores an entry for a skill as the sum of three independent, possibly negative parts. The aura
 * and trap terms look the skill up by UqId in the state machine. The skill term instead reads the
 * visitor's placed skill and the skill it invoked, along with board and deck state.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using System;
using EvdeMex.App.ReversiD.Utils.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using System.Text.RegularExpressions;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
	public static class EntryScorer
	{
		public static float Score (string skillUqId, RoutingVisitor visitor)
		{
			var score = 0f;
			score += Aura (skillUqId, visitor); 
			score += Trap (skillUqId, visitor);
			score += Skill (skillUqId, visitor);
			return score;
		}

		static float Aura (string skillUqId, RoutingVisitor visitor)
		{
			// An unknown UqId or a non-aura skill adds nothing; a prevented aura adds 2 and an
			// active one subtracts 4.
			var skill = visitor.StateMachine.AllSkills.FirstOrDefault (_skill => _skill.UqId == skillUqId);

			if (skill == null) {
				return 0;
			}

			if (!skill.IsAura) {
				return 0; 
			}

			if (skill.IsPrevented) {
				return 2;
			}

			return -4;
		}

		
		static float Trap (string skillUqId, RoutingVisitor visitor)
		{
			var skill = visitor.StateMachine.AllSkills.FirstOrDefault (s => s.UqId == skillUqId);
			if (skill == null) {
				return 0;
			}

			if (!skill.IsTrap) {
				return 0; 
			}

			if (skill.IsPrevented) {
				return 0;
			}

			// Only non-prevented traps whose Id contains this marker score, as 1 minus twice the
			// own HP ratio: full HP gives -1, half gives 0 and 10% gives 0.8.
			if (skill.Id.Contains ("CTR_T1_")) {
				var deck = visitor.Deck_Self;
				var per = (float)deck.CurrentHP / (float)deck.TotalHP;
				return per * -2 + 1;
			}

			return 0;
		}

		static float Skill(string skillUqId, RoutingVisitor visitor)
		{
			// The null skill's UqId scores a flat 1 and skips everything below.
			if (skillUqId == NullSkillDef.Instance.UqId){
				return 1;
			}

			// Reads the placed skill from the model visitor rather than looking up skillUqId.
			var s = visitor.MVisitor.PlacedSkill;
			if (s == null) {
				return 0; 
			}

			if (s.IsAura) {
				return 0;
			}

			if (s.IsTrap) {
				return 0;
			}

			var deck = visitor.Deck_Self;
			var per = (float)deck.CurrentHP / (float)deck.TotalHP;

			var score = 0f;

			if (s.IsPrevented) {
				score += 1;
			}

			// With no invoked skill the result is -3, or -2 if the placed skill is prevented,
			// returned just below.
			if (visitor.Invoked_4C == null) {
				score += -3;
			}

			var c4 = visitor.Invoked_4C;
			if (c4 == null) {
				return score;
			}

			// From here the bonuses add up, so one invoked skill can earn several of them.
			if (c4.IsKeep) {
				if (visitor.Board.PuttableCells(visitor.TurnOwnerRegion).Any(cell => cell.IsCorner)) {
					score += 2; 
				}
			}

			if (c4.Type == SkillType.AVOID) { 
				score += 1;
			}

			if (c4.Type == SkillType.DRAIN) {
				score += 2; 
			}

			if (c4.Type == SkillType.LOCK_BS && visitor.Deck_Opponent.BackStage.HasAura) {
				score += 3; 
			}

			if (c4.Type == SkillType.HEAL) {
				// Scaled by missing HP: full HP gives -1 and 20% HP gives 3.
				score += ((1-per)*5)-1;
			}

			// The patterns match anywhere in the Id, with an optional underscore before the
			// digits. The term adds 2 if any puttable cell for the turn owner would flip a line of
			// at least three cells, otherwise -1.
			if (Regex.IsMatch(c4.Id, @"DMG_SC3_?\d+") || Regex.IsMatch(c4.Id, @"HL_SC2_?\d+")) {
				var board = visitor.Board;
				var can943 = board.PuttableCells(visitor.TurnOwnerRegion).Any(c =>
					 board.TestPuttingPiece(visitor.TurnOwnerRegion, c.Col, c.Row)
						  .Lines.Any(line => line.Cells.Count >= 3));
				score += can943 ? 2 : -1;
			}

			if (Regex.IsMatch(c4.Id, @"DMG_SC2_?\d+") || Regex.IsMatch(c4.Id, @"HL_SC3_?\d+")) {
				var board = visitor.Board;
				// Counts the cells the turn owner's region holds on the board.
				if (board.GetRegionCells (visitor.TurnOwnerRegion).Count >= 5) {
					score += 2;
				} else {
					score += -1;
				}
			}

			return score;
		}
	}
}
