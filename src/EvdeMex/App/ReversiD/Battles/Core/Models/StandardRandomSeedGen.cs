/*
 * Builds RandomSeed values from a battle number and turn count fixed at construction, combined
 * with a skill's unique id and primary flag. The parameterless constructor leaves the battle
 * number null and the turn count zero.
 */
using System;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class StandardRandomSeedGen : IRandomSeedGen
    {
        private readonly string _battleNo;
        private readonly int _turnCount;
        
        public StandardRandomSeedGen()
        {            
        }
        
        public StandardRandomSeedGen(string battleNo, int turnCount)
        {
            _battleNo = battleNo;
            _turnCount = turnCount;
        }
        
        public RandomSeed GetRandomSeed(string skillUqID, bool isSkillPrimary)
        {            
            var seed = new RandomSeed(_battleNo, skillUqID, isSkillPrimary, _turnCount);
            return seed;
        }


        public RandomSeed GetRandomSeedForQuestionCell()
        {            
            // Question-cell seeds pass a null skill id and false, so they differ from skill seeds
            // only in those two arguments.
            var seed = new RandomSeed(_battleNo, null, false, _turnCount);
            return seed;
        }
        
        public int NewGuid()
        {
            // This hashes a fresh Guid, so unlike the seeds it is not reproducible from battle and
            // turn.
            return Guid.NewGuid().GetHashCode();
        }
    }
}
