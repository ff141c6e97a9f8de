/*
 * Keeps a list of summon cache entries, each pairing a card whose primary or secondary skill is a
 * summon with the card it summons. BuildSummonCache fills the list from both decks, and the list
 * grows when a summoned card is itself a summoner. Summon and GetSummonedBySummonerUqId look
 * entries up by the summoner's UqId. Summon then builds skills from the summoned card's
 * definitions and registers them in the turn state machine. Clone and the JSON constructor copy or
 * restore the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
	public class SummonsRegistory
	{

        public SummonsRegistory()
        {

        }

        [JsonConstructor]
        public SummonsRegistory(List<SummonCache> summonsCache)
        {
            _summonsCache = summonsCache;
        }

		/// <summary>
		/// Serialized despite being private, so the list survives a JSON round trip through the
		/// constructor above.
		/// </summary>
		[JsonProperty]
		private List<SummonCache> _summonsCache = new List<SummonCache>();

		public List<SummonCache> BuildSummonCache(
			IDeck deck_player, IDeck deck_enemy)
		{
            var allCharas = deck_player.AllCards.Concat(deck_enemy.AllCards); 
			return BuildSummonCache_internal(allCharas);
		}

		/// <summary>
        /// サモンキャラキャッシュを作ります。
        /// </summary>
        /// <param name="allCharas"></param>
        /// <returns>サモンキャラキャッシュ</returns>
		public List<SummonCache> BuildSummonCache_internal(
			IEnumerable<IBattleCard> allCharas)
		{
            // Appends rather than replaces, so earlier entries stay in front. Building twice from
            // the same decks leaves duplicate entries, and lookups use the first one.
            _summonsCache = _summonsCache.Concat(ExtractSummonCharaIds(allCharas)).ToList();
			return _summonsCache;
		}
        
	    public IBattleCard GetSummonedBySummonerUqId(string summonerUqId)
        {
            // Returns null both when no entry matches and when the matching entry's summoned card
            // is null.
            SummonCache tmp = _summonsCache.FirstOrDefault(i => i.Summoner.UqId == summonerUqId);
            return tmp == null ? null : tmp.Summoned;
        }

        public bool IsSummonedId(string summonedId)
        {
            // Matches on the summoned card's Id, not its UqId.
            return _summonsCache.Any(i => i.Summoned != null && i.Summoned.Id == summonedId);
        }

        /// <summary>
        /// サモンキャラキャッシュを取得します。
        /// </summary>
        /// <returns>サモンキャラキャッシュ</returns>
        public List<SummonCache> GetSummonCache()
        {
            return _summonsCache;
        }

		public List<SummonCache> ExtractSummonCharaIds(IEnumerable<IBattleCard> allCharas)
		{
            return allCharas
                .Where(summoner =>
                {
                    // The primary slot wins when both slots are summons, and the filter means the
                    // null branch of the selector is never reached.
                    return summoner.Skill_Primary.Type == SkillType.SUMMON ||
                        summoner.Skill_Secondary.Type == SkillType.SUMMON;
                })
                .Select(summoner =>
                {
                    var summonerSkillDef = (summoner.Skill_Primary.Type == SkillType.SUMMON) ? summoner.Skill_Primary :
                        (summoner.Skill_Secondary.Type == SkillType.SUMMON) ? summoner.Skill_Secondary : null;
                    // Summoned is null when the skill's Summon is not an IBattleCard. Later
                    // Summoned.Id reads must check for that.
                    var summonedIBattleCard = summonerSkillDef.Summon as IBattleCard;
                    return new SummonCache(summoner, summonedIBattleCard);
                })
                .ToList();
		}

	    /// <summary>
	    /// The cache entry for summonerUqId must exist, because it is dereferenced without a check.
	    /// </summary>
	    public SummonInfo Summon(string summonerUqId, ICell cell, ISkill summonerSkill, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            SummonCache cache = _summonsCache.FirstOrDefault(c => c.Summoner.UqId == summonerUqId);
	        SummonInfo summonInfo = cache.CreateSummonInfo(cell, summonerSkill);
	        var summoned = summonInfo.Summoned;
	        ISkillDef primary = summoned.Skill_Primary;
	        ISkillDef secondary = summoned.Skill_Secondary;


            // Runs before the early return, so a summoned summoner gets its own cache entry even
            // without a visitor or state machine.
            AddCacheIfSummonedIsSummoner(primary, secondary, summoned);
            if (mVisitor == null || stateMachine == null)  return summonInfo;
            

	        var location = cell.Location;
	        var createRegion = mVisitor.TurnRegion;
            // During a clock bomb traverse, stateMachine must be a ClockBombTurnStateMachine or
            // the cast throws. The passed-in machine is still the one used for composite
            // invocation and the 2D registration below.
            TurnStateMachine tsm = mVisitor.IsClockBombTraverse
                ? ((ClockBombTurnStateMachine)stateMachine).OriginalTSM 
                : stateMachine;

            #region Primary
	        if (primary != NullSkillDef.Instance)
	        {
                primary.Region = createRegion;
                primary.SetLocation(location);
                
                primary = SkillUtils.ReplaceSkillDefForClockSkill(primary);
                
	            ISkill skill = SkillFactory.Create(primary);
	            // Only trap skills are recorded, and a UqId that is already present keeps its
	            // status.
	            mVisitor.TrapComboStatusManager.Register(skill);
                
	            skill.IsSummonedSkill = true;

                if (!mVisitor.IsClockBombTraverse)
                {
                    tsm.GetState("4C")
                       .RegisterInvokingSkill(skill, countMode: false);
                }

                // These cases are exclusive: both-counter skills use TurnState's own registration,
                // non-composite skills are registered at every InvokeTiming state, and composite
                // skills are invoked at once instead of scheduled.
                if (SkillUtils.IsBothCounter(skill))
                {
                    TurnState.RegisterBothCounter(tsm, skill);
                }
                else if (!primary.IsComposite)
                {
                    primary.InvokeTiming
                           .ForEach(state => tsm.GetState(state)
                                                .RegisterInvokingSkill(skill, countMode: false));
                }
                else
                {
                    skill.Invoke(skill, mVisitor, stateMachine);
                }

                if (mVisitor.IsClockBombTraverse && (primary.Type == SkillType.BUFF))
                {
                    stateMachine.GetState("2D")
                                .RegisterInvokingSkill(skill, countMode: false);
                }

	            tsm.AllSkills.Add(skill);
                TurnState.CreateLifeTimeSkillIfNeed(skill, tsm, mVisitor);
                // Only the primary skill is stored on the SummonInfo; the combo skill goes only
                // into AllSkills.
                summonInfo.CreatedSkill_Primary = skill;
            }
            #endregion
            #region Combo
	        if (secondary != NullSkillDef.Instance)
	        {
	            secondary.Region = createRegion;
	            secondary.SetLocation(location);

	            ISkill combo = SkillFactory.Create(secondary);

                // Unlike the primary, the combo is registered in 4E even during a clock bomb
                // traverse and is not given to the trap manager. A composite combo is neither
                // scheduled nor invoked here.
                tsm.GetState("4E")
                   .RegisterInvokingSkill(combo, countMode: false);

                if (!secondary.IsComposite)
	            {
	                secondary.InvokeTiming
	                .ForEach(state => tsm.GetState(state)
	                                     .RegisterInvokingSkill(combo, countMode: false));
	            }

	            tsm.AllSkills.Add(combo);
            }
            #endregion 
            
            return summonInfo;
        }

	    /// <summary>
	    /// When the summoned card's summon skill has no Summon target, adds an entry with that card
	    /// as both summoner and summoned, so a later Summon with its UqId finds an entry.
	    /// </summary>
	    public void AddCacheIfSummonedIsSummoner(
	        ISkillDef skillDef, ISkillDef comboDef, IBattleCard summoned)
	    {
	        ISkillDef summonerSkillDef =
	            (skillDef.Type == SkillType.SUMMON) ? skillDef :
	                (comboDef.Type == SkillType.SUMMON) ? comboDef : null;

	        if ((summonerSkillDef != null) && (summonerSkillDef.Summon == null))
	        {
	            _summonsCache.Add(new SummonCache(summoned, summoned));
	        }
	    }

        public SummonsRegistory Clone()
        {
            // Adds and clears on the clone don't reach this list, but the SummonCache entries are
            // shared.
            var summonCache = new List<SummonCache>(_summonsCache);
            return new SummonsRegistory(summonCache);
        }

        public void Destroy()
	    {
	        // Clears in place, which also empties any list returned earlier by GetSummonCache or
	        // BuildSummonCache, since they return this same instance.
	        _summonsCache.Clear();
	    }
	}
}
