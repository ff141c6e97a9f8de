/*
 * Wraps the response to a purchase sync. From one node it builds rewards, slot changes, currency
 * counts, tutorial status, a fresh sale list and result messages, each sub-model reading its own
 * keys from that same node.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutablePurchaseSyncModel : AppModel
	{
		public ImmutablePurchaseSyncModel(JSONNode node)
		{
			Parse(node);
		}

		public ImmutableDistRewardsModel DistRewards
		{
			get;
			private set;
		}

		public int VC
		{
			get;
			private set;
		}

		public ImmutableBeforeAfterModel<int> MaxBoxSlot
		{
			get;
			private set;
		}

		public int VCCountPaid
		{
			get;
			private set;
		}

		public int VCCountFree
		{
			get;
			private set;
		}

		public string TutorialStatus { get; private set; }

		public ImmutablePurchaseSaleListModel NewSaleList { get; private set; }

		public ResultMessageListModel ResultMessageList { get; private set; }

		private void Parse(JSONNode node)
		{
			DistRewards = new ImmutableDistRewardsModel(node);

			// MaxBoxSlot is built only when "max_box_slot_before" is present, and otherwise stays
			// null. Callers must null-check it.
			if (ValidateJSONValue(node, "max_box_slot_before"))
			{
				MaxBoxSlot = new ImmutableBeforeAfterModel<int>(node, "max_box_slot", 0);
			}

			VCCountPaid = ParseJSONValue<int>(node, "vc_count_paid", 0);
			VCCountFree = ParseJSONValue<int>(node, "vc_count_free", 0);
			// VC is the sum of paid and free. For example, 120 paid and 30 free give VC 150.
			VC = VCCountPaid + VCCountFree;

      TutorialStatus = ParseJSONValue<string>(node, "tutorial_status", null);

			// The whole node is passed in, so the sale list reads this response's "sale" and
			// optional "structure_pack" keys.
			NewSaleList = new ImmutablePurchaseSaleListModel(node);

			ResultMessageList = new ResultMessageListModel(node);
		}
	}
}
