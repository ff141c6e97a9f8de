using System.Collections.Generic;
using EvdeMex.App.ReversiD.AI;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using SimpleJSON;
using Xunit;

namespace ReversiD.Tests
{
    // Job 3's rules: GameMaster and its turns, played by GameAI's worker on both sides.
    public class BattleTests
    {
        private static void SixBySixBoard()
        {
            var cells = new List<string>();
            for (var y = 0; y < 6; y++)
            {
                for (var x = 0; x < 6; x++)
                {
                    var v = ((x == 2 && y == 2) || (x == 3 && y == 3)) ? "W" : ((x == 3 && y == 2) || (x == 2 && y == 3)) ? "B" : "";
                    cells.Add("{\"type\":\"normal\",\"value\":\"" + v + "\",\"owner\":\"\",\"kado\":false}");
                }
            }
            GameBoardModel.InitializeBoardsWithJSON("[{\"id\":\"0\",\"board\":[" + string.Join(",", cells) + "]}]");
        }

        private static IDeck Deck(string prefix, int id, int hp, int atk)
        {
            var cards = new List<IBattleCard>();
            for (var i = 0; i < 16; i++)
            {
                cards.Add(BattleCard.InitializeWithJSON(JSON.Parse("{\"card_id\":\"" + prefix + i + "\",\"card_uqid\":\"" + prefix + "u" + i +
                    "\",\"name\":\"" + prefix + i + "\",\"hp\":" + hp + ",\"attack\":" + atk + ",\"level\":1,\"max_level\":10,\"tribe\":\"g\"}")));
            }
            return new BattleDeck(id, prefix + "u0", cards);
        }

        private static GameMaster NewGame(int playerAtk, int enemyAtk)
        {
            SixBySixBoard();
            var gm = new GameMaster();
            gm.Initialize(Deck("p", 1, 500, playerAtk), Deck("e", BattleDeck.ENEMY_DECK_ID, 500, enemyAtk), "0");
            return gm;
        }

        /// <summary>One turn as the AI plays it; returns the other side's HP lost, or -1 on a pass.</summary>
        private static int PlayTurn(GameMaster gm, out int flips)
        {
            flips = 0;
            var region = gm.CurrentRegion;
            gm.Draw(region, TraverseContext.NORMAL);
            var deck = gm.GetDeckByRegion(region);
            if (deck.IsEmpty || !gm.Board.HasPuttableCell(region))
            {
                gm.Pass(TraverseContext.NORMAL);
                return -1;
            }
            var command = new PlaceRsvCommand();
            new LegacyAIWorker(gm.Clone(), region, command, false).DoWork();
            var other = gm.GetDeckByRegion(region == gm.PlayersRegion ? gm.OpponentsRegion : gm.PlayersRegion);
            var before = other.CurrentHP;
            flips = gm.Board.TestPuttingPiece(region, command.Col, command.Row).Flips.Count;
            gm.PutPiece(region, deck.BackStage.GetCardByUqId(command.UqId), command.Col, command.Row, TraverseContext.NORMAL);
            return before - other.CurrentHP;
        }

        [Fact]
        public void AWholeBattlePlaysToItsResult()
        {
            var gm = NewGame(300, 50);
            for (var turn = 0; turn < 100 && !gm.UpdateBattleResult(true); turn++)
            {
                int flips;
                PlayTurn(gm, out flips);
            }
            Assert.True(gm.Battle.HasResult);
            // The stronger side, the player, wins the quest.
            Assert.Equal(BattleResult.CLEAR, gm.Battle.Result);
            Assert.True(gm.Battle.BattleEndHP_Player > gm.Battle.BattleEndHP_Opponent);
        }

        [Fact]
        public void APlacementFlipsAndDamagesByTheCardsAttack()
        {
            var weak = NewGame(100, 100);
            int flips;
            var damage = PlayTurn(weak, out flips);
            Assert.True(flips >= 1);
            Assert.True(damage > 0);

            var strong = NewGame(300, 100);
            int strongFlips;
            var strongDamage = PlayTurn(strong, out strongFlips);
            Assert.Equal(flips, strongFlips);
            Assert.Equal(damage * 3, strongDamage);
        }
    }
}
