/*
 * Turns a JSON array of Othellonian PvP campaigns into a list of campaign models and returns the
 * first usable one.
 */
using SimpleJSON;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableOthellonianPvPCampaignListModel : AppModel
	{
    protected List<ImmutableOthellonianPvPCampaignModel> mList;

    public ImmutableOthellonianPvPCampaignListModel(JSONNode node)
    {
      mList = new List<ImmutableOthellonianPvPCampaignModel>();
      Parse(node);

    }
    /// <summary>
    /// Returns null when nothing is usable. Usability comes entirely from each campaign's own
    /// Usable check, and the array order breaks ties.
    /// </summary>
    public ImmutableOthellonianPvPCampaignModel GetUsableCampaign()
    {
      return mList.FirstOrDefault(cp => cp.Usable());
    }

    private void Parse(JSONNode node)
    {
      // Leaves the list empty but non-null, so GetUsableCampaign still works on a null node.
      if (node == null)
      {
        return;
      }
      JSONArray arrayNode = node.AsArray;
      foreach (JSONNode campaign in arrayNode)
      {
        mList.Add(new ImmutableOthellonianPvPCampaignModel(campaign));
      }
    }
	}
}
