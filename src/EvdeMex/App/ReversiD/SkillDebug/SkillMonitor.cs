/*
 * Exposes a battle's turn state machine and its skills for inspection, and keeps a list of state
 * names to watch. After Initialize hands it a BattleMain, Update refreshes _tsm and _allSkills
 * every frame from the game master. Until a state machine has been found, AddWatch and RemoveWatch
 * do nothing and GetInvokings returns null.
 */
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.SkillDebug
{
    public class SkillMonitor : MonoBehaviour
    {
        public SkillMonitor()
        {
            // Each construction overwrites the static _instance, so the most recently created
            // monitor is the one reachable through it.
            _instance = this;
            watching = new List<string>();
        }

        public static SkillMonitor _instance { get; private set; }
        public TurnStateMachine _tsm { get; private set; }
        public List<ISkill> _allSkills { get; private set; }
        public List<string> watching { get; private set; }

        private BattleMain _bmain;

        public void Initialize(BattleMain bmain)
        {
            _bmain = bmain;
        }

        void Update()
        {
            if (_bmain == null) return;

            var gm = _bmain.GameMaster;
            if (gm == null) return;

            // Reassigned every frame to follow the game master's current state machine; the early
            // returns above leave the previous _tsm and _allSkills in place.
            _tsm = gm.TStateMachine;
            if (_tsm == null) return;

            _allSkills = _tsm.AllSkills;
        }

        public void AddWatch(string stateName)
        {
            if (_tsm == null) return;
            if (string.IsNullOrEmpty(stateName)) return;
            // A name is added only once, and only if the state machine resolves it to a state.
            if (watching.Contains(stateName)) return;

            var state = _tsm.GetState(stateName);
            if (state == null) return;
            watching.Add(stateName);
        }

        public void RemoveWatch(string stateName)
        {
            if (_tsm == null) return;
            if (string.IsNullOrEmpty(stateName)) return;
            if (!watching.Contains(stateName)) return;

            var state = _tsm.GetState(stateName);
            // A name whose state no longer resolves stays in watching.
            if (state == null) return;
            watching.Remove(stateName);
        }

        public List<ISkill> GetInvokings(string stateName)
        {
            return _tsm == null ? null : _tsm.GetState(stateName).InvokingSkills;
        }
    }
}
