/*
 * Describes one evolution option of a card: the target card id, the evolution type and the release
 * time, all parsed from JSON. Create turns each child of a JSON array into one of these and
 * returns null for a null array. WasReleased includes the boundary, so a release time of 100
 * counts as released at now = 100. A missing release_time (0) counts as released for any
 * non-negative now.
 */
using System.Linq;

using SimpleJSON;

using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Common.Essentials {
    public class ImmutableEvolutionTypeModel : AppModel {
        public ImmutableEvolutionTypeModel(JSONNode node) {
            Parse(node);
        }

        public static ImmutableEvolutionTypeModel [] Create(JSONArray ary) {
            if (ary == null) {
                return null;
            }

            return ary.Childs.Select(node => { return new ImmutableEvolutionTypeModel(node); }).ToArray();
        }

        public string CardId { get; private set; }

        public EvolutionType EvoType { get; private set; }

        public double ReleaseTime { get; private set; }

        public bool WasReleased(double now) {
            return this.ReleaseTime <= now;
        }

        void Parse(JSONNode node) {
            CardId = ParseJSONValue(node, "card_id", (string)null);
            EvoType = ParseEnum(node, "evolution_type", EvolutionType.UNKNOWN);
            ReleaseTime = ParseJSONValue(node, "release_time", 0d);
        }
    }
}
