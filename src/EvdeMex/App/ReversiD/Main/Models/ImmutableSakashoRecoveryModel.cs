/*
 * Parses a recovery response string into two lists: balances from every entry under "success",
 * each tagged with that entry's product id, and error models from every entry under "error".
 * Either list is empty when its key is missing.
 */
using System.Collections.Generic;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using System;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableSakashoRecoveryModel : AppModel
	{
		public ImmutableSakashoRecoveryModel(string data)
		{
			JSONNode node = JSONNode.Parse(data);

			Parse(node);
		}

		public double SakashoCurrentTime { get; protected set; }
		public List<ImmutableSakashoBalanceModel> Balances { get; private set; }


		/// <summary>
		/// Null when there are no balances. Otherwise it returns the last balance of the last
		/// success entry.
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

		public List<ImmutuableSakashoRevoeryErrorModel> Errors { get; private set; }

		/// <summary>
		/// Calls LastBalance, which can be null.
		/// </summary>
		public override string ToString()
		{
			return
				string.Format(
				"[ImmutableSakashoRecoveryModel:\nSakashoCurrentTime = {0},\nBalances.Count = {1},\nLastBalance ={2},\nErrors.Count = {3}]",
				SakashoCurrentTime, Balances.Count, LastBalance, Errors.Count);
		}

		private void Parse(JSONNode node)
		{
			Balances = new List<ImmutableSakashoBalanceModel>();
			Errors = new List<ImmutuableSakashoRevoeryErrorModel>();

			if (ValidateJSONValue(node, "success"))
			{
				JSONArray success = node["success"].AsArray;

				for (int i = 0; i < success.Count; i++)
				{
					JSONNode successItem = success[i];
					// Each success entry carries its own product id, so balances from different
					// entries can carry different ProductIds.
					int productId = ParseJSONValue<int>(successItem, "product_id", 0);
					JSONNode response = successItem["response"];
					JSONArray balances = response["balances"].AsArray;

					// Balances from all success entries are flattened into one list in array
					// order.
					for (int j = 0; j < balances.Count; j++)
					{
						ImmutableSakashoBalanceModel model = new ImmutableSakashoBalanceModel(productId, balances[j]);
						Balances.Add(model);
					}
				}
			}
      
			if (ValidateJSONValue(node, "error"))
			{
				JSONArray error = node["error"].AsArray;

				for (int i = 0; i < error.Count; i++)
				{
					ImmutuableSakashoRevoeryErrorModel model = new ImmutuableSakashoRevoeryErrorModel(error[i]);
					Errors.Add(model);
				}
			}
		}
	}
}
