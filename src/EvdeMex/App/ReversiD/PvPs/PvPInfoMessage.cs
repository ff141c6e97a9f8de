/*
 * Holds one PvP match's setup: initiative owner, stage asset, board, and both decks as raw JSON,
 * with a ToString that prints each on its own line.
 */
using SimpleJSON;

namespace EvdeMex.App.ReversiD.PvPs {
	public struct PvPInfoMessage {
		public string _initiativeOwner;
		public string _stageAssetId;
		public string _boardId;
		public JSONNode _deckHost;
		public JSONNode _deckGuest;
		public override string ToString () {
			return string.Format ("initiativeOwner:{0}\nstageAssetId:{1}\nboardId:{2}\ndeckHost\n{3}\ndeckGuest\n{4}", _initiativeOwner, _stageAssetId, _boardId, _deckHost, _deckGuest);
		}
	}
}
