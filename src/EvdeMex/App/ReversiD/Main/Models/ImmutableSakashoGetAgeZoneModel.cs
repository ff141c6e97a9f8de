/*
 * Maps the age threshold in a JSON string to a purchase age zone.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableSakashoGetAgeZoneModel : AppModel
	{
		public ImmutableSakashoGetAgeZoneModel(string json)
		{
			Parse(json);
		}

		public PurchaseAgeZone AgeZone { get; private set; }

		private void Parse(string json)
		{
			var parsed = JSONNode.Parse(json);
			// Only exact values match: 0 gives RANGE_1, 16 gives RANGE_2 and 20 gives RANGE_3. Any
			// other value, such as 18, gives UNKNOWN.
			switch (parsed["age_ge"].AsInt)
			{
				case 0:
					AgeZone = PurchaseAgeZone.RANGE_1;
					break;
				case 16:
					AgeZone = PurchaseAgeZone.RANGE_2;
					break;
				case 20:
					AgeZone = PurchaseAgeZone.RANGE_3;
					break;
				default:
					AgeZone = PurchaseAgeZone.UNKNOWN;
					break;
			}
		}
	}
}
