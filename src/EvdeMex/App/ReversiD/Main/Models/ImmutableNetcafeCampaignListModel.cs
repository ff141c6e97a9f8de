/*
 * Turns a JSON array of net cafe campaigns into a list of campaign models and hands out the first
 * one that reports itself usable. A null node leaves the list empty.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableNetCafeCampaignListModel : AppModel
	{
    protected List<ImmutableNetCafeCampaignModel> mList;

    public ImmutableNetCafeCampaignListModel(JSONNode node)
    {
      mList = new List<ImmutableNetCafeCampaignModel>();
      Parse(node);
    }

    /// <summary>
    /// Returns null when the list is empty or no entry is usable. When several are usable, the
    /// order of the JSON array decides which one is returned.
    /// </summary>
    public ImmutableNetCafeCampaignModel GetUsableCampaign()
    {
      return mList.FirstOrDefault(cp => cp.Usable());
    }

    private void Parse(JSONNode node)
    {
      if (node == null)
      {
        return;
      }
      JSONArray arrayNode = node.AsArray;
      foreach (JSONNode campaign in arrayNode)
      {
        mList.Add(new ImmutableNetCafeCampaignModel(campaign));
      }
    }

	}
}
