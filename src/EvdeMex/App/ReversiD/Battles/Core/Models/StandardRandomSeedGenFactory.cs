/*
 * Creates StandardRandomSeedGen instances, either bound to a battle number and turn count or with
 * the parameterless constructor's unset defaults.
 */
using EvdeMex.App.ReversiD.Battles.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class StandardRandomSeedGenFactory : IRandomSeedGenFactory
    {
        public IRandomSeedGen Create(string battleNo, int turnCount)
        {
            return new StandardRandomSeedGen(battleNo, turnCount);
        }

        public IRandomSeedGen Create()
        {
            return new StandardRandomSeedGen();
        }
    }
}
