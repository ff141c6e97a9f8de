/*
 * Carries navigation state between screens: the deck, card, battle and mission tab to open, and a
 * snapshot of the area and stage that were being played just before. From that state it works out
 * whether the last battle cleared a quest area for the first time, raised a colosseum reward, or
 * ended a tower attempt. NullNavigationOptions implements the same interface, returns fixed
 * negative answers, and is shared through the static NullOptions field.
 */
using System.Runtime.CompilerServices;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class NavigationOptions : INavigationOptions
    {
        public int DeckNo { get; set; }

        public string CardUqId { get; set; }

        public string CardId { get; set; }

        public string BattleId { get; set; }

        public string MissionTabName { get; set; }

        public BattleEventType BattleEventType { get; set; }

        public PvPReadyType PvPReadyType { get; set; }

        public IBattleArea BattleAreaJustBefore { get; set; }

        public IBattleStage BattleStageJustBefore { get; set; }

        public GestureType SwipedGestureType { get; set; }

        public bool WasQuestWinJustBefore { get; set; }

        /// <summary>
        /// True only when the last quest battle was won on the area's last stage and the snapshot
        /// of that stage was not yet marked clear, so this win is the first clear.
        /// </summary>
        public bool IsQuestAreaFirstCleared()
        {
            if (!WasQuestWinJustBefore)
            {
                return false;
            }

            if (BattleStageJustBefore == null)
            {
                return false;
            }

            if (!BattleStageJustBefore.IsLastStage)
            {
                return false;
            }
            
            // A stage already marked clear in the snapshot means the win was a repeat clear.
            if (BattleStageJustBefore.IsClear)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both areas must be the same colosseum area. The reward progress index of the snapshot is
        /// compared with the current one; for example, 2 before and 3 now gives true, and 3 and 3
        /// gives false.
        /// </summary>
        public bool DidGetRewardByColosseumJustBefore(IBattleArea targetBattleArea)
        {
            if (targetBattleArea == null || BattleAreaJustBefore == null)
            {
                return false;
            }

            if (targetBattleArea.Id != BattleAreaJustBefore.Id)
            {
                return false;
            }

            if (BattleAreaJustBefore.BattleType != BattleType.COLOSSEUM)
            {
                return false;
            }

            var lastAreaRewardIndex = BattleAreaHelper.GetProgressRewardIndex(BattleAreaJustBefore);
            var currentAreaRewardIndex = BattleAreaHelper.GetProgressRewardIndex(targetBattleArea);

            return (lastAreaRewardIndex < currentAreaRewardIndex);
        }

        /// <summary>
        /// Returns -1 unless both arguments refer to the same tower area and the snapshot was not
        /// fully cleared. It returns 0 when the current area has since become fully cleared.
        /// Otherwise it returns the old focus index only if the new focus index is lower: old 4 and
        /// new 2 gives 4, while old 2 and new 3 gives -1.
        /// </summary>
        public int GetClearIndexByTowerJustBefore(TowerAreaModel currentTowerArea)
        {
            var currentStageIndex = -1;

            if (currentTowerArea == null || BattleAreaJustBefore == null)
            {
                return currentStageIndex;
            }

            var towerArea = BattleAreaJustBefore as TowerAreaModel;
            if (towerArea == null)
            {
                return currentStageIndex;
            }

            if (towerArea.Id != currentTowerArea.Id)
            {
                return currentStageIndex;
            }

            if (towerArea.IsAllStagesCleared)
            {
                return currentStageIndex;
            }

            if (!towerArea.IsAllStagesCleared && currentTowerArea.IsAllStagesCleared)
            {
                return 0;
            }

            var oldFocusStageIndex = towerArea.CurrentFocusStageIndex;
            var newFocusStageIndex = currentTowerArea.CurrentFocusStageIndex;
            if (newFocusStageIndex >= oldFocusStageIndex)
            {
                return currentStageIndex;
            }

            return oldFocusStageIndex;
        }

        /// <summary>
        /// Counts as a loss when the same tower area has no fully cleared tryable stages, either in
        /// the snapshot or now, and the focus stage index did not move. For example, focus 3 before
        /// and 3 now gives true.
        /// </summary>
        public bool DidLoseTowerJustBefore(TowerAreaModel currentTowerArea)
        {
            if (currentTowerArea == null || BattleAreaJustBefore == null)
            {
                return false;
            }

            var towerArea = BattleAreaJustBefore as TowerAreaModel;
            if (towerArea == null)
            {
                return false;
            }

            if (towerArea.Id != currentTowerArea.Id)
            {
                return false;
            }

            if (towerArea.IsAllTryableStagesCleared)
            {
                return false;
            }

            if (currentTowerArea.IsAllTryableStagesCleared)
            {
                return false;
            }

            return (towerArea.CurrentFocusStageIndex == currentTowerArea.CurrentFocusStageIndex);
        }

        /// <summary>
        /// Shared instance. Its setters are private, so every property stays at its default.
        /// </summary>
        public static readonly NullNavigationOptions NullOptions = new NullNavigationOptions();
    }

    /// <summary>
    /// Every property keeps its default value, and each query returns what the real implementation
    /// returns when its inputs are missing: false, or -1 for the tower clear index.
    /// </summary>
    public class NullNavigationOptions : INavigationOptions
    {
        public int DeckNo { get; private set; }

        public string CardUqId { get; private set; }

        public string CardId { get; private set; }

        public string BattleId { get; private set; }

        public string MissionTabName { get; private set; }

        public PvPReadyType PvPReadyType { get; private set; }

        public BattleEventType BattleEventType { get; private set; }

        public IBattleArea BattleAreaJustBefore { get; private set; }

        public IBattleStage BattleStageJustBefore { get; private set; }

        public GestureType SwipedGestureType { get; private set; }

        public bool DidGetRewardByColosseumJustBefore(IBattleArea currentBattleArea)
        {
            return false;
        }

        public int GetClearIndexByTowerJustBefore(TowerAreaModel currentBattleArea)
        {
            return -1;
        }

        public bool DidLoseTowerJustBefore(TowerAreaModel currentBattleArea)
        {
            return false;
        }

        public bool IsQuestAreaFirstCleared()
        {
            return false;
        }

    }
}
