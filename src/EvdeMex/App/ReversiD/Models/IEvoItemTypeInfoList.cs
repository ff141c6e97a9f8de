/*
 * An indexed list of type infos that also looks up the order for a type string.
 */
namespace EvdeMex.App.ReversiD.Models
{
	public interface IEvoItemTypeInfoList
	{
		int Count { get; }
		IEvoItemTypeInfo this[int index] { get; }
		int GetTypeOrder(string typeStr);
	}
}
