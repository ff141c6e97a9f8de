/*
 * A helper user entry. It extends the user parse with a helper token, a relation, and an optional
 * helper card. IsFriend is set from the relation, so the relation overrides whatever the base
 * parse assigned.
 */
using System.Runtime.CompilerServices;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Models
{
	public class BattleHelperModel : UserModel, IBattleHelper, IUser
	{
		public HelperRelation Relation
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public string HelperToken
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public ImmutableCardModel HelperCard
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public BattleHelperModel(JSONNode node)
			: base(node)
		{
		}

		protected override void Parse(JSONNode node)
		{
			base.Parse(node);
			HelperToken = AppModel.ParseJSONValue(node, "helper_token", string.Empty);
			Relation = AppModel.ParseEnum(node, "relation", HelperRelation.UNKNOWN);
			// Only the FRIEND relation marks the helper as a friend.
			base.IsFriend = Relation == HelperRelation.FRIEND;
			if (AppModel.ValidateJSONValue(node, "helper_card"))
			{
				// "helper" is written into the incoming JSON as the card's card_uqid before the
				// card is built. This changes the caller's node. HelperCard stays null when no
				// "helper_card" is present.
				node["helper_card"]["card_uqid"] = "helper";
				HelperCard = new ImmutableCardModel(node["helper_card"]);
			}
		}
	}
}
