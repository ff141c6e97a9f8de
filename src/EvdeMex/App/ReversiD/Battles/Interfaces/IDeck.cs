/*
 * Describes one side's deck in battle: its cards, leader, backstage and HP totals, with a total HP
 * that can be expanded and reset. Clone is paired with FixReference, which takes the full card
 * set. The Shuffle overloads take either an explicit order or an IRandomSeedGen, and one of them
 * also takes a helper card.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	/// <summary>
	/// インタフェース：デッキ
	/// </summary>
	public interface IDeck
	{
		int TotalHP { get; }
		int CurrentHP { get; set; }
		bool IsExpandedTotalHP { get; }
		bool IsEmpty { get; }
		IBackStage BackStage { get; }

		IBattleCard Leader { get; }
		List<IBattleCard> Cards { get; set;}
		List<IBattleCard> AllCards { get; }
		List<IBattleCard> RestCards { get; }

		Region Region { get; }
		float HPPercent { get; }
		int OriginalTotalHP{ get; }
		bool HasRestCard {get;}
		float Per { get; }

		void InitializeBackStage();

		IBattleCard RemoveThenDrawOne();
		void SetRegion(Region region);

		/// <summary>
		/// add extra point
		/// </summary>
		/// <param name="self_TotalHP"></param>
		void ExpandTotalHP(int self_TotalHP);

		IBattleCard this [int index]{ get; }
		int Id { get; }
		int TotalATK { get; }

		IDeck Clone();

		void FixReference(IEnumerable<IBattleCard> allCards);

		void ResetAllSkills ();
		/// <summary>
		/// RemovePresetCards and every Shuffle overload return an IDeck rather than void, so
		/// callers go on with the returned deck.
		/// </summary>
		IDeck RemovePresetCards (int[] indexes);

		IBattleCard GetCardByIndex (int presetCharacterIndex);

		JSONClass ToJSON_simple () ;

		void Replace (JSONNode shuffledDeck_Guest);

		IDeck Shuffle (List<int> order);
		IDeck Shuffle (IRandomSeedGen rgen);

		IDeck Shuffle(IBattleCard helper, IRandomSeedGen rgen);

		void ResetExpandedHP ();

		int RecoverHP();

		void SetOriginalTotalHP (int v);
	}

}
