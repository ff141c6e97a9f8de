/*
 * Othellonian PvP campaign: it keeps the base parsing, then overrides Id from its own key and
 * fixes the campaign type and tutorial bit.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableOthellonianPvPCampaignModel : AbstractPvPCampaignModel
	{
    public ImmutableOthellonianPvPCampaignModel(JSONNode node)
      :
      base(node)
    {
      CampaignType = PvPCampaignType.OTHELLONIAN;
      TutorialStatusBit = TutorialStatusBit.OTHELLONIAN_PVP_CAMPAIGN;
    }
    protected override void Parse(JSONNode node)
    {
      base.Parse(node);
      // Runs after base.Parse, so this key replaces any Id the base set.
      Id = ParseJSONValue<string>(node, "othellonian_pvp_cp_id", null);
    }
  }
}
