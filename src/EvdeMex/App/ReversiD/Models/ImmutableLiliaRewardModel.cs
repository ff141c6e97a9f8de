/*
 * Parses one Lilia reward entry: its count, title, text, an optional new status and the status bit
 * named by its type. CreateIfExists scans a reward array and returns the first entry whose type
 * equals the requested string. CreateWithMessage builds a model from a node and then overrides its
 * NewLiliaStatus.
 */
using SimpleJSON;
using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Models {
	/// <summary>
	/// リリア配信の報酬
	/// </summary>
	public class ImmutableLiliaRewardModel : AppModel {
		public ImmutableLiliaRewardModel(JSONNode node) {
			Parse(node);
		}

		/// <summary>
		/// Vのかけらの獲得数
		/// </summary>
		public int VCCount {
			get;
			private set;
		}

		/// <summary>
		/// リリアのつぶやきのタイトル
		/// </summary>
		public string Title{
			get;
			private set;
		}

		/// <summary>
		/// リリアのつぶやきの本文
		/// </summary>
		public string Message {
			get;
			private set;
		}

		/// <summary>
		/// 参照されているビットのインデックス
		/// </summary>
		public LiliaStatusBit TargetBit {
			get;
			private set;
		}

		/// <summary>
		/// NewLiliaStatus を設定する必要があるならば理想値が入っている
		/// </summary>
		/// <value>The new lilia status.</value>
		public string NewLiliaStatus {
			get;
			private set;
		}

		public override string ToString ()
		{
			string format = "[ImmutableLiliaRewardModel: VCCount={0}, Title={1}, Message={2}, TargetBit={3}, NewLiliaStatus={4}]";
			return string.Format(format, VCCount, Title, Message, TargetBit, NewLiliaStatus);
		}

		private void Parse(JSONNode node) {
			VCCount = ParseJSONValue<int>(node, "vc", 0);
			Title = ParseJSONValue<string>(node, "title", string.Empty);
			Message = ParseJSONValue<string>(node, "text", string.Empty);
			NewLiliaStatus = ParseJSONValue<string>(node, "lilia_status", null);
			string type = ParseJSONValue<string>(node, "type", null);
			if (!string.IsNullOrEmpty(type) && type.Contains("lilia_")) {
				try {
					// Substring(6) drops the six characters of lilia_, so lilia_3 gives index 3;
					// indexes above 6 leave TargetBit at its default.
					int index = int.Parse(type.Substring(6)); // lilia_X X は0-6
					if (index <= 6) {
						TargetBit = (LiliaStatusBit)index;
					}
				} catch (Exception) {
					// A non-numeric suffix makes int.Parse throw, which maps the entry to UNKNOWN.
					TargetBit = LiliaStatusBit.UNKNOWN;
				}
			} else {
				TargetBit = LiliaStatusBit.UNKNOWN;
			}
		}

		public static ImmutableLiliaRewardModel CreateIfExists(string destType, JSONNode rewards) {
			// SimpleJSON's AsArray yields null for a node that is not an array, so such input
			// returns null.
			if (rewards == null || rewards.AsArray == null) {
				return null;
			}

			var array = rewards.AsArray;
			if (array == null) {
				return null;
			}

			foreach (JSONNode node in array) {
				var type = ParseJSONValue<string>(node, "type", null);
				// Plain string equality; when several entries share a type, only the first is
				// returned.
				if (type == destType) {
					return new ImmutableLiliaRewardModel(node);
				}
			}
			return null;
		}

		public static ImmutableLiliaRewardModel CreateWithMessage(string newStatus, JSONNode node) {
			// The initializer runs after the constructor's Parse, so newStatus replaces any
			// lilia_status read from the node.
			return new ImmutableLiliaRewardModel(node) {
				NewLiliaStatus = newStatus,
			};
		}
	}
}
