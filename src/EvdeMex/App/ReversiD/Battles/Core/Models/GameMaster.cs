using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using Newtonsoft.Json;
using Zenject;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// ゲームマスター
    /// The rules of a battle. Two sides, each with a deck whose HP is the sum of its cards' HP and
    /// a backstage of cards to put, play Reversi on the board: the side that moves first is
    /// black. A turn is a draw (the backstage is filled again), then a piece put (a backstage
    /// card on a cell that flips at least one line of the other side's pieces) or a pass when no
    /// cell can take a piece. The piece put attacks: each flipped piece is a shot of its card's
    /// attack, growing with each flip, lowered by the other side's protections, and the skills of
    /// the cards fire at their steps of the turn (the TurnState machine). The battle ends when a
    /// side's HP falls to 0, or when neither side can go on; then the side with more HP left
    /// (in share of its max) wins.
    /// Draw, PutPiece and Pass change the model at once and return the presentation of what
    /// happened, to be played.
    /// </summary>
    public class GameMaster
    {
        [JsonIgnore] private readonly IPresentationVisitorFactory _pFactory;
        [JsonIgnore] private readonly ITurnStatePresentation _presentation;
        [JsonIgnore] private readonly IRandomSeedGenFactory _randomSeedGenFactory;
        [JsonIgnore] private readonly IGameInitiative _initiative;
        [JsonIgnore] private readonly IBattleChat _chat;

        /// <summary>
        /// A game master with nothing injected: the rules run without presentation.
        /// </summary>
        public GameMaster() : this(null, null, null, null, null, null, null, new Battle())
        {
        }

        [Inject]
        public GameMaster(IBattleConstant constant,
                          IGameInitiative initiative,
                          IPresentationVisitorFactory pFactory,
                          ITurnStatePresentation presentation,
                          IRandomSeedGenFactory randomSeedGenFactory,
                          IBattleChat chat,
                          BattleRecords battleRecords,
                          Battle battle)
        {
            Constant = constant ?? new StandardBattleConstant();
            _initiative = initiative;
            _pFactory = pFactory;
            _presentation = presentation;
            _randomSeedGenFactory = randomSeedGenFactory;
            _chat = chat;
            BattleRecords = battleRecords;
            Battle = battle ?? new Battle();

            Board = new GameBoardModel();
            TStateMachine = new TurnStateMachine();
            BuffRegistry = new BuffRegistry();
            PenetrateRegistory = new PenetrateRegistory();
            ConfusionRegistry = new ConfusionRegistry();
            ChargedValueRegistry = new ChargedValueRegistry();
            ProtectionCounter = new ProtectionCounterModel();
            SummonsRegistory = new SummonsRegistory();
            TrapComboStatusManager = new TrapComboStatusManager();
            FlipCounter = new FlipCounter();
            ReversalCountModel = new ReversalCountModel();
            TurnCount = 1;
            PlayersRegion = Region.BLACK;
            OpponentsRegion = Region.WHITE;
            HasPlayerInitiative = true;
        }

        [JsonProperty] public Battle Battle { get; private set; }
        [JsonProperty] public IBoard Board { get; private set; }
        [JsonProperty] public IDeck PlayersDeck { get; private set; }
        [JsonProperty] public IDeck OpponentsDeck { get; private set; }
        [JsonProperty] public TurnStateMachine TStateMachine { get; private set; }
        [JsonProperty] public BuffRegistry BuffRegistry { get; private set; }
        [JsonProperty] public PenetrateRegistory PenetrateRegistory { get; private set; }
        [JsonProperty] public ConfusionRegistry ConfusionRegistry { get; private set; }
        [JsonProperty] public ChargedValueRegistry ChargedValueRegistry { get; private set; }
        [JsonProperty] public ProtectionCounterModel ProtectionCounter { get; private set; }
        [JsonProperty] public SummonsRegistory SummonsRegistory { get; private set; }
        [JsonProperty] public TrapComboStatusManager TrapComboStatusManager { get; private set; }
        [JsonProperty] public FlipCounter FlipCounter { get; private set; }
        [JsonProperty] public ReversalCountModel ReversalCountModel { get; private set; }
        [JsonProperty] public BattleKPI BattleKPI { get; private set; }
        [JsonIgnore] public BattleRecords BattleRecords { get; private set; }
        [JsonIgnore] public IBattleConstant Constant { get; private set; }

        [JsonProperty] public int TurnCount { get; set; }
        [JsonProperty] public Region PlayersRegion { get; private set; }
        [JsonProperty] public Region OpponentsRegion { get; private set; }
        [JsonProperty] public bool HasPlayerInitiative { get; private set; }
        [JsonProperty] public bool IsAlreadyDrawnThisTurn { get; private set; }

        /// <summary>
        /// What the skills of the last put piece did (the AI scores its tries by it).
        /// </summary>
        public RoutingVisitor LastPutVisitor { get; private set; }

        /// <summary>
        /// The side whose turn it is: the first mover on odd turns.
        /// </summary>
        [JsonIgnore]
        public Region CurrentRegion
        {
            get
            {
                var first = HasPlayerInitiative ? PlayersRegion : OpponentsRegion;
                return TurnCount % 2 == 1 ? first : BattleUtils.InvertRegion(first);
            }
        }

        [JsonIgnore] public bool IsPlayersTurn { get { return CurrentRegion == PlayersRegion; } }

        [JsonIgnore]
        public bool HasPlayerPuttableCell
        {
            get { return Board != null && Board.HasPuttableCell(PlayersRegion); }
        }

        [JsonIgnore]
        public bool HasOpponentPuttableCell
        {
            get { return Board != null && Board.HasPuttableCell(OpponentsRegion); }
        }

        public IDeck GetDeckByRegion(Region region)
        {
            return region == PlayersRegion ? PlayersDeck : region == OpponentsRegion ? OpponentsDeck : null;
        }

        /// <summary>
        /// Who moves first is decided (the initiative), the board is laid out and both decks fill
        /// their backstage.
        /// </summary>
        public void Initialize(IDeck playersDeck, IDeck opponentsDeck, string boardId)
        {
            if (_initiative != null)
            {
                HasPlayerInitiative = _initiative.DecideAttackFirst();
            }
            SetPlayerRegion();

            PlayersDeck = playersDeck;
            OpponentsDeck = opponentsDeck;
            PlayersDeck.SetRegion(PlayersRegion);
            OpponentsDeck.SetRegion(OpponentsRegion);

            Board = new GameBoardModel();
            Board.Initialize(boardId);

            TStateMachine = new TurnStateMachine();
            BuffRegistry = new BuffRegistry();
            PenetrateRegistory = new PenetrateRegistory();
            ConfusionRegistry = new ConfusionRegistry();
            ChargedValueRegistry = new ChargedValueRegistry();
            ProtectionCounter = new ProtectionCounterModel();
            TrapComboStatusManager = new TrapComboStatusManager();
            FlipCounter = new FlipCounter();
            ReversalCountModel = new ReversalCountModel();
            BattleKPI = new BattleKPI(PlayersDeck, FlipCounter);
            TurnCount = 1;
            IsAlreadyDrawnThisTurn = false;

            PlayersDeck.InitializeBackStage();
            OpponentsDeck.InitializeBackStage();
        }

        /// <summary>
        /// The side with the initiative plays black.
        /// </summary>
        public void SetPlayerRegion()
        {
            PlayersRegion = HasPlayerInitiative ? Region.BLACK : Region.WHITE;
            OpponentsRegion = BattleUtils.InvertRegion(PlayersRegion);
            if (PlayersDeck != null) PlayersDeck.SetRegion(PlayersRegion);
            if (OpponentsDeck != null) OpponentsDeck.SetRegion(OpponentsRegion);
        }

        public void SetPlayerInitiative(bool hasInitiative)
        {
            HasPlayerInitiative = hasInitiative;
            SetPlayerRegion();
        }

        private bool IsRecordable(TraverseContext context)
        {
            return BattleRecords != null && BattleRecords.Start != null && (context & TraverseContext.AI_SIMULATION) == 0;
        }

        private ModelVisitor CreateModelVisitor(Region region, IBattleCard card, IFlipLines fLines, TraverseContext context)
        {
            var deckSelf = GetDeckByRegion(region);
            var deckEnemy = GetDeckByRegion(BattleUtils.InvertRegion(region));
            var isSimulation = (context & TraverseContext.AI_SIMULATION) != 0;
            var mVisitor = new ModelVisitor(region,
                card,
                deckSelf,
                deckEnemy,
                Board,
                Battle,
                PlayersRegion,
                OpponentsRegion,
                fLines,
                TurnCount,
                BuffRegistry,
                PenetrateRegistory,
                ConfusionRegistry,
                ChargedValueRegistry,
                ProtectionCounter,
                SummonsRegistory,
                Constant,
                FlipCounter,
                isSimulation ? null : BattleKPI,
                IsRecordable(context) ? BattleRecords : null,
                TrapComboStatusManager,
                new CurseExtractor(TStateMachine, deckSelf, deckEnemy),
                _randomSeedGenFactory);
            mVisitor.SetContext(context);
            return mVisitor;
        }

        private static float HPRate(IDeck deck)
        {
            return deck == null || deck.TotalHP <= 0 ? 0f : (float)deck.CurrentHP / deck.TotalHP;
        }

        /// <summary>
        /// Writes the HP the traversal came to back to the decks.
        /// </summary>
        private void ApplyHP(ModelVisitor mVisitor, Region region)
        {
            var deckSelf = GetDeckByRegion(region);
            var deckEnemy = GetDeckByRegion(BattleUtils.InvertRegion(region));
            var playerBefore = HPRate(PlayersDeck);
            var opponentBefore = HPRate(OpponentsDeck);

            mVisitor.TryToAvoidDamage();
            var selfAdditional = (int)mVisitor.DmgRegistry.Value(DmgType.SELF_ADDITIONAL_TOTAL_HP);
            if (selfAdditional > 0 && deckSelf != null)
            {
                deckSelf.ExpandTotalHP(deckSelf.TotalHP + selfAdditional);
            }
            if (deckSelf != null)
            {
                deckSelf.CurrentHP = Math.Max(0, Math.Min(deckSelf.TotalHP, mVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.CALUCULATE_ALL)));
            }
            if (deckEnemy != null)
            {
                deckEnemy.CurrentHP = Math.Max(0, Math.Min(deckEnemy.TotalHP, mVisitor.CalculateHP(SkillTarget.ENEMY, DamageCalculationContext.CALUCULATE_ALL)));
            }
            mVisitor.CellModifyRegistroy.Apply(Board);
            ReversalCountModel.Update(playerBefore, opponentBefore, HPRate(PlayersDeck), HPRate(OpponentsDeck));
        }

        private IEnumerator PresentationOf(IPresentationVisitor pVisitor)
        {
            return pVisitor == null || pVisitor.Presentation == null ? (IEnumerator)Routine2.Empty() : pVisitor.Presentation;
        }

        /// <summary>
        /// ドロー: the start of region's turn, which fills its backstage.
        /// </summary>
        public IEnumerator Draw(Region region, TraverseContext context)
        {
            var deckSelf = GetDeckByRegion(region);
            var deckEnemy = GetDeckByRegion(BattleUtils.InvertRegion(region));
            ModelVisitor.SetCurrentHP_AtTurnStart(deckSelf, deckEnemy);

            if (IsRecordable(context))
            {
                BattleRecords.SetPreDrawSituation(this);
            }

            var mVisitor = CreateModelVisitor(region, null, null, context | TraverseContext.DRAWING);
            var pVisitor = _pFactory == null ? null : _pFactory.CreateForDraw(context, Battle.WaveID, region == PlayersRegion, null);
            var byAI = (context & TraverseContext.AI_SIMULATION) != 0;
            TStateMachine.Traverse(mVisitor, pVisitor, _pFactory, "START", "2K", byAI, _presentation);

            ApplyHP(mVisitor, region);
            IsAlreadyDrawnThisTurn = true;
            return PresentationOf(pVisitor);
        }

        /// <summary>
        /// 駒配置: region puts card (from its backstage) at col,row. Throws GameBoardException when
        /// the cell cannot take it.
        /// </summary>
        public IEnumerator PutPiece(Region region, IBattleCard card, int col, int row, TraverseContext context)
        {
            if (card == null)
            {
                throw new ArgumentNullException("card");
            }
            var deckSelf = GetDeckByRegion(region);
            var deckEnemy = GetDeckByRegion(BattleUtils.InvertRegion(region));
            ModelVisitor.SetCurrentHP_AtTurnStart(deckSelf, deckEnemy);

            var filledBefore = Board.FilledCells.Select(cell => cell.Clone()).ToList();

            // The board checks the move and flips the lines before anything else changes.
            var fLines = Board.PutPiece(region, card, col, row);
            deckSelf.BackStage.Submit(card);

            var location = new Location(col, row);
            var primary = card.Skill_Primary;
            var secondary = card.Skill_Secondary;
            if (primary != null && !(primary is NullSkillDef))
            {
                primary.Region = region;
                primary.SetLocation(location);
                TStateMachine.RegisterSkill(primary);
            }
            if (secondary != null && !(secondary is NullSkillDef))
            {
                secondary.Region = region;
                secondary.SetLocation(location);
                TStateMachine.RegisterSkill(secondary);
            }

            var mVisitor = CreateModelVisitor(region, card, fLines, context | TraverseContext.PUTTING);
            mVisitor.FilledCell_BeforePutPiece = filledBefore;

            if (IsRecordable(context))
            {
                BattleRecords.SetPrePutSituation(this, mVisitor);
            }

            var pVisitor = _pFactory == null ? null : _pFactory.CreateForPutPiece(context, Battle.WaveID, region == PlayersRegion, fLines);
            var byAI = (context & TraverseContext.AI_SIMULATION) != 0;
            LastPutVisitor = TStateMachine.Traverse(mVisitor, pVisitor, _pFactory, "3A", "END", byAI, _presentation);

            ApplyHP(mVisitor, region);
            FlipCounter.AddFlipCount(mVisitor);
            PenetrateRegistory.Update();
            if (IsRecordable(context))
            {
                BattleRecords.SetPostPutSituation(this, mVisitor, col, row);
            }
            // The computer's lines whose conditions read the put's model (reversal count, combos).
            if (_chat != null && !byAI) { _chat.CheckCondition(this, mVisitor); }

            EndTurn(region);
            return PresentationOf(pVisitor);
        }

        /// <summary>
        /// パス: region cannot put a piece; the skills of the turn still run.
        /// </summary>
        public IEnumerator Pass(TraverseContext context)
        {
            var region = CurrentRegion;
            var deckSelf = GetDeckByRegion(region);
            var deckEnemy = GetDeckByRegion(BattleUtils.InvertRegion(region));
            ModelVisitor.SetCurrentHP_AtTurnStart(deckSelf, deckEnemy);

            if (IsRecordable(context))
            {
                BattleRecords.SetPrePassSituation(this);
            }

            var mVisitor = CreateModelVisitor(region, null, null, context | TraverseContext.PASSING);
            mVisitor.IsPassTraverse = true;
            var pVisitor = _pFactory == null ? null : _pFactory.Create_For_Pass(context, Battle.WaveID, region == PlayersRegion);
            var byAI = (context & TraverseContext.AI_SIMULATION) != 0;
            TStateMachine.Traverse(mVisitor, pVisitor, _pFactory, "3A", "END", byAI, _presentation);

            ApplyHP(mVisitor, region);
            if (IsRecordable(context))
            {
                BattleRecords.SetPostPassSituation(this, mVisitor);
            }

            EndTurn(region);
            return PresentationOf(pVisitor);
        }

        private void EndTurn(Region region)
        {
            if (region != PlayersRegion)
            {
                ConfusionRegistry.CountDown();
            }
            TurnCount++;
            IsAlreadyDrawnThisTurn = false;
        }

        /// <summary>
        /// Whether the battle is over: a side has no HP left, or neither side can go on (no cell
        /// takes a piece of either, or both have no card left).
        /// </summary>
        public bool CheckEndOfGame()
        {
            if (PlayersDeck == null || OpponentsDeck == null)
            {
                return false;
            }
            if (PlayersDeck.CurrentHP <= 0 || OpponentsDeck.CurrentHP <= 0)
            {
                return true;
            }
            var playerCanGo = !PlayersDeck.IsEmpty && Board.HasPuttableCell(PlayersRegion);
            var opponentCanGo = !OpponentsDeck.IsEmpty && Board.HasPuttableCell(OpponentsRegion);
            return !playerCanGo && !opponentCanGo;
        }

        /// <summary>
        /// Decides the result when the battle is over and keeps it in Battle (with both HP and the
        /// turn): the side that still has HP wins, or at the end of play the one with the larger
        /// share of its HP (a tie goes to the side with more pieces on the board, then to the
        /// opponent). A win on the last wave clears the stage. Returns whether the battle is over.
        /// </summary>
        public bool UpdateBattleResult(bool isLastWave)
        {
            if (Battle.Result == BattleResult.GIVEUP)
            {
                return true;
            }
            if (!CheckEndOfGame())
            {
                return false;
            }

            bool playerWins;
            if (OpponentsDeck.CurrentHP <= 0 && PlayersDeck.CurrentHP > 0)
            {
                playerWins = true;
            }
            else if (PlayersDeck.CurrentHP <= 0)
            {
                playerWins = false;
            }
            else
            {
                var p = HPRate(PlayersDeck);
                var o = HPRate(OpponentsDeck);
                if (Math.Abs(p - o) > 0.0001f)
                {
                    playerWins = p > o;
                }
                else
                {
                    playerWins = Board.GetRegionCells(PlayersRegion).Count > Board.GetRegionCells(OpponentsRegion).Count;
                }
            }

            // A PvP battle has no stage to clear: its win is a WIN (all /pvpbattle/regist takes).
            var result = playerWins ? (isLastWave && !BattleEnvironment.Instance.IsPvP ? BattleResult.CLEAR : BattleResult.WIN) : BattleResult.LOSE;
            Battle.SetResult(result, PlayersDeck.CurrentHP, OpponentsDeck.CurrentHP, TurnCount);
            return true;
        }

        /// <summary>
        /// A copy to try moves on (the AI): the board, the decks and the skills are its own.
        /// </summary>
        public GameMaster Clone()
        {
            var gm = new GameMaster(Constant, _initiative, null, null, _randomSeedGenFactory, null, null,
                new Battle(Battle.BattleNO, Battle.WaveID, Battle.TryCount, Battle.Result, Battle.BattleEndHP_Player, Battle.BattleEndHP_Opponent, Battle.BattleEndTurn));
            gm.Board = Board.Clone();
            gm.PlayersDeck = PlayersDeck == null ? null : PlayersDeck.Clone();
            gm.OpponentsDeck = OpponentsDeck == null ? null : OpponentsDeck.Clone();
            gm.TStateMachine = TStateMachine.Clone();
            gm.PenetrateRegistory = PenetrateRegistory.Clone();
            gm.ConfusionRegistry = ConfusionRegistry.Clone();
            gm.ChargedValueRegistry = ChargedValueRegistry.Clone();
            gm.ProtectionCounter = ProtectionCounter.Clone();
            gm.SummonsRegistory = SummonsRegistory.Clone();
            gm.TrapComboStatusManager = TrapComboStatusManager.Clone();
            gm.FlipCounter = FlipCounter.Clone();
            gm.ReversalCountModel = ReversalCountModel.Clone();
            gm.BattleKPI = BattleKPI == null ? null : BattleKPI.Clone();
            gm.TurnCount = TurnCount;
            gm.PlayersRegion = PlayersRegion;
            gm.OpponentsRegion = OpponentsRegion;
            gm.HasPlayerInitiative = HasPlayerInitiative;
            gm.IsAlreadyDrawnThisTurn = IsAlreadyDrawnThisTurn;

            var allCards = new List<IBattleCard>();
            if (gm.PlayersDeck != null) allCards.AddRange(gm.PlayersDeck.AllCards);
            if (gm.OpponentsDeck != null) allCards.AddRange(gm.OpponentsDeck.AllCards);
            gm.Board.FixReference(allCards);
            gm.TStateMachine.FixReference(allCards);
            return gm;
        }

        public void Destroy()
        {
            if (SummonsRegistory != null)
            {
                SummonsRegistory.Destroy();
            }
        }

        public override string ToString()
        {
            return string.Format("[GameMaster: Turn={0}, Current={1}, Player({2})HP={3}, Opponent({4})HP={5}, {6}]",
                TurnCount, CurrentRegion, PlayersRegion, PlayersDeck == null ? 0 : PlayersDeck.CurrentHP,
                OpponentsRegion, OpponentsDeck == null ? 0 : OpponentsDeck.CurrentHP, Battle);
        }
    }
}
