/*
 * Turns a battle number, turn count, primary flag and skill id into a repeatable integer seed: it
 * joins them into a comma-separated text, then sums one pseudo-random draw per character.
 */
using System;
using System.Linq;
using System.Text;

namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public class RandomSeed
    {
        private string _info;

        public RandomSeed(string battleNo, string skill_quid, bool isSkillPrimary, int turnCount)
        {
            try
            {
                var sb = new StringBuilder();

                if (!string.IsNullOrEmpty(battleNo))
                {
                    sb.Append(battleNo);
                }
                // Commas are appended even for empty parts: battle "B7", turn 3, primary and skill
                // "Q1" give "B7,3,True,Q1".
                sb.Append(",");
                sb.Append(turnCount.ToString());
                sb.Append(",");
                sb.Append(isSkillPrimary.ToString());
                sb.Append(",");
                if (!string.IsNullOrEmpty(skill_quid))
                {
                    sb.Append(skill_quid);
                }
                Seed = GenerateSeed(sb);

                _info = sb.ToString();
            }
            catch (Exception)
            {
                // On any failure Seed falls back to 0 and _info stays null.
                Seed = 0;
            }

        }
        public int Seed { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} {1}", _info, Seed);
        }

        /// <summary>
        /// Each character's code seeds its own System.Random and adds Next(1000), a value from 0 to
        /// 999, so the seed is at most 999 times the text length.
        /// </summary>
        private int GenerateSeed(StringBuilder sb)
        {
            if (sb.Length == 0)
            {
                return 0;
            }

            int seed = 0;
            for (int i = 0; i < sb.Length; i++)
            {
                Random r = new Random((int)sb[i]);
                int response = r.Next(1000);
                seed += response;
            }
            return seed;
        }


    }
}
