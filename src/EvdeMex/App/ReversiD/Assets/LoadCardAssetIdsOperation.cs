/*
 * Gathers the set of card asset ids to preload: ids from the static preload list right away, plus
 * ids returned by the card box asset API. The HashSet drops duplicates between the two sources.
 * The operation counts as done only after the API succeeds; an API failure stores its text in
 * m_Error instead.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Assets
{
	public class LoadCardAssetIdsOperation : AssetAsyncOperation
	{
		public HashSet<string> assetIds { get; private set; }

		/// <summary>
		/// Becomes true only in the API success callback; IsDone reports this, so a failed call
		/// never marks the operation done.
		/// </summary>
		private bool m_IsAPISuccess;

		public LoadCardAssetIdsOperation() : base()
		{
			assetIds = new HashSet<string>();
			m_IsAPISuccess = false;
			MergeAssetIds(StaticData.Instance.PreloadCardAssets);
			CardBoxAssetInfoAPI apiObj = new CardBoxAssetInfoAPI(UserManager.Instance.Session);
			apiObj.RegisterCallback(delegate (AppAPI sender, JSONArray cardboxAssets)
			{
				m_IsAPISuccess = true;
				MergeAssetIds(cardboxAssets);
			}, delegate (AppAPI sender, APIError apiError)
			{
				m_Error = apiError.ToString();
			});
			apiObj.Send();
		}

		private void MergeAssetIds(JSONArray jsonArray)
		{
			// A null response array is ignored.
			if (assetIds == null || jsonArray == null)
			{
				return;
			}
			for (int i = 0, n = jsonArray.Count; i < n; i++)
			{
				assetIds.Add(jsonArray[i].Value);
			}
		}
		protected override bool IsDone()
		{
			return m_IsAPISuccess;
		}
	}
}
