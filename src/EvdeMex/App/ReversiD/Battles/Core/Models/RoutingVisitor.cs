/*
 * Holds the state of one routing pass over a turn. Properties read through to the shared
 * ModelVisitor for decks, board, flip lines and regions. Lists gather the skills invoked during
 * the pass, grouped by code, and flags record what happened along the way for other code to read.
 * Only Invoked_AllSkills, Invoked_Combos, Flipped and Invoked_4E are created by the constructor;
 * every other list stays null until a caller assigns it. Piece protections and counters are merged
 * without duplicates, and the failed ones can be marked dead afterwards. SortAsInvokedOrder
 * depends on Invoked_AllSkills recording skills in the order they were invoked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class RoutingVisitor
    {
        public ModelVisitor MVisitor { get; private set; }
        /// <summary>
        /// These forward to MVisitor on every read, so they reflect its current state rather than a
        /// snapshot. They throw if MVisitor is null.
        /// </summary>
        public IDeck Deck_Self { get { return MVisitor.Deck_self; } }
        public IDeck Deck_Opponent { get { return MVisitor.Deck_opponent; } }
        public IFlipLines Flines { get { return MVisitor.FLines; } }
        public IBoard Board { get { return MVisitor.Board; } }
        public Region PlayersRegion { get { return MVisitor.PlayersRegion; } }
        public Region TurnOwnerRegion { get { return MVisitor.TurnRegion; } }
        public bool IsPlayersTurn { get { return MVisitor.IsPlayersTurn; } }
        /// <summary>
        /// This is the reference order for SortAsInvokedOrder, so skills must be appended here as
        /// they are invoked.
        /// </summary>
        public List<ISkill> Invoked_AllSkills { get; private set; }
        public List<ISkill> Invoked_Combos { get; private set; }
        public List<ISkill> Invoked_2C { get; set; }
        public List<ISkill> Invoked_2D { get; set; }
        public List<ISkill> Invoked_2D_Clockbomb { get; set; }
        public List<ISkill> Invoked_2E { get; set; }
        public List<ISkill> Invoked_2F { get; set; }
        public List<ISkill> Invoked_2G { get; set; }
        public List<ISkill> Invoked_2H { get; set; }
        public List<ISkill> Invoked_2L { get; set; }
        public List<ISkill> Invoked_2M { get; set; }
        public List<ISkill> Invoked_2N { get; set; }
        public Reason Invoke_3H_Reason { get; set; }
        public List<ISkill> Invoked_3F { get; set; }
        public ISkill Invoked_4C { get; set; }
        public List<ISkill> Invoked_4D { get; set; }
        public List<ISkill> Invoked_4E { get; set; }
        public List<ISkill> Invoked_4F { get; set; }
        public List<ISkill> Invoked_4J { get; set; }
        public List<ISkill> Invoked_5B { get; set; }
        public ISkill Invoked_5C_PieceProtection { get; set; }
        
        public List<ISkill> Invoked_5D_PieceCounters { get; set; }
        public List<ISkill> Invoked_5D_PieceCounterTraps { get; set; }
        public List<ISkill> Invoked_5D_Protections { get; set; }
        public List<ISkill> Invoked_5D_CounterTraps { get; set; }        
        public List<ISkill> Invoked_5E { get; set; }
        public List<ISkill> Invoked_5F { get; set; }
        public List<ISkill> Invoked_5H { get; set; }
        public List<ISkill> Invoked_5I { get; set; }
        public List<ISkill> Invoked_5J { get; set; }
        public List<ISkill> Invoked_6A { get; set; }
        public List<ISkill> Invoked_6B { get; set; }
        public List<ISkill> Invoked_7A { get; set; }
        public List<ISkill> Invoked_7D_PieceProtections { get; set; }
        public List<ISkill> Invoked_7D_Protections { get; set; }
        public List<ISkill> Invoked_7D_PieceCounters { get; set; }
        public List<ISkill> Invoked_7D_PieceCounterTraps { get; set; }
        public List<ISkill> Invoked_7D_CounterTraps { get; set; }
        public List<ISkill> Invoked_8F { get; set; }
        public List<ISkill> Invoked_9A { get; set; }
        public List<ISkill> Invoked_9B { get; set; }
        public List<ISkill> Invoked_9C { get; set; }
        public List<ISkill> Invoked_9D { get; set; }
        public List<ISkill> Invoked_10A { get; set; }
        public List<ISkill> Invoked_10B { get; set; }
        public List<ISkill> Invoked_10D { get; set; }
        
        public bool CanInvokePlacedSkill { get; set; }

        public List<ISkill> PieceProtections { get; set; }

        public List<ISkill> FailedPieceProtections { get; set; }

        public List<ISkill> PieceCounters { get; set; }

        public List<ISkill> FailedPieceCounters { get; set; }
        
        public List<ICell> Flipped { get; private set; }
        
        public TurnStateMachine StateMachine { get; private set; }
        
        public TurnStateMachine StateMachine_Parent { get; private set; }
        
        public string Begin { get; private set; }
        public string End { get; private set; }
        public bool InvokedPlacedSkill { get; set; }
        
        public bool IsPlacedSkillTrap { get; set; }
        public bool HasPlayerHeal { get; set; }
        public bool HasOpponentHeal { get; set; }
        
        public bool HasMazochisticDMG { get; set; }

        public bool QuitTraverse { get; set; }

        public bool PlacedTrapInOpponentTurn { get; set; }

        public bool ByAI { get; private set; }
        
        public bool UnPreventedPoison { get; set; }

        public bool ShootEnd { get; set; }

        public  List<IBattleCard> NewEntry_self { get; set; }
        public  List<IBattleCard> NewEntry_opponent { get; set; }

        public bool Pass4C { get; set; }
        
        public RoutingVisitor(ModelVisitor mVisitor, TurnStateMachine machine, string begin, string end, bool byAI)
        {
            MVisitor = mVisitor;
            StateMachine = machine;
            // A null begin or end falls back to "START" or "END", so both are never null
            // afterwards.
            Begin = begin ?? "START";
            End = end ?? "END";
            ByAI = byAI;
            Invoked_AllSkills = new List<ISkill>();
            Invoked_Combos = new List<ISkill>();
            Flipped = new List<ICell>();
            // Invoked_4E is the only coded list created up front. The others, such as Invoked_2C,
            // must be null-checked before use.
            Invoked_4E = new List<ISkill>();
        }

        public void AddPieceProtection(List<ISkill> protections)
        {
            // The first call stores the passed list itself, not a copy, so the caller's later
            // changes to it show here. Later calls build a new list that appends only skills not
            // already present and keeps the earlier order. For example, [A,B] followed by [B,C]
            // gives [A,B,C]. Duplicates inside a single argument are not removed.
            PieceProtections = PieceProtections == null ? protections : PieceProtections.Concat(protections.Where(skill => !PieceProtections.Contains(skill))).ToList();
        }
        
        public void AddFailedPieceProtection(List<ISkill> protections)
        {
            // This follows the same merge rule as AddPieceProtection, including storing the first
            // list by reference.
            FailedPieceProtections = FailedPieceProtections == null ? protections : FailedPieceProtections.Concat(protections.Where(skill => !FailedPieceProtections.Contains(skill))).ToList();
        }

        public void RemoveFailedPieceProtections()
        {
            if (FailedPieceProtections != null)
            {
                // Failed protections are marked dead rather than taken out of the list. Calling
                // this again only sets the same flag again.
                FailedPieceProtections.ForEach(skill => { skill.IsDead = true; });
            }
        }

        public void AddPieceCounter(List<ISkill> counters)
        {            
            // This follows the same merge rule as AddPieceProtection, so the first list passed is
            // stored by reference.
            PieceCounters = PieceCounters == null ? counters : PieceCounters.Concat(counters.Where(skill => !PieceCounters.Contains(skill))).ToList();
        }
        
        public void AddFailedPieceCounter(List<ISkill> counters)
        {            
            // This follows the same merge rule as AddPieceProtection, keeping the first occurrence
            // of each skill.
            FailedPieceCounters = FailedPieceCounters == null ? counters : FailedPieceCounters.Concat(counters.Where(skill => !FailedPieceCounters.Contains(skill))).ToList();
        }

        public void RemoveFailedPieceCounters()
        {
            if (FailedPieceCounters != null)
            {
                // Like RemoveFailedPieceProtections, this only sets IsDead and leaves
                // FailedPieceCounters as it is.
                FailedPieceCounters.ForEach(skill => { skill.IsDead = true; });
            }
        }

        public void SetParentStateMachine(TurnStateMachine parentTsm)
        {
            // StateMachine_Parent is set only here and stays null unless this is called.
            StateMachine_Parent = parentTsm;
        }

        internal void SortAsInvokedOrder(List<ISkill> skills)
        {            
            // The list is sorted in place by each skill's position in Invoked_AllSkills. A skill
            // missing from that list gets index -1 and sorts first. For example, with
            // Invoked_AllSkills [X,Y,Z], the list [Z,Q,X] becomes [Q,X,Z]. List.Sort is not
            // stable, so skills with equal indices, such as two missing ones, may swap.
            skills.Sort((a, b) => 
            {
                // IndexOf returns the first match, so a skill invoked twice is placed by its
                // earliest invocation.
                var idx_a = Invoked_AllSkills.IndexOf(a);
                var idx_b = Invoked_AllSkills.IndexOf(b);
                return idx_a == idx_b ? 0 : idx_a > idx_b ? 1 : -1; 
            });
        }
    }
}
