/*
 * Carries values for one navigation step: a deck number, card and battle IDs, a mission tab name,
 * the PvP ready type, the battle event type, the area and stage used just before, and a swipe
 * gesture. Its methods compare that earlier battle state against the colosseum area or tower area
 * the caller passes in.
 */
using UnityEngine;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.PvP;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Utils;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface INavigationOptions
	{
		int DeckNo{ get; }
		string CardUqId{ get; }
		string CardId{ get; }
		string BattleId{ get; }
		string MissionTabName{ get; }
		PvPReadyType PvPReadyType{ get; }
		BattleEventType BattleEventType{ get; }
		IBattleArea BattleAreaJustBefore{ get; }
		IBattleStage BattleStageJustBefore{ get; }
		GestureType SwipedGestureType{ get; }
		bool DidGetRewardByColosseumJustBefore( IBattleArea currentBattleArea );
		int GetClearIndexByTowerJustBefore( TowerAreaModel currentTowerArea );
		bool DidLoseTowerJustBefore( TowerAreaModel currentTowerArea );
		bool IsQuestAreaFirstCleared();
	}
}
