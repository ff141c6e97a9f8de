/*
 * Holds the tutorial_status string from JSON, or null when the field is absent.
 */
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models {
    public class ImmutableTutorialProgressModel : AppModel {
        public ImmutableTutorialProgressModel(SimpleJSON.JSONNode node) {
            this.TutorialStatus = ParseJSONValue<string>(node, "tutorial_status", null);
        }


        // チュートリアル状態
        public string TutorialStatus {
            get; protected set;
        }

    }
}
