/*
 * Reads two update flags from JSON, each false when missing. The setters are protected so that a
 * subclass can clear the flags after the content has been read.
 */
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models {
    public class ImmutableSummaryModel : AppModel {
        public ImmutableSummaryModel(SimpleJSON.JSONNode jsonNode) {
            this.NewsUpdate = ParseJSONValue(jsonNode, "news_update", false);
            this.ReversiChannelUpdate = ParseJSONValue(jsonNode, "reversi_ch_update", false);
        }
        
        public bool NewsUpdate {
            get; protected set;
        }


        public bool ReversiChannelUpdate {
            get; protected set;
        }
    }
}
