/*
 * One currency balance entry from a purchase response. The caller supplies the product id, and the
 * entry's id, name, paid, free and total amounts, description and inventory ids come from JSON.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableSakashoBalanceModel : AppModel
	{
		/// <summary>
		/// ProductId comes from the caller, not from the balance JSON, so entries of one purchase
		/// share it.
		/// </summary>
		public ImmutableSakashoBalanceModel(int productId, JSONNode node)
		{
			ProductId = productId;
			Parse(node);
		}

		public int ProductId { get; private set; }
		public int Id { get; private set; }

		public string Name { get; private set; }
		public int Paid { get; private set; }
		public int Free { get; private set; }
		public int Total { get; private set; }

		public string Description { get; private set; }
		public JSONArray InventoryIds { get; private set; }

		/// <summary>
		/// Prints every parsed field but leaves out ProductId.
		/// </summary>
		public override string ToString()
		{
			return string.Format(
				"[ImmutableSakashoBalanceModel:\nId={0},\nName={1},\nPaid={2},\nTotal={3},\nFree={4},\nDescription={5},\nInventoryIds={6}]",
				Id, Name, Paid, Total, Free, Description, InventoryIds);
		}

		private void Parse(JSONNode node)
		{
			Description = ParseJSONValue<string>(node, "description", string.Empty);
			Free = ParseJSONValue<int>(node, "free", 0);
			Id = ParseJSONValue<int>(node, "id", 0);
			// InventoryIds stays null when the key is absent.
			if (ValidateJSONValue(node, "inventory_ids"))
			{
				InventoryIds = node["inventory_ids"].AsArray;
			}
			Name = ParseJSONValue<string>(node, "name", string.Empty);
			Paid = ParseJSONValue<int>(node, "paid", 0);
			Total = ParseJSONValue<int>(node, "total", 0);
		}
	}
}
