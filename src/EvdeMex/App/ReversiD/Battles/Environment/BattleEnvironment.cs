/*
 * Holds one static IBattleEnv. Instance creates a StandardBattleEnv on the first read or after
 * Destroy, and Recovery swaps in a given environment; passing null makes the next read create a
 * fresh one.
 */
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Environment
{
    public class BattleEnvironment
    {
        private static IBattleEnv _instance = null;
        public static IBattleEnv Instance
        {
            get
            {
				if(_instance == null) _instance =  StandardBattleEnv.Create();
                return _instance;
            }
        }

        public static void Destroy()
        {
            _instance = null;
        }

        public static void Recovery(IBattleEnv recoveriedEnv)
        {
            _instance = recoveriedEnv;
        }

    }
}
