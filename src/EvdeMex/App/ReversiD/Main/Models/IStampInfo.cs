/*
 * Extends a stamp with a category, obtained and new flags, and how-to-get text.
 */
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IStampInfo : IStamp
	{
		int CategoryId{ get; }
		bool IsGet{ get; }
		bool IsNew{ get; }
		string HowToGet{ get; }
	}
}
