using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// Immutable element correction model.
	/// </summary>
	public class ImmutableElementCorrectionModel : AppModel, IElementCorrection {

		/// <summary>
		/// Initializes a new instance of the <see cref="ImmutableElementCorrectionModel"/> class.
		/// </summary>
		/// <param name="jsonNode">Json node.</param>
		public ImmutableElementCorrectionModel(JSONNode jsonNode) {
			Parse(jsonNode);
		}

		/// <summary>
		/// Element correction ID.
		/// </summary>
		/// <value>The element correction ID.</value>
		public string ElementCorrectionID{
			get;
			private set;
		}

		/// <summary>
		/// God HP coefficient.
		/// </summary>
		/// <value>The god hp coefficient.</value>
		public float GodHPCoefficient{
			get;
			private set;
		}

		/// <summary>
		/// God attack coefficient.
		/// </summary>
		/// <value>The god attack coefficient.</value>
		public float GodAttackCoefficient{
			get;
			private set;
		}

		/// <summary>
		/// Evil HP coefficient.
		/// </summary>
		/// <value>The evil hp coefficient.</value>
		public float EvilHPCoefficient{
			get;
			private set;
		}

		/// <summary>
		/// Evil attack coefficient.
		/// </summary>
		/// <value>The evil attack coefficient.</value>
		public float EvilAttackCoefficient{
			get;
			private set;
		}

		/// <summary>
		/// Dragon HP coefficient.
		/// </summary>
		/// <value>The dragon hp coefficient.</value>
		public float DragonHPCoefficient{
			get;
			private set;
		}

		/// <summary>
		/// Dragon attack coefficient.
		/// </summary>
		/// <value>The dragon attack coefficient.</value>
		public float DragonAttackCoefficient{
			get;
			private set;
		}

		/// <summary>
		/// Parse the specified jsonNode.
		/// </summary>
		/// <param name="node">JsonNode.</param>
		private void Parse(JSONNode node) {
			// A null node leaves every property at its type default, so the coefficients stay 0
			// and the ID stays null, not the 1.0 and empty-string fallbacks below.
			if (node == null) {
				return;
			}
			ElementCorrectionID = ParseJSONValue<string>(node, "element_correction_id", string.Empty);
			// A missing key falls back to 1.0 so that multiplying a stat by it leaves the stat
			// unchanged; 0 would wipe the stat out.
			GodHPCoefficient = ParseJSONValue<float>(node, "god_hp_coefficient", 1.0f);
			GodAttackCoefficient = ParseJSONValue<float>(node, "god_attack_coefficient", 1.0f);
			EvilHPCoefficient = ParseJSONValue<float>(node, "evil_hp_coefficient", 1.0f);
			EvilAttackCoefficient = ParseJSONValue<float>(node, "evil_attack_coefficient", 1.0f);
			DragonHPCoefficient = ParseJSONValue<float>(node, "dragon_hp_coefficient", 1.0f);
			DragonAttackCoefficient = ParseJSONValue<float>(node, "dragon_attack_coefficient", 1.0f);
		} 
	}
}
