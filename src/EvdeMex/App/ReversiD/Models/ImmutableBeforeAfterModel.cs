using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Models {
	/// <summary>
	/// Before After model.
	/// </summary>
	public class ImmutableBeforeAfterModel<T>: AppModel {
		/// <summary>
		/// Gets the before.
		/// </summary>
		/// <value>The before.</value>
		public T Before{
			get;
			private set;
		}

		/// <summary>
		/// Gets the after.
		/// </summary>
		/// <value>The after.</value>
		public T After{
			get;
			private set;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImmutableBeforeAfterModel{T}"/> class.
		/// </summary>
		/// <param name="before">Before.</param>
		/// <param name="after">After.</param>
		public ImmutableBeforeAfterModel(T before, T after) {
			Before = before;
			After = after;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImmutableBeforeAfterModel{T}"/> class.
		/// </summary>
		/// <param name="node">Node.</param>
		/// <param name="keyPrefix">Key prefix.</param>
		/// <param name="defaultValue">Default value.</param>
		public ImmutableBeforeAfterModel(JSONNode node, string keyPrefix, T defaultValue) {
			// The keys are built from the prefix, e.g. "gold" reads "gold_before" and
			// "gold_after". Each key that is missing takes defaultValue on its own.
			Before = ParseJSONValue<T>(node, keyPrefix + "_before", defaultValue);
			After = ParseJSONValue<T>(node, keyPrefix + "_after", defaultValue);
		}

		public override string ToString() {
			return string.Format("[ImmutableBeforeAfterModel: Before={0}, After={1}]", Before, After);
		}
	}
}
