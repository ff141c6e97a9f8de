/*
 * Parses a prize's level, its previous level and its reset time from JSON; the level cap is passed
 * in and is 5 when omitted. A level of 0 reads as empty, and -1, the fallback when no level key is
 * present, reads as disabled.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class PrizeModel : AppModel, IPrize
	{
		public PrizeModel(JSONNode node, int maxLevel = 5)
		{
			// Reads "level" when that key validates; otherwise it reads "level_after".
			var keyLevel = ValidateJSONValue(node, "level") ? "level" : "level_after";
			Level = ParseJSONValue(node, keyLevel, -1);
			ResetTime = ParseJSONValue(node, "reset_time", 0d);

			MaxLevel = maxLevel;
            LevelBefore = ParseJSONValue(node, "level_before", -1);
        }

		public int Level
		{
			get;
			private set;
		}

		public int MaxLevel
		{
			get;
			private set;
		}

        public int LevelBefore
        {
            get;
            private set;
        }

        public double ResetTime
		{
			get;
			private set;
		}

		public bool IsEmpty
		{
			get
			{
				return Level == 0;
			}
		}

		public bool IsDisabled
		{
			get
			{
				return Level == -1;
			}
		}
	}
}
