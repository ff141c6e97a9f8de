/*
 * Maps an evolution item type to its string form, label and sort order.
 */
using System;

namespace EvdeMex.App.ReversiD.Models
{
	public interface IEvoItemTypeInfo
	{
		EvolutionItemType Type { get; }
		string TypeStr { get; }
		string Label { get; }
		int Order { get; }
	}
}
