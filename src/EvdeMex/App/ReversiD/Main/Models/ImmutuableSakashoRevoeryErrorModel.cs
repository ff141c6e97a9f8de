/*
 * One recovery error entry: the product id and the error code, both kept as strings.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutuableSakashoRevoeryErrorModel : AppModel
	{
		public ImmutuableSakashoRevoeryErrorModel(JSONNode node)
		{
			// Both values default to null when their keys are missing. Here the product id is a
			// string, unlike the int in balance models.
			ProductId = ParseJSONValue<string>(node, "product_id", null);
			ErrorCode = ParseJSONValue<string>(node, "recovery_error_code", null);
		}

		public string ProductId { get; private set; }
		public string ErrorCode { get; private set; }

		public override string ToString()
		{
			return string.Format("[ImmutuableSakashoRevoeryErrorModel:\nProductId={0}, ErrorCode={1}]", ProductId, ErrorCode);
		}
	}
}
