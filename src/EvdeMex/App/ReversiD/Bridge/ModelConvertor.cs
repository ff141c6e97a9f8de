/*
 * Translates models from the main app into the battle module's types. ConvertBattleModel reads the
 * selected area, stage, helper and bonus list from an ImmutableBattleModel and sets up the
 * BattleEnvironment singleton from them in one Initialize call. It uses ConvertHelper along the
 * way to turn the chosen helper into a PvEHelper. ConvertDeckModel rebuilds a card deck as a
 * BattleDeck, and ConvertPvPOpponent wraps a JSON node in an opponent model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Bridge
{
    public static class ModelConvertor
    {
        internal static void ConvertBattleModel(ImmutableBattleModel battle)
        {
            IBattleStage selectedStage = battle.SelectedStage;
            // Null when the selected area is not a TowerAreaModel; the tower season below depends
            // on this.
            TowerAreaModel towerAreaModel = battle.SelectedArea as TowerAreaModel;
            IBattleEnv instance = BattleEnvironment.Instance;
            ulong userId = UserManager.Instance.User.UserId;
            // Null when no helper was selected, because ConvertHelper returns null for a null
            // helper.
            PvEHelper battleHelper = ModelConvertor.ConvertHelper(battle.SelectedHelper);
            int no = battle.SelectedArea.No;
            // Event areas pass Env.Event in place of their own Env value.
            Env env = ((!battle.SelectedArea.IsEvent) ? battle.SelectedArea.Env : Env.Event);
            Tribe areaBossTribe = battle.SelectedArea.AreaBossTribe;
            string name = battle.SelectedArea.Name;
            string id = selectedStage.Id;
            string text = selectedStage.Name;
            int waves = selectedStage.Waves;
            int wavesWithExtra = selectedStage.WavesWithExtra;
            List<IBonus> bonusList = battle.BonusList;
            bool isBonusArea = battle.SelectedArea.IsBonusArea;
            BattleEventType eventType = battle.SelectedArea.EventType;
            string battleBgm = battle.SelectedArea.BattleBgm;
            string towerSeason;
            // Areas that are not tower areas pass an empty season string rather than null.
            if (towerAreaModel == null)
            {
                towerSeason = string.Empty;
            }
            else
            {
                towerSeason = towerAreaModel.TowerSeason;
            }
            string targetWorldId = battle.SelectedArea.TargetWorldId;
            // Arguments are positional and must follow Initialize's parameter order; the three
            // nulls fill slots this path does not supply.
            instance.Initialize(userId, battleHelper, no, env, areaBossTribe, name, id, text, waves, wavesWithExtra, bonusList, isBonusArea, eventType, battleBgm, null, null, null, towerSeason, targetWorldId);
        }

        internal static IDeck ConvertDeckModel(ICardDeck from)
        {
            // Each card is converted with BattleCard.ConvertFromICard, while the deck's number and
            // leader card id are passed through unchanged.
            List<IBattleCard> cards = ((IEnumerable<ImmutableCardModel>)from.ToList()).Select(new Func<ImmutableCardModel, IBattleCard>(BattleCard.ConvertFromICard)).Cast<IBattleCard>().ToList<IBattleCard>();
            return new BattleDeck(from.No, from.LeaderCardUqId, cards);
        }

        public static PvEHelper ConvertHelper(IBattleHelper helper)
        {
            if (helper == null)
            {
                return null;
            }
            // The card is given the fixed UqId "helper" before conversion, so the battle card
            // built from it carries that id.
            MutableCardModel helperCard = helper.HelperCard.CopyAsMutableCardModel();
            helperCard.UqId = "helper";
            return new PvEHelper
            {
                Token = helper.HelperToken,
                Name = helper.Username,
                ID = helper.UserId,
                WonCount = helper.BattleWonCount,
                Rank = helper.Rank,
                HelperCard = BattleCard.ConvertFromICard(helperCard),
                IsFriend = helper.IsFriend
            };
        }

        internal static PvPBattleOpponentModel ConvertPvPOpponent(JSONNode json)
        {
            return new PvPBattleOpponentModel(json);
        }
    }
}
