/*
 * Net cafe flavour of a PvP campaign: it fixes the campaign type and tutorial bit, reads its id
 * and code from JSON, and adds the code to the base usability check.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableNetCafeCampaignModel : AbstractPvPCampaignModel
	{
    public ImmutableNetCafeCampaignModel(JSONNode node)
      :
      base(node) 
    { 
      CampaignType = PvPCampaignType.NETCAFE;
      TutorialStatusBit = TutorialStatusBit.NETCAFE_CAMPAIGN;
    }
    public string Code { get; private set; }



    public override bool Usable()
    {
      // Code has null as its parse default, so a campaign whose JSON lacks netcafe_op_code never
      // counts as usable.
      return base.Usable() && (Code != null);
    }
    protected override void Parse(JSONNode node)
    {
      base.Parse(node);
      Id = ParseJSONValue<string>(node, "necafe_cp_id", null);
      Code = ParseJSONValue<string>(node, "netcafe_op_code", null);
    }
  }
}
