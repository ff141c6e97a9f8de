/*
 * Plays battle audio through AudioUtils. BattleVoice remembers the boss deck's HP fraction between
 * calls in a static field and speaks only when that fraction falls. BattleBGM picks the wave music
 * or the ending music from BattleEnvironment. Each method returns a routine, and the sound plays
 * only when that routine runs.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles
{
    /// <summary>
    /// The boss's voice: what it says when hit, by how much of its HP is left.
    /// </summary>
    public static class BattleVoice
    {
        /// <summary>
        /// The HP fraction seen at the last call. Before Initialize it is 0, and since no rate is
        /// below 0, no voice plays.
        /// </summary>
        private static float _lastRate;

        public static void Initialize()
        {
            // Resets to full HP; this must run for each battle, because the field is static.
            _lastRate = 1f;
        }

        public static IEnumerator SayBossVoice(IBattleCard boss, IDeck deck)
        {
            return Routine2.Func(() =>
            {
                // A TotalHP of 0 or less would break the division below, so the routine stops
                // silently in that case.
                if (boss == null || deck == null || deck.TotalHP <= 0 || !boss.HasRichVoice)
                {
                    return;
                }
                // For example, 250 of 1000 gives 0.25, which is at most 0.3, so the voice says
                // "pinch"; 700 of 1000 gives 0.7, so it says "damage".
                var rate = (float)deck.CurrentHP / deck.TotalHP;
                if (rate < _lastRate)
                {
                    AudioUtils.PlayBattleVoice(boss.CharacterVoice, rate <= 0.3f ? "pinch" : "damage");
                }
                // The rate is stored even when it goes up after a heal, so the next drop is
                // measured from the healed value.
                _lastRate = rate;
            });
        }
    }

    /// <summary>
    /// The music of the battle: that of the wave while it is fought, and the ending after it.
    /// </summary>
    public static class BattleBGM
    {
        public static IEnumerator PlayBattleBGM(GameMaster gameMaster)
        {
            return Routine2.Func(() =>
            {
                var bgm = BattleEnvironment.Instance.GetSpecificBGM(gameMaster.Battle.WaveID);
                // An empty or null name means the wave has no music of its own, and the current
                // music keeps playing.
                if (!string.IsNullOrEmpty(bgm))
                {
                    AudioUtils.PlayBGM(bgm);
                }
            });
        }

        public static IEnumerator PlayEndingSound(GameMaster gameMaster)
        {
            return Routine2.Func(() =>
            {
                var env = BattleEnvironment.Instance;
                // The win music also plays on a clear, because the choice follows IsWinOrClear.
                var bgm = gameMaster.Battle.IsWinOrClear ? env.WinBgm : env.LoseBgm;
                if (!string.IsNullOrEmpty(bgm))
                {
                    AudioUtils.PlayBGM(bgm);
                }
            });
        }
    }
}
