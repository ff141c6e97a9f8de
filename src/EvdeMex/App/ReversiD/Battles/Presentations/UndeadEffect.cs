/*
 * Keeps one overlay particle effect per side while that side has any live registered skill. Add
 * and Remove maintain two static skill lists. Refresh drops dead skills from them, then creates or
 * destroys each side's effect object to match. Lists and effects are static, so every caller
 * shares them.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Presentations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public static class UndeadEffect
	{
		public static void Add(ISkill skill, PlayerType type)
		{
            // Only PLAYER and OPPONENT are stored; any other PlayerType, such as
            // PLAYER_AND_OPPONENT, is ignored. A skill already in the list is not added twice.
            if (type == PlayerType.PLAYER)
            {
                if (UndeadEffect._skills_player.Contains(skill))
                {
                    return;
                }
                UndeadEffect._skills_player.Add(skill);
            }
            else if (type == PlayerType.OPPONENT)
            {
                if (UndeadEffect._skills_enemy.Contains(skill))
                {
                    return;
                }
                UndeadEffect._skills_enemy.Add(skill);
            }

        }

		public static void Remove(ISkill skill, PlayerType type)
		{
            // Removing a skill that is not listed, or passing another PlayerType, does nothing.
            if (type == PlayerType.PLAYER)
            {
                if (UndeadEffect._skills_player.Contains(skill))
                {
                    UndeadEffect._skills_player.Remove(skill);
                }
            }
            else if (type == PlayerType.OPPONENT && UndeadEffect._skills_enemy.Contains(skill))
            {
                UndeadEffect._skills_enemy.Remove(skill);
            }

        }

		/// <summary>
		/// This is an iterator, so nothing here runs until the routine is stepped. Callers must run
		/// or enumerate it before the pruning and effect changes take place.
		/// </summary>
		public static IEnumerator Refresh()
		{
			// Dead skills drop out here, so a side's effect also goes away when its last skill
			// dies, even without a Remove call.
			UndeadEffect._skills_player = (from skill in UndeadEffect._skills_player
			where !skill.IsDead
			select skill).ToList<ISkill>();
			UndeadEffect._skills_enemy = (from skill in UndeadEffect._skills_enemy
			where !skill.IsDead
			select skill).ToList<ISkill>();
			// For example, with two player skills of which one is dead, one remains, so the player
			// effect is created or kept.
			if (UndeadEffect._skills_player.Count > 0)
			{
				UndeadEffect.CreateEffect(PlayerType.PLAYER);
			}
			else
			{
				UndeadEffect.RemoveEffect(PlayerType.PLAYER);
			}
			if (UndeadEffect._skills_enemy.Count > 0)
			{
				UndeadEffect.CreateEffect(PlayerType.OPPONENT);
			}
			else
			{
				UndeadEffect.RemoveEffect(PlayerType.OPPONENT);
			}
			yield break;
		}

		private static void CreateEffect(PlayerType type)
		{
            // An existing effect is kept, so repeated Refresh calls leave at most one object per
            // side.
            if (type == PlayerType.PLAYER && UndeadEffect.effect_player == null)
            {
                UndeadEffect.effect_player = (UnityEngine.Object.Instantiate(Resources.Load("Temp/undead_player")) as GameObject);
                // Parented under the overlay particle camera's transform.
                UndeadEffect.effect_player.transform.parent = OverlayParticlesCamera.OVLParticleCam.transform;
            }
            else if (type == PlayerType.OPPONENT && UndeadEffect.effect_enemy == null)
            {
                UndeadEffect.effect_enemy = (UnityEngine.Object.Instantiate(Resources.Load("Temp/undead_enemy")) as GameObject);
                UndeadEffect.effect_enemy.transform.parent = OverlayParticlesCamera.OVLParticleCam.transform;
            }

        }

		private static void RemoveEffect(PlayerType type)
		{
            if (type == PlayerType.PLAYER && UndeadEffect.effect_player != null)
            {
                UnityEngine.Object.Destroy(UndeadEffect.effect_player);
                // Setting the field to null lets a later CreateEffect create a new object.
                UndeadEffect.effect_player = null;
            }
            else if (type == PlayerType.OPPONENT)
            {
                UnityEngine.Object.Destroy(UndeadEffect.effect_enemy);
                UndeadEffect.effect_enemy = null;
            }

        }

		private static List<ISkill> _skills_player = new List<ISkill>();

		private static List<ISkill> _skills_enemy = new List<ISkill>();

		private static GameObject effect_player;

		private static GameObject effect_enemy;
	}
}
