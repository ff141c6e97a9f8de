/*
 * Parses a purchase response string into the server time and the list of balances, each tagged
 * with the purchased product id.
 */
using System.Collections.Generic;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableSakashoPurchasedModel : AppModel
	{
		public ImmutableSakashoPurchasedModel(int productId, string data)
		{
			JSONNode node = JSONNode.Parse(data);

			// Assigned before Parse, because Parse passes ProductId into every balance it creates.
			ProductId = productId;

			Parse(node);
		}

		public int ProductId { get; protected set; }

		public double SakashoCurrentTime { get; protected set; }

		public List<ImmutableSakashoBalanceModel> Balances { get; private set; }

		/// <summary>
		/// Returns null when there are no balances. Otherwise it returns the entry last in the JSON
		/// array.
		/// </summary>
		public ImmutableSakashoBalanceModel LastBalance
		{
			get
			{
				if (Balances.Count == 0)
				{
					return null;
				}

				return Balances[Balances.Count - 1];
			}
		}

		public override string ToString()
		{
			return string.Format(
				"[ImmutableSakashoPurchasedModel:\nSakashoCurrentTime={0},\nBalances.Count={1}]",
				SakashoCurrentTime, Balances.Count
			);
		}

		private void Parse(JSONNode node)
		{
			SakashoCurrentTime = ParseJSONValue<double>(node, "SAKASHO_CURRENT_DATE_TIME", 0);

			// Always created, so Balances is non-null even when the response has no balances.
			Balances = new List<ImmutableSakashoBalanceModel>();
			if (ValidateJSONValue(node, "balances"))
			{
				JSONArray array = node["balances"].AsArray;

				for (int i = 0; i < array.Count; i++)
				{
					ImmutableSakashoBalanceModel model = new ImmutableSakashoBalanceModel(ProductId, array[i]);
					Balances.Add(model);
				}
			}
		}
	}
}
