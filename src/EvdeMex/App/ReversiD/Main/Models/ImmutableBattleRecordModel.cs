/*
 * Builds battle totals for each record type from a JSON node. The constructor parses once: it
 * walks every RecordType value and reads a child object whose key is the lower-cased enum name.
 * GetBattleCount then answers lookups from the resulting dictionary. RecordCount holds the battle
 * total, the win total and the win rate derived from them.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	public class RecordCount {
		public RecordCount() {
		}

		public int BattleCount {
			get;
			set;
		}

		public int BattleWonCount {
			get;
			set;
		}

		public float WonRate {
			get;
			set;
		}
	}

	/// <summary>
	/// Immutable battle record model.
	/// </summary>
	public class ImmutableBattleRecordModel : AppModel {
		private Dictionary<RecordType, RecordCount> mRecordCounts;
		/// <summary>
		/// Initializes a new instance of the <see cref="ImmutableBattleRecordModel"/> class.
		/// </summary>
		/// <param name="node">Node.</param>
		public ImmutableBattleRecordModel(JSONNode node) {
			Parse(node);
		}

		public RecordCount GetBattleCount(RecordType type) {
			if (mRecordCounts.ContainsKey(type)) {
				return mRecordCounts[type];
			}
			// A type whose key was absent gets a fresh zeroed RecordCount rather than null, so
			// callers need no null check.
			return new RecordCount();
		}

		#region Privates

		/// <summary>
		/// Parse the specified node.
		/// </summary>
		/// <param name="node">Node.</param>
		private void Parse(JSONNode node) {
			mRecordCounts = new Dictionary<RecordType, RecordCount>();

			foreach (RecordType each in Enum.GetValues(typeof(RecordType))) {
				SetRecordCount(each, node);
			}
		}

		private void SetRecordCount(RecordType type, JSONNode node) {
			string key = type.ToString().ToLowerInvariant();
			if (!ValidateJSONValue(node, key)) {
				return;
			}
			var countObject = new RecordCount();
			countObject.BattleCount = ParseJSONValue<int>(node[key], "battle_count", 0);
			countObject.BattleWonCount = ParseJSONValue<int>(node[key], "battle_won_count", 0);
			// The positive-count guard avoids dividing by zero, and WonRate then stays 0; for
			// example, 7 wins out of 10 battles gives 0.7.
			if (countObject.BattleCount > 0) {
				countObject.WonRate = (float)countObject.BattleWonCount / (float)countObject.BattleCount;
			}
			mRecordCounts.Add(type, countObject);
		}
		#endregion
	}
}
