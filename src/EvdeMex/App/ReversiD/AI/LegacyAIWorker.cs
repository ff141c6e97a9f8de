using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.AI
{
    /// <summary>
    /// 思考ルーチン
    /// Finds the move of region by trying each card of its backstage on each cell it can take, on
    /// a copy of the game: the move whose card's skill scores best there (EntryScorer, a point
    /// worth SKILL_SCORE_WEIGHT HP) and that takes most HP from the other side and loses least of
    /// its own wins (a move that ends the battle first of all), then the one that flips most, then
    /// a corner. With a custom order, the backstage's first card is played. Runs off the main
    /// thread; the move is written into the command, then IsComp is set.
    /// </summary>
    public class LegacyAIWorker
    {
        private readonly GameMaster _gameMaster;
        private readonly Region _region;
        private readonly IPlaceCommand _command;
        private readonly bool _hasCustomOrder;
        private volatile bool _isComp;

        private const float SKILL_SCORE_WEIGHT = 100f;

        public LegacyAIWorker(GameMaster gameMaster, Region region, IPlaceCommand command, bool hasCustomOrder)
        {
            _gameMaster = gameMaster;
            _region = region;
            _command = command;
            _hasCustomOrder = hasCustomOrder;
        }

        public bool IsComp { get { return _isComp; } }

        /// <summary>
        /// The score of the best move found, for the tests and the log.
        /// </summary>
        public float BestScore { get; private set; }

        public void DoWork()
        {
            try
            {
                var best = Search();
                if (best != null)
                {
                    _command.Place(best.Item1.Col, best.Item1.Row, best.Item2.UqId);
                }
            }
            finally
            {
                _isComp = true;
            }
        }

        private Tuple<ICell, IBattleCard> Search()
        {
            var deck = _gameMaster.GetDeckByRegion(_region);
            if (deck == null)
            {
                return null;
            }
            var cards = deck.BackStage.Entries;
            if (_hasCustomOrder && cards.Count > 0)
            {
                cards = new List<IBattleCard> { cards[0] };
            }
            var cells = _gameMaster.Board.PuttableCells(_region);
            if (cards.Count == 0 || cells.Count == 0)
            {
                return null;
            }

            Tuple<ICell, IBattleCard> best = null;
            var bestScore = float.MinValue;
            foreach (var card in cards)
            {
                foreach (var cell in cells)
                {
                    float score;
                    if (!TryScore(card, cell, out score))
                    {
                        continue;
                    }
                    if (score > bestScore)
                    {
                        bestScore = score;
                        best = Tuple.Create(cell, card);
                    }
                }
            }
            if (best == null)
            {
                best = Tuple.Create(cells[0], cards[0]);
                bestScore = 0;
            }
            BestScore = bestScore;
            return best;
        }

        private bool TryScore(IBattleCard card, ICell cell, out float score)
        {
            score = 0;
            try
            {
                var gm = _gameMaster.Clone();
                var self = gm.GetDeckByRegion(_region);
                var enemy = gm.GetDeckByRegion(Utils.BattleUtils.InvertRegion(_region));
                var simCard = self.BackStage.GetCardByUqId(card.UqId);
                if (simCard == null)
                {
                    return false;
                }
                var selfBefore = self.CurrentHP;
                var enemyBefore = enemy.CurrentHP;
                var flips = gm.Board.TestPuttingPiece(_region, cell.Col, cell.Row).Flips.Count;
                gm.PutPiece(_region, simCard, cell.Col, cell.Row, TraverseContext.AI_SIMULATION);

                var dealt = enemyBefore - enemy.CurrentHP;
                var taken = selfBefore - self.CurrentHP;
                var skill = simCard.Skill_Primary;
                var skillUqId = (skill == null || skill is NullSkillDef) ? NullSkillDef.Instance.UqId : skill.UqId;
                score = EntryScorer.Score(skillUqId, gm.LastPutVisitor) * SKILL_SCORE_WEIGHT + dealt - taken + flips * 0.5f + (cell.IsCorner ? 5f : 0f);
                if (enemy.CurrentHP <= 0 && self.CurrentHP > 0)
                {
                    score += 1000000f;
                }
                else if (self.CurrentHP <= 0)
                {
                    score -= 1000000f;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// コンボ判定
    /// Finds, for each card, the cells where putting it sets off a combo, on copies of the game,
    /// off the main thread.
    /// </summary>
    public class ComboableWorker
    {
        private readonly GameMaster _gameMaster;
        private readonly List<IBattleCard> _cards;
        private volatile bool _isComp;

        public ComboableWorker(GameMaster gameMaster, List<IBattleCard> cards)
        {
            _gameMaster = gameMaster;
            _cards = cards;
            Comboable = new Dictionary<string, List<ICell>>();
        }

        public bool IsComp { get { return _isComp; } }

        /// <summary>
        /// By card uqid, the cells where the card makes a combo.
        /// </summary>
        public Dictionary<string, List<ICell>> Comboable { get; private set; }

        public void DoWork()
        {
            try
            {
                var region = _gameMaster.CurrentRegion;
                var cells = _gameMaster.Board.PuttableCells(region);
                foreach (var card in _cards)
                {
                    var found = new List<ICell>();
                    foreach (var cell in cells)
                    {
                        try
                        {
                            var gm = _gameMaster.Clone();
                            var simCard = gm.GetDeckByRegion(region).BackStage.GetCardByUqId(card.UqId);
                            if (simCard == null)
                            {
                                continue;
                            }
                            var before = gm.TStateMachine.AllSkills.Count;
                            gm.PutPiece(region, simCard, cell.Col, cell.Row, TraverseContext.AI_SIMULATION);
                            if (simCard.Skill_Secondary != null && simCard.Skill_Secondary.Comboable &&
                                gm.TrapComboStatusManager != null && gm.TStateMachine.AllSkills.Count > before)
                            {
                                found.Add(cell);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    Comboable[card.UqId] = found;
                }
            }
            finally
            {
                _isComp = true;
            }
        }
    }
}
