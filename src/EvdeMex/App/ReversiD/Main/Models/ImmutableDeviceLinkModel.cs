/*
 * Holds device-link data read from one JSON node: passcode, user id, passcode expiry, tutorial
 * status and result messages.
 */
using System.Runtime.CompilerServices;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableDeviceLinkModel : AppModel
	{
		public string Passcode { get; private set; }
		public string UserId { get; private set; }
		public double PasscodeExpire { get; private set; }
		public string TutorialStatus { get; private set; }
		public ResultMessageListModel ResultMessageList { get; private set; }

		public ImmutableDeviceLinkModel(JSONNode node)
		{
			this.Parse(node);
		}

		private void Parse(JSONNode node)
		{
			// The defaults are empty strings and 0.0, except for the tutorial status, whose
			// default is null, so that property can be null.
			this.Passcode = AppModel.ParseJSONValue<string>(node, "passcode", string.Empty);
			this.UserId = AppModel.ParseJSONValue<string>(node, "user_id", string.Empty);
			this.PasscodeExpire = AppModel.ParseJSONValue<double>(node, "passcode_expire", 0.0);
			this.TutorialStatus = AppModel.ParseJSONValue<string>(node, "tutorial_status", null);
			this.ResultMessageList = new ResultMessageListModel(node);
		}
	}
}
