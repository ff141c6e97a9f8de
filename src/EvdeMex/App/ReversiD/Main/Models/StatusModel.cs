/*
 * Reads a server status and a message from a node, using key names supplied by the caller, and
 * flags maintenance when the status equals "maintenance". A missing status defaults to "ok". The
 * parameterless constructor leaves Status and Message null and maintenance off.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class StatusModel : AppModel, IStatus
	{
		string mStatusKey;
		string mMessageKey;

		public StatusModel()
		{
			IsMaintenance = false;
		}

		public StatusModel(string statusKey, string messageKey, JSONNode node)
		{
			// The keys must be stored before Parse runs, because Parse reads them.
			mStatusKey = statusKey;
			mMessageKey = messageKey;

			Parse(node);
		}

		public bool IsMaintenance {
			get;
			private set;
		}

		public string Message
		{
			get;
			private set;
		}

		public string Status
		{
			get;
			private set;
		}

		protected virtual void Parse (JSONNode node)
		{
			Status = ParseJSONValue (node, mStatusKey, "ok");
			IsMaintenance = Status == "maintenance";
			Message = ParseJSONValue (node, mMessageKey, string.Empty);
		}
	}
}
