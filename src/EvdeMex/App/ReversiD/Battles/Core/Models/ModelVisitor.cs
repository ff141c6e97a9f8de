/*
 * Holds the per-traversal state that skills read and write while one card placement is evaluated.
 * It keeps references to the board, decks and battle, plus the shared registries, HP snapshots
 * taken at construction, and a DamageRegistry that collects damage, heal, poison, protection and
 * counter amounts by DmgType. Skills report effects through methods such as AddDMGToOpponent,
 * HealToSelf or AddProtectionToOpponent. Each either registers an amount directly or first updates
 * the ProtectionCounterModel and then re-reads its totals into the matching DmgRegistry entries.
 * CalculateHP replays the registry from the before-attack HP snapshot for a chosen context, and
 * the totals, the undead checks and TryToAvoidDamage all build on it. The static turn-start HP
 * values are shared by all instances and are set separately through SetCurrentHP_AtTurnStart.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils.Essentials;

using Region = EvdeMex.App.ReversiD.Common.Essentials.Region;
using Tribe = EvdeMex.App.ReversiD.Common.Essentials.Tribe;
using IBattleCard = EvdeMex.App.ReversiD.Common.Interfaces.IBattleCard;


namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// トラバーサルのスタンプ帳
    /// どの例をとっても、同じ変わらない情報は役割を超えてModelVisitorからの参照だけで済むはずです
    /// トラバーサル中に何かを参照して値が変わりえるならこのスタンプ帳の出番だと思います
    /// なにもかも放り込みたくなるのがハマりどころ、変えても良いデータは絞り込み、データごとに目的を見失わないこと
    /// </summary>
    public class ModelVisitor
    {
        /// <summary>
        /// Sets only Curse, built with 1 where the full constructor passes the turn side's
        /// dragon-scale total; every other member, TurnRegion included, keeps its default, so
        /// DmgRegistry, the decks and the protection model are null on such an instance.
        /// </summary>
        public ModelVisitor(Region turnRegion)
        {
            Curse = new CurseRegistry(1f);
        }

        /// <summary>
        /// Sets only Constant; like the Region constructor it leaves DmgRegistry, the decks, the
        /// registries and the protection model unset.
        /// </summary>
        public ModelVisitor(IBattleConstant constant)
        {
            Constant = constant;
        }

        /// <summary>
        /// battle and pcmodel are dereferenced below, so they must not be null. The trailing
        /// optional arguments may be omitted. When tcsm or buffRegistry is null a fresh instance
        /// replaces it, while the other registries are stored exactly as given.
        /// </summary>
        public ModelVisitor(
            Region turnRegion,
            IBattleCard card,
            IDeck deck_self,
            IDeck deck_opponent,
            IBoard board,
            Battle battle,
            Region playersRegion,
            Region opponentsRegion,
            IFlipLines fLines,
            int turnCount,
            BuffRegistry buffRegistry,
            PenetrateRegistory penetrateRegistory,
            ConfusionRegistry confusion,
            ChargedValueRegistry chargedValueRegistry,
            ProtectionCounterModel pcmodel,
            SummonsRegistory summonsRegistory,
            IBattleConstant constant,
            FlipCounter flipCounter,
            BattleKPI battleKPI = null,
            BattleRecords battleRecords = null,
            TrapComboStatusManager tcsm = null,
            ICurseExtractor curseExtractor = null,
            IRandomSeedGenFactory randomSeedGenFactory = null)
        {
            TurnRegion = turnRegion;

            TurnCount = turnCount;

            TrapComboStatusManager = tcsm ?? new TrapComboStatusManager();

            PenetrateRegistory = penetrateRegistory;

            BuffRegistry = buffRegistry ?? new BuffRegistry();
            ConfusionRegistry = confusion;
            ChargedValueRegistry = chargedValueRegistry;

            // IsSimulation is still false here because only SetContext changes it, so the curse
            // registry and every protection-model query in this constructor use the non-simulation
            // values.
            Curse = new CurseRegistry(pcmodel.GetTotalDragonScaleValue(turnRegion, IsSimulation));

            // DmgRegistry must exist before the Register and ResetAndRegister calls further down;
            // it receives both decks.
            DmgRegistry = new DamageRegistry(deck_self, deck_opponent);

            _pcmodel = pcmodel;

            SummonsRegistory = summonsRegistory;

            Constant = constant;

            FlipCounter = flipCounter;

            // Without a card, Card stays null and ATK_Init stays 0. IsPenetrating, AddKPILog and
            // the buff registrations check for the null card.
            if (card != null) {
                this.Card = card;
                ATK_Init = card.ATK;
            }
            // These snapshots are the base HP that CalculateHP starts from for SELF and ENEMY;
            // when a deck is null its values stay 0, so every HP calculation for that side starts
            // from zero.
            if (deck_self != null)
            {
                this.Deck_self = deck_self;
                Self_CurrentHP_BeforeATK = deck_self.CurrentHP;
                Self_TotalHP_BeforeATK = deck_self.TotalHP;
            }
            if (deck_opponent != null)
            {
                this.Deck_opponent = deck_opponent;
                Opponent_CurrentHP_BeforeATK = deck_opponent.CurrentHP;
                Opponent_TotalHP_BeforeATK = deck_opponent.TotalHP;
            }

            Board = board;
            Battle = battle;
            FilledCell_BeforePutPiece = new List<ICell>();

            PlayersRegion = playersRegion;
            OpponentsRegion = opponentsRegion;

            FLines = fLines;

            // Starts with no side marked undead; SetUndeadRegion ORs sides in and
            // ResetUndeadRegion puts it back to this value.
            UndeadRegion = Region.UNKNOWN;

            Path = string.Empty;

            // The flip bonus is Battle.FLIP_BONUS raised to one less than the flip count, so one
            // flip gives exponent 0 and three flips give the square. Without flip lines the entry
            // is 1.
            DmgRegistry.Register(DmgType.FLIP_BONUS, fLines != null && fLines.Flips != null
                               ? (decimal)STMath.Pow(Battle.FLIP_BONUS, fLines.Flips.Count - 1)
                               : 1.0m);

            // EffectToValue is keyed by UqId plus the primary flag and is filled by the heal,
            // damage, poison, drain and HP-expand methods below.
            EffectToValue = new Dictionary<string, float>();
            InvokedComboLoc = new List<ILocation>();

            EnhanceValues = new EnhanceValueModel();

            BackStageBuffTotal = new Dictionary<string, float>();

            CellModifyRegistroy = new CellModifyRegistroy();

            ChangedClockCount = new List<ChangedClock>();

            EntriedAura = new List<ISkill>();
            DeadAura = new List<ISkill>();

            BattleKPI = battleKPI;
            BattleRecords = battleRecords;

            // Seeds come from a generator built from the battle number and turn count, so visitors
            // for the same battle and turn build their generators from the same inputs; the
            // standard factory is used when none is supplied.
            _randomSeedGen = randomSeedGenFactory == null ?
                new StandardRandomSeedGenFactory().Create(battle.BattleNO, turnCount) :
                randomSeedGenFactory.Create(battle.BattleNO, turnCount);

            CurseExtractor = curseExtractor;

            // These six entries copy the protection model totals into DmgRegistry so damage
            // calculation can read them. They must come after _pcmodel, TurnRegion, Card and
            // PenetrateRegistory are assigned, because the getters read all four.
            // UpdateProtectionCounterValue repeats the block, and the Add methods refresh parts of
            // it.
            DmgRegistry.ResetAndRegister(
                DmgType.PROTECTION_ATK,
                (decimal)GetTotalPhysicalProtectionValue());
            DmgRegistry.ResetAndRegister(
                DmgType.PROTECTION_SKILL_WHOLE,
                (decimal)GetTotalSkillProtectionValue());
            DmgRegistry.ResetAndRegister(
                DmgType.DRAGON_SCALE_SELF,
                (decimal)pcmodel.GetTotalDragonScaleValue(turnRegion, IsSimulation));
            DmgRegistry.ResetAndRegister(
                DmgType.DRAGON_SCALE_ENEMY,
                (decimal)pcmodel.GetTotalDragonScaleValue(BattleUtils.InvertRegion(turnRegion), IsSimulation));
            DmgRegistry.ResetAndRegister(
                DmgType.COUNTER_ATK_COEFFICIENT,
                (decimal)pcmodel.GetTotalPhysicalCounterValue(turnRegion, IsSimulation));
            DmgRegistry.ResetAndRegister(
                DmgType.COUNTER_SKILL_COEFFICIENT,
                (decimal)pcmodel.GetTotalSkillCounterValue(turnRegion, IsSimulation));

            Debug = string.Empty;
        }

        /// <summary>
        /// 今どっちのターンなのかの認識も必要かもしれない
        /// 時計爆弾や幻惑はそこいらへんを自分で調べてるのだけど
        /// 
        /// それ以外にもシミュレーション回数内の何手目ですよっていうのはありそうだ
        /// これはターン数に含めているので意味は一緒
        /// </summary>
        public Region TurnRegion { get; private set; }

        /// <summary>
        /// プレイヤー側のRegionを持っておく
        /// </summary>
        public Region PlayersRegion { get; private set; }

        /// <summary>
        /// 対戦相手側のRegionを持っておく
        /// </summary>
        public Region OpponentsRegion { get; private set; }

        /// <summary>
        /// 自己参照が死んだので用意したデータホルダー
        /// これはどどんとスキルが使っているのでいづれ消す必要がありそう(こいつの呪い攻撃力を抜いたデータを作っといて・・・)
        /// </summary>
        public IBattleCard Card { get; private set; }

        /// <summary>
        /// そのトラバーサルのカードにあわせたATKを持っておく
        /// </summary>
        public int ATK_Init { get; private set; }

        /// <summary>
        /// カード置いた瞬間の自分のHP
        /// </summary>
        public int Self_CurrentHP_BeforeATK { get; private set; }

        /// <summary>
        /// カード置いた瞬間の対面のHP
        /// </summary>
        public int Opponent_CurrentHP_BeforeATK { get; private set; }

        /// <summary>
        /// カード置いた瞬間の自分の最大HP
        /// </summary>
        public int Self_TotalHP_BeforeATK { get; private set; }

        /// <summary>
        /// カード置いた瞬間の対面の最大HP
        /// </summary>
        public int Opponent_TotalHP_BeforeATK { get; private set; }

        /// <summary>
        /// ボードへの参照もあっていいかな～と思いました
        /// 按分とか、他のやつで 置いたマス(Affect cell)からの距離とかが必要なスキルの実装のときに必要になりました
        /// 自分のエリアを矩形で持ってみるとか
        /// </summary>
        public IBoard Board { get; private set; }

        public Battle Battle { get; private set; }

        public IFlipLines FLines { get; private set; }

        public IDeck Deck_self { get; private set; }

        public IDeck Deck_opponent { get; private set; }

        /// <summary>
        /// 現在進行したターンのつもりのトラバーサルを見られる
        /// ClockBomb(時計爆弾)のかなめとして用意されていたものも名前だけ合わせておく
        /// </summary>
        public int TurnCount { get; private set; }

        public bool IsPassTraverse { get; set; }

        public bool IsClockBombTraverse { get; set; }

        /// <summary>
        /// 今プレイヤーのターンか
        /// がちゃのコールバック見たくトラバの層でも使いたくなったのでいれてみました
        /// プロパティはあったほうが便利だったので
        /// </summary>
        public bool IsPlayersTurn { get { return TurnRegion == PlayersRegion; } }

        /// <summary>
        /// 今ギミックターン(呪い反転ターン)か
        /// 根本的な意味合いは不明
        /// </summary>
        public bool IsGimmickTurn { get { return TurnCount == GimmickTurnCount; } }


        /// <summary>
        /// ペガサスの按分が必要とするのが今回置いたピースが反転して色が変わった事は確定の情報
        /// スローターマンの按分が必要とするのはこれが指定の色だけで集計されてればいいサイン
        /// 
        /// A,B両方の情報をTraverserで取得する必要があるので、こういうパスが必要だなと思った
        /// PRE(A)
        /// [Put piece]
        /// AFTER(B)
        /// </summary>
        public IEnumerable<ICell> FilledCell_BeforePutPiece { get; set; }

        /// <summary>
        /// 幻惑をボードから **完全に** 切り離しました
        /// 使うだけ手間がかかって、もたづくことで検証の効率が落ちていたので、実装からは取り払われています
        /// 
        /// コンストラクタ経由でゲームロジックから与えうる唯一の使えるトラバーサル内データです(2014/10/14)  =>修正します      
        /// </summary>
        public TrapComboStatusManager TrapComboStatusManager { get; private set; }

        public PenetrateRegistory PenetrateRegistory { get; private set; }

        /// <summary>
        /// PutPiece以前にはレジストリ値のみ、PutPiece以後には各種計算済みの値を参照することになるはず
        /// レジストリ値への新たな登録は行われませんので注意
        /// </summary>
        public BuffRegistry BuffRegistry { get; private set; }

        public ConfusionRegistry ConfusionRegistry { get; private set; }

        /// <summary>
        /// Fantasyのチャージスキル用データホルダ
        /// </summary>
        public ChargedValueRegistry ChargedValueRegistry { get; private set; }

        public ICurseExtractor CurseExtractor { get; private set; }

        /// <summary>
        /// 幽霊の発生スキル用のデータホルダ
        /// 情報を外部に流したい時はFlyWeightな素材データ(UQ_ID)を残しておかないとオブジェクトが交換されたときにクリア出来ないので注意
        /// </summary>
        public SummonsRegistory SummonsRegistory { get; private set; }

        /// <summary>
        /// 不死の同期状態を示す
        /// 同期:PlayerRegion != OpponentRegion
        /// 非同期:それ以外
        /// </summary>
        public Region UndeadRegion { get; private set; }

        /// <summary>
        /// 不死が回復で発動するのはターンの後半であるのだが、
        /// 吸収ダメージが不死を発動させる可能性があるので、この条件式になってます・・・たぶん
        /// トラバーサルの前半での判定、若しくは
        /// CalculateHPのTargetにContexを含めて処理を分ける場合は、ただのIsUndeadになります。
        /// </summary>
        public bool IsUndeadTurn_BeforeATK { get { return (UndeadRegion & TurnRegion) == TurnRegion; } }

        /// <summary>
        /// 不死の回復処理タイミングは、
        /// ターンの後半(パスを含まない)ので、不死の始点？でこの情報を参照しても不都合はないが・・・
        /// 状態をオフる必要性が必ずあるので
        /// </summary>
        public bool IsUndeadTurn
        {
            get 
            {
                // Undead counts only while the opponent still has HP above 0 after drain damage
                // and the turn side's bit is set in UndeadRegion. Each read runs a full
                // CalculateHP, so the result moves as damage is registered.
                float dmgDrain = CalculateHP(SkillTarget.ENEMY, DamageCalculationContext.AFTER_DRAIN);
                return (dmgDrain > 0) && (UndeadRegion & TurnRegion) == TurnRegion;
            }
        }

        public bool IsUndeadOpponent
        {
            get
            {
                // The HP test is the same as in IsUndeadTurn and still looks at the opponent's HP,
                // but the region test uses the other side, so this tells whether the opponent is
                // undead.
                var turnregion = BattleUtils.InvertRegion(TurnRegion);
                float dmgDrain = CalculateHP(SkillTarget.ENEMY, DamageCalculationContext.AFTER_DRAIN);
                return (dmgDrain > 0) && (UndeadRegion & turnregion) == turnregion;
            }
        }

        /// <summary>
        /// 未経由の情報デ、レジストリ値は現状では無い
        /// 何処かで対戦情報をまとめて保存場所を作っておくとviewerに渡せますが、
        /// 取得の保証とかを考えると何かのイベントドリブンなデータ取得や、レジストリ値に依存したデータ情報・・・でもなんとかしたほうが良い気がする
        /// 
        /// ビルトインを採寸する時の情報にはまだ使われていない  =>そのタイミングでソフトが途切れるので再現は無理(2014/10/14)
        /// </summary>
        public string Path { get; set; }

        public float ATK_Bonus
        {
            get
            {
                // Multiplies the three attack multipliers, casting each decimal entry to float
                // first; a flip bonus of 1.2, a cell buff of 1.5 and a buff bonus of 1 give 1.8.
                return (float)DmgRegistry.Value(DmgType.FLIP_BONUS)
                    * (float)(DmgRegistry.Value(DmgType.CELL_BUFF))
                    * (float)(DmgRegistry.Value(DmgType.BUFF_BONUS));
            }
        }

        /// <summary>
        /// 貫通修正
        /// </summary>
        public bool IsPenetrating
        {
            get
            {
                // After FixPenetrateFlag has run, the value captured then is returned even if the
                // registry changes later. Otherwise the registry is asked with the turn side and
                // the card's tribe, or 0 when there is no card.
                return penetrateFixingFlag ? fixedPenetrating : PenetrateRegistory.IsPenetrating(TurnRegion, Card == null ? 0 : Card.Tribe);
            }
        }

        /// <summary>
        /// Changed only through SetContext. It is passed to the ProtectionCounterModel queries that
        /// take a simulation flag, and AddKPILog returns early while it is true.
        /// </summary>
        public bool IsSimulation { get; private set; }

        /// <summary>
        /// 実際の利用を ProtectionCounterModel に委譲してます
        /// プロパティにしないのは実処理が結構重いから
        /// </summary>
        public float GetTotalPhysicalProtectionValue()
        {
            // While penetrating, physical protection is reported as a fixed 1 without asking the
            // model; otherwise the defending side, the inverse of TurnRegion, is queried.
            return IsPenetrating ? 1 : _pcmodel.GetTotalPhysicalProtectionValue(
                BattleUtils.InvertRegion(TurnRegion),
                IsSimulation);
        }

        /// <summary>
        /// 実際の利用を ProtectionCounterModel に委譲してます
        /// プロパティにしないのは実処理が結構重いから
        /// </summary>
        public float GetTotalSkillProtectionValue()
        {
            return _pcmodel.GetTotalSkillProtectionValue(
                BattleUtils.InvertRegion(TurnRegion),
                IsSimulation);
        }

        /// <summary>
        /// 実際の利用を ProtectionCounterModel に委譲してます
        /// プロパティにしないのは実処理が結構重いから
        /// </summary>
        public float GetTotalPhysicalCounterValue()
        {
            // Penetration likewise forces the physical counter to 0; the skill protection and
            // skill counter getters do not check penetration.
            return IsPenetrating ? 0 : _pcmodel.GetTotalPhysicalCounterValue(
                                           BattleUtils.InvertRegion(TurnRegion),
                                           IsSimulation);
        }

        /// <summary>
        /// 実際の利用を ProtectionCounterModel に委譲してます
        /// プロパティにしないのは実処理が結構重いから
        /// </summary>
        public float GetTotalSkillCounterValue()
        {
            return _pcmodel.GetTotalSkillCounterValue(
                                  BattleUtils.InvertRegion(TurnRegion), 
                                  IsSimulation);
        }

        /// <summary>
        /// 実際の利用を ProtectionCounterModel に委譲してます
        /// プロパティにしないのは実処理が結構重いから
        /// </summary>
        public float GetTotalDragonScaleValue_Opponent()
        {
            return _pcmodel.GetTotalDragonScaleValue(BattleUtils.InvertRegion(TurnRegion), IsSimulation);
        }

        /// <summary>
        /// 実際の利用を ProtectionCounterModel に委譲してます
        /// プロパティにしないのは実処理が結構重いから
        /// </summary>
        public float GetTotalDragonScaleValue_Self()
        {
            return _pcmodel.GetTotalDragonScaleValue(TurnRegion, IsSimulation);
        }

        /// <summary>
        /// 実際の利用を ProtectionCounterModel に委譲してます
        /// </summary>
        public float GetProtectionOrCounterValue(ISkill skill)
        {
            return _pcmodel.GetProtectionOrCounterValue(skill);
        }

        /// <summary>
        /// 実際の利用を ProtectionCounterModel に委譲してます
        /// </summary>
        public void UpdateProtectionCounterValue()
        {
            // The model is updated first so that the six DmgRegistry entries re-read fresh totals;
            // refreshing the entries without this call would copy the previous totals again.
            _pcmodel.UpdateProtectionCounterValue(IsSimulation);
            DmgRegistry.ResetAndRegister(
                DmgType.PROTECTION_ATK,
                (decimal)GetTotalPhysicalProtectionValue());
            DmgRegistry.ResetAndRegister(
                DmgType.PROTECTION_SKILL_WHOLE,
                (decimal)GetTotalSkillProtectionValue());
            DmgRegistry.ResetAndRegister(
                DmgType.DRAGON_SCALE_SELF,
                (decimal)_pcmodel.GetTotalDragonScaleValue(
                                  TurnRegion,
                                  IsSimulation));
            DmgRegistry.ResetAndRegister(
                DmgType.DRAGON_SCALE_ENEMY,
                (decimal)_pcmodel.GetTotalDragonScaleValue(
                                  BattleUtils.InvertRegion(TurnRegion),
                                  IsSimulation));
            DmgRegistry.ResetAndRegister(
                DmgType.COUNTER_ATK_COEFFICIENT,
                (decimal)_pcmodel.GetTotalPhysicalCounterValue(TurnRegion, IsSimulation));
            DmgRegistry.ResetAndRegister(
                DmgType.COUNTER_SKILL_COEFFICIENT,
                (decimal)_pcmodel.GetTotalSkillCounterValue(TurnRegion, IsSimulation));
        }

        /// <summary>
        /// 物理カウンターが適応されている場合はTotalDMGがinvalidなのでスキル側で用いる場合は注意してください
        /// RDDEV-1029の仕掛かりの人がもし正式に使うなら判定しておくと不都合検知しやすいと思います
        /// </summary>
        public void RegisterAsLazyRemoving(ISkill skill)
        {
            _pcmodel.RegistAsLazyRemoving(skill, IsSimulation);
        }

        /// <summary>
        /// 指定スキルの効果でカウンターが発動しいてるかどうかの判定
        /// UI用に実装したもので、レジストリ値が無いとわからないので正確に判定するにはある程度計算しないといけない道理です
        /// これを使う時はまだトラバーサルのレジストリ値が埋まらない時や、埋めていない時なので呼び出しに注意(全く適当に呼ばないこと)
        /// </summary>
        public bool HasActiveCounter(ISkill skill)
        {
            return _pcmodel.HasActiveCounter(skill);
        }

        /// <summary>
        /// カースを持っておくデータホルダ
        /// 物によって与えるだけしか出来ないものとか、配置したピースの分しか与えないものとかで分かりにくたくなってしますかね～
        /// 減算のルールだけmanagerに求める感じでしょうか DmgRegistryのカースと合算する感じで良い気がするんですが、、ちげぇか・・・
        /// </summary>
        public CurseRegistry Curse { get; private set; }

        /// <summary>
        /// Registryのみに置き換えたので、この変数はもうありません  
        /// そのうち適正な予測後のダメージが取得が必要なら追加する予定
        /// 
        /// ダメージを蓄積するデータホルダ
        /// 蓄積されたダメージを参照することで、最終的なダメージ量を判定するようになりました
        /// ドレインや減衰のインターフェースみたいなのが下で用意されていますが、そちらも参照してください
        /// 
        /// スキルの種類、発動しているスキルが何によるのかの情報、、、かぁ
        /// - スキル情報の保管先
        /// そのリファレンスもダメージ計算のためにまとめておくのは有効だと思います
        /// ダメージ計算ユーティリティとしてもスキルの種類は非常に重要な情報なハズです
        /// </summary>
        public DamageRegistry DmgRegistry { get; private set; }

        /// <summary>
        /// トラバーサルの蓄積から算定する
        /// 主に計算用プロパティ
        /// </summary>
        public int TotalDMG_ToOpponent_WithProtection
        {
            get
            {
                // Sums the protected damage entries and subtracts the healing an undead opponent
                // gets from poison. Each decimal is truncated to int before adding, so entries of
                // 10.7 and 5.6 contribute 15, not 16.
                return
                    (int)DmgRegistry.Value(DmgType.ATK) +
                    (int)DmgRegistry.Value(DmgType.SKILL_DMG_WITH_PROTECTION) +
                    (int)DmgRegistry.Value(DmgType.DMG_BY_DRAIN_WITH_DRAGONSCALE) +
                    (int)DmgRegistry.Value(DmgType.POISON_WITH_DRAGONSCALE) -
                    (int)DmgRegistry.Value(DmgType.HEAL_BY_UNDEAD_POISON);
            }
        }

        /// <summary>
        /// トラバーサルの蓄積から算定する
        /// 給われているダメトータル量
        /// </summary>
        public int TotalDMG_ToOpponent
        {
            get
            {
                // Same shape using the entries without protection or dragon scale;
                // ATK_WITHOUT_PROTECTION 100, SKILL_DMG 30, DMG_BY_DRAIN 10, POISON 5 and
                // HEAL_BY_UNDEAD_POISON 5 give 140.
                return
                    (int)DmgRegistry.Value(DmgType.ATK_WITHOUT_PROTECTION)+
                    (int)DmgRegistry.Value(DmgType.SKILL_DMG) +
                    (int)DmgRegistry.Value(DmgType.DMG_BY_DRAIN) +
                    (int)DmgRegistry.Value(DmgType.POISON) -
                    (int)DmgRegistry.Value(DmgType.HEAL_BY_UNDEAD_POISON);
            }
        }

        /// <summary>
        /// 何のダメージが防減衰しているか把握してないので ATK を基準にした半端な値しか作れない
        /// その値と TotalDMG_ToOpponent_WithProtection の差分を算出する
        /// ATK に相当する計算を行えるもの＝TotalDMG_ToOpponent でしか呼び出しては宝氏でください
        /// UI用
        /// そのうち FL_Text ではなくそういう値を返す Func あたりを実装して FLText には文字列が入る側にしたい
        /// </summary>
        public int Protection_ToOpponent
        {
            get
            {
                // Difference between the unprotected and protected totals: 140 and 110 report 30
                // absorbed. Both totals subtract the same undead poison heal, so that term cancels
                // out.
                return TotalDMG_ToOpponent - TotalDMG_ToOpponent_WithProtection;
            }
        }

        /// <summary>
        /// トラバーサルが始まる前、ターンの開始時のHP
        /// </summary>
        public static int Self_CurrentHP_At_TurnStart { get; private set; }
        /// <summary>
        /// These statics are shared by every ModelVisitor and change only through
        /// SetCurrentHP_AtTurnStart, unlike the per-instance before-attack snapshots.
        /// </summary>
        public static int Self_TotalHP_At_TurnStart { get; private set; }
        public static int Opponent_CurrentHP_At_TurnStart { get; private set; }
        public static int Opponent_TotalHP_At_TurnStart { get; private set; }

        /// <summary>
        /// バトル定数
        /// </summary>
        public IBattleConstant Constant { get; private set; }

        /// <summary>
        /// フリッカウンター(遺跡用)
        /// </summary>
        public FlipCounter FlipCounter { get; private set; }

        /// <summary>
        /// 遺跡人材がブランクカードの時に指定されているスキルを覚えておくための出し入れ
        /// 試作用なんですが、このほうが明らかに使いやすかった
        /// </summary>
        public ISkill PlacedSkill { get; set; }

        /// <summary>
        /// チェインスキルだけデータVisitorを使い回しにされるパターンもあるので、それ用の記録データ
        /// コンボ・魅了を発動したボード位置の記録
        /// PRE・置くピースのUI、判定パートで使えるのは(Path.ComboTraverserなど)
        /// </summary>
        public List<ILocation> InvokedComboLoc { get; set; }

        /// <summary>
        /// スロウ・割れ目の回避上書き用フラグ保存場所
        /// </summary>
        public List<ISkill> InvokedAvoidSkills { get; set; }

        /// <summary>
        /// 時計爆弾、時空切り裂きがターンを操作した場合に利用する　パスも同じような使い道もらってますサーセン
        /// スキル名がキーでターン数が返るデータ
        /// 
        /// +1時計爆弾は発動が意図的ではないのでスキル名管理しておらずFantasy)TurnDeltaSkill共通のFantasy_BOMBを利用している
        /// </summary>
        public List<ChangedClock> ChangedClockCount { get; set; }

        /// <summary>
        /// 修正branchに切り替えた時に、
        /// uqidをキーにして全修正量を取得するものだったのが、一件追加されたので基礎？ロジックを触らず、型を一つ増やした
        /// </summary>
        public Dictionary<string, float> EffectToValue { get; private set; }

        /// <summary>
        /// ユーザ権利的な強化修正の値を覚えておくデータホルダです
        /// </summary>
        public EnhanceValueModel EnhanceValues { get; private set; }

        /// <summary>
        /// ソーサリス城塞着地点のとき、登場時、花束による着地点変更が発生した際に記録する
        /// 花束で変えた後は反映済みの位置しか残らず、着地点でパス取得できなくなるので記録しておく必要がある
        ///
        /// インスタンス分割されたバグがありました(ややややな・・)が、
        /// 回避が出来ないことが見つかったので、インスタンスの外部から取得することに変えました･・･
        /// ＋計算の仕方がビルダーを弄りたくない感じだったので(たぶん)
        /// それっぽい変数を作ってストアしておくことにしました(たぶん(笑))                           
        /// </summary>
        public CellModifyRegistroy CellModifyRegistroy { get; private set; }

        /// <summary>
        /// 自軍エントリによる発生したAura(FCでいう効果系リアルタイムスキル)
        /// 敵軍エントリで発生したAuraはOpponentRegion != TurnRegion なので自動的に除外されるのでてok
        /// サマ退移対策 07/08
        /// </summary> 
        public List<ISkill> EntriedAura { get; set; }

        /// <summary>
        /// 自軍エントリを除けば角現象のスキル
        /// SacrificeTimingをEntry以外であれば、ローテンションによるAura死亡を記録するのに使える
        /// </summary>
        public List<ISkill> DeadAura { get; set; }

        /// <summary>
        /// サマモンunitの交換情報を仮のトラバーサルからもらうための箱
        /// Transfer,Reinforcement BattleAPI.ReflectModelViserValues()?
        /// </summary>
        public List<SummonInfo> SummonInfos { get; set; }

        /// <summary>
        /// 実際にプレイヤーに当たった呪い元を見つけるのと、
        /// 呪いが吸収しうける表スキルから裏スキルへの予測シフトを防いで
        /// [前者は呪いの書き込みを決めるスキルオブジェクトのIDを取得した方が便利]
        /// </summary>
        public Dictionary<ISkill, List<ISkill>> ShiftedCurseSkills { get; set; }

        /// <summary>
        /// 混成毒の再帰抑制
        /// </summary>
        public List<ISkill> InvokedCompositeChildSkill { get; private set; }

        /// <summary>
        /// どの数値を参照する?
        /// </summary>
        public BattleKPI BattleKPI { get; private set; }

        /// <summary>
        /// どの数値を参照する?(追記)
        /// </summary>
        public BattleRecords BattleRecords { get; private set; }

        /// <summary>
        /// True whenever a BattleRecords instance was passed to the constructor.
        /// </summary>
        public bool IsRecording { get { return BattleRecords != null; } }

        /// <summary>
        /// Forwards the skill's UqId and primary flag to the generator built in the constructor.
        /// </summary>
        public RandomSeed GetRandomSeed(string skillUqID, bool isSkillPrimary)
        {
            return _randomSeedGen.GetRandomSeed(skillUqID, isSkillPrimary);
        }

        public RandomSeed GetRandomSeedForQuestionCell()
        {
            return _randomSeedGen.GetRandomSeedForQuestionCell();
        }

        public string Debug { get; set; }

        /// <summary>
        /// Uses ResetAndRegister to put a single amount in SKILL_DMG, whereas AddDMGToOpponent uses
        /// Register for each skill.
        /// </summary>
        public void SetSkillDMG_ToOpponent(int dmg)
        {
            DmgRegistry.ResetAndRegister(DmgType.SKILL_DMG, dmg);
        }

        /// <summary>
        /// ダメージ回避
        /// </summary>
        public void TryToAvoidDamage()
        {
            // Checks run in damage order: after the physical counter, after the skill counter,
            // after drain, then after everything. At each stage the opponent is tested before the
            // turn side. The first side found at 0 or below decides what is discarded, and the
            // method returns. If the opponent falls at the first stage, the defending side's
            // physical and skill counters are both reset in the model.
            if (0 >= CalculateHP(SkillTarget.ENEMY, DamageCalculationContext.AFTER_PHYSICAL_COUNTER))
            {
                _pcmodel.ResetPhysicalCounter(BattleUtils.InvertRegion(TurnRegion), IsSimulation);
                _pcmodel.ResetSkillCounter(BattleUtils.InvertRegion(TurnRegion), IsSimulation);
                return;
            }
            // The turn side falls to the physical counter, so its later skill damage, drain,
            // poison, heal and undead-heal entries are dropped.
            if (0 >= CalculateHP(SkillTarget.SELF, DamageCalculationContext.AFTER_PHYSICAL_COUNTER))
            {
                DmgRegistry.Reset(DmgType.SKILL_DMG);
                DmgRegistry.Reset(DmgType.DMG_BY_DRAIN);
                DmgRegistry.Reset(DmgType.POISON);
                DmgRegistry.Reset(DmgType.HEAL);
                DmgRegistry.Reset(DmgType.POISON_BY_UNDEAD_HEAL);
                return;
            }
            // The opponent falls by the skill-counter stage, so only its skill counter is reset;
            // the physical counter is left as it is.
            if (0 >= CalculateHP(SkillTarget.ENEMY, DamageCalculationContext.AFTER_SKILL_COUNTER))
            {
                _pcmodel.ResetSkillCounter(BattleUtils.InvertRegion(TurnRegion), IsSimulation);
                return;
            }
            // The turn side falls to the skill counter, so the drain, poison and heal entries are
            // cleared while SKILL_DMG stays.
            if (0 >= CalculateHP(SkillTarget.SELF, DamageCalculationContext.AFTER_SKILL_COUNTER))
            {
                DmgRegistry.Reset(DmgType.DMG_BY_DRAIN);
                DmgRegistry.Reset(DmgType.POISON);
                DmgRegistry.Reset(DmgType.HEAL);
                DmgRegistry.Reset(DmgType.POISON_BY_UNDEAD_HEAL);
                return;
            }
            // The opponent is dead after drain, and nothing is reset, so the poison and heal
            // entries remain.
            if (0 >= CalculateHP(SkillTarget.ENEMY, DamageCalculationContext.AFTER_DRAIN))
            {
                return;
            }
            // The turn side dies by the drain stage, so poison and both heal kinds are dropped;
            // drain damage already dealt stays.
            if (0 >= CalculateHP(SkillTarget.SELF, DamageCalculationContext.AFTER_DRAIN))
            {
                DmgRegistry.Reset(DmgType.POISON);
                DmgRegistry.Reset(DmgType.HEAL);
                DmgRegistry.Reset(DmgType.POISON_BY_UNDEAD_HEAL);
                return;
            }
            // The turn side falls only once everything is counted; here only POISON is cleared and
            // the heals remain.
            if (0 >= CalculateHP(SkillTarget.SELF, DamageCalculationContext.CALUCULATE_ALL))
            {
                DmgRegistry.Reset(DmgType.POISON);
                return;
            }
            // まだ死なないので回避の処理は無し
            // バトルにて死んだことにはならない
            return;
        }

        /// <summary>
        /// ダメージの記録
        /// ReversiDataにてダメージを計算する場合に利用
        /// 攻守のタイミングに応じてデータの場所が変わる場合はカウンターの計算ロジックに依存する
        /// もしカウンターの数値の不整合があった場合は、自死ダメはなかったことになる
        /// Reversiに渡される値なのでCounterの渡しかたが点でバラバラでシビアです
        ///         GetTotalPhysicalCounterValue/GetTotalSkillCounterValue依存なバグ
        /// </summary>
        public void AddCounterDMGToSelf(ISkill skill, float counterValue)
        {
            // After the model records the counter damage, both counter coefficients are re-read
            // through the getters, which query the defending side and give 0 for the physical
            // counter while penetrating.
            _pcmodel.AddCounterDMGToSelf(skill, counterValue, IsSimulation);
            DmgRegistry.ResetAndRegister(
                DmgType.COUNTER_ATK_COEFFICIENT,
                (decimal)GetTotalPhysicalCounterValue());
            DmgRegistry.ResetAndRegister(
                DmgType.COUNTER_SKILL_COEFFICIENT,
                (decimal)GetTotalSkillCounterValue());
        }

        /// <summary>
        /// ダメージ軽減の記録
        /// </summary>
        public void AddProtectionToOpponent(ISkill skill)
        {
            // Same pattern for protection: the model records the skill, then PROTECTION_ATK and
            // PROTECTION_SKILL_WHOLE are refreshed from it.
            _pcmodel.AddProtectionToOpponent(skill, IsSimulation);
            DmgRegistry.ResetAndRegister(
                DmgType.PROTECTION_ATK,
                (decimal)GetTotalPhysicalProtectionValue());
            DmgRegistry.ResetAndRegister(
                DmgType.PROTECTION_SKILL_WHOLE,
                (decimal)GetTotalSkillProtectionValue());
        }

        /// <summary>
        /// ドラゴンスケイルの記録
        /// </summary>
        public void AddDragonScale(ISkill skill)
        {
            // Both the turn side's and the defending side's dragon-scale entries are refreshed
            // after the model changes.
            _pcmodel.AddDragonScale(skill, IsSimulation);
            DmgRegistry.ResetAndRegister(DmgType.DRAGON_SCALE_SELF, (decimal)GetTotalDragonScaleValue_Self());
            DmgRegistry.ResetAndRegister(DmgType.DRAGON_SCALE_ENEMY, (decimal)GetTotalDragonScaleValue_Opponent());
        }

        /// <summary>
        /// 回復値の記録
        /// </summary>
        public void HealToSelf(ISkill skill, float heal)
        {
            // Skill names containing PRE (a case-sensitive match) take the predator branch and
            // register the unrounded amount; other heals are rounded with STMath.RoundToInt. On an
            // undead turn each heal is booked under a poison type instead.
            if (skill.Name.Contains("PRE"))
            {
               if (IsUndeadTurn)
               {
                   DmgRegistry.Register(DmgType.POISON_BY_UNDEAD_PREDATORS_HEAL, (decimal)heal);
               }
               else
               {
                   DmgRegistry.Register(DmgType.HEAL_BY_PREDATOR, (decimal)heal);
               }
            }
            else
            {
                if (IsUndeadTurn)
                {
                    DmgRegistry.Register(DmgType.POISON_BY_UNDEAD_HEAL, STMath.RoundToInt(heal));
                }
                else
                {
                    DmgRegistry.Register(DmgType.HEAL, STMath.RoundToInt(heal));
                }
            }

            // The key is the UqId followed by the bool's text, so a primary skill with UqId S1
            // writes S1True; a later call for the same skill and flag overwrites the earlier
            // value.
            EffectToValue[skill.UqId + skill.IsPrimary] = heal;
        }

        /// <summary>
        /// 与ダメージの記録
        /// </summary>
        public void AddDMGToOpponent(ISkill skill, float dmg)
        {
            EffectToValue[skill.UqId + skill.IsPrimary] = dmg;
            DmgRegistry.Register(DmgType.SKILL_DMG, (decimal)dmg);
        }

        /// <summary>
        /// 毒ダメージの記録
        /// </summary>
        public void PoisonToOpponent(ISkill skill, float poison)
        {
            EffectToValue[skill.UqId + skill.IsPrimary] = poison;

            // For an undead opponent the poison is booked as HEAL_BY_UNDEAD_POISON, which both
            // damage totals subtract, so the poison heals instead of hurting.
            if (IsUndeadOpponent)
            {
                DmgRegistry.Register(DmgType.HEAL_BY_UNDEAD_POISON, STMath.RoundToInt(poison));
            }
            else
            {
                DmgRegistry.Register(DmgType.POISON, STMath.RoundToInt(poison));
            }
        }

        /// <summary>
        /// 吸収ダメージの記録
        /// </summary>
        public void DrainDMGToOpponent(ISkill skill, float drain)
        {
            EffectToValue[skill.UqId + skill.IsPrimary] = drain;
            // Drain damage is rounded to a whole number before it is registered; the unrounded
            // value still goes into EffectToValue.
            var dmg = STMath.RoundToInt(drain);
            // カウンターの有効無効にかかわらず
            DmgRegistry.Register(DmgType.DMG_BY_DRAIN, dmg);
        }

        /// <summary>
        /// 吸収回復値の記録
        /// </summary>
        public void DrainHealToSelf(ISkill skill, float drain)
        {
            // Unlike the other heal methods, this one writes no EffectToValue entry; on an undead
            // turn the heal is booked as poison.
            var heal = STMath.RoundToInt(drain);
            if (IsUndeadTurn)
            {
                DmgRegistry.Register(DmgType.POISON_BY_UNDEAD_DRAINS_HEAL, heal);
            }
            else
            {
                DmgRegistry.Register(DmgType.HEAL_BY_DRAIN, heal);
            }
        }

        public void HealToOpponent(ISkill skill, float heal)
        {
            // Healing an undead opponent is booked as SKILL_DMG against them. For a living
            // opponent nothing reaches DmgRegistry, and only EffectToValue records the amount.
            if (IsUndeadOpponent)
            {
                DmgRegistry.Register(DmgType.SKILL_DMG, (decimal)heal);
            }

            EffectToValue[skill.UqId + skill.IsPrimary] = heal;
        }

        /// <summary>
        /// HP補強の土台
        /// </summary>
        public void SetHpExpand(ISkill skill, float increaseHp)
        {
            // The increase goes under SELF_ADDITIONAL_TOTAL_HP, while EffectToValue receives the
            // registry's SELF_INCLEASED_TOTAL_HP value truncated to int, not increaseHp itself.
            DmgRegistry.Register(DmgType.SELF_ADDITIONAL_TOTAL_HP, (decimal)increaseHp);
            // 当たり判定も基本的にTotalHPみたいなので拾ってしまうように記録
            EffectToValue[skill.UqId + skill.IsPrimary] = (int)DmgRegistry.Value(DmgType.SELF_INCLEASED_TOTAL_HP);
        }

        /// <summary>
        /// 補強系スキルのAddDataに相当する記録(IF系)
        /// </summary>
        public void SetEnhance(ISkill skill, float value)
        {
            EnhanceValues.Add(skill, value);
        }

        /// <summary>
        /// バフBonusの記録
        /// </summary>
        public void AddBonusByCharaBuffCell()
        {
            // CELL_BUFF is one of the three factors ATK_Bonus multiplies together.
            DmgRegistry.Register(DmgType.CELL_BUFF, (decimal)Battle.CHARA_BUFF_CELL_BONUS);
        }

        /// <summary>
        /// バフBonusの記録
        /// </summary>
        public void AddBonusByTribeCell()
        {
            DmgRegistry.Register(DmgType.CELL_BUFF, (decimal)Battle.TRIBE_CELL_BONUS);
        }

        /// <summary>
        /// バフBonusの記録
        /// </summary>
        public void AddHealByCellBonus()
        {
            // The heal is a tenth of the turn side's total HP at placement, so 500 gives 50. The
            // undead test uses the before-attack form, which skips the drain check, and
            // ResetAndRegister is used here rather than Register.
            var heal = Self_TotalHP_BeforeATK * 0.1f;
            if (IsUndeadTurn_BeforeATK)
            {
                DmgRegistry.ResetAndRegister(DmgType.CELL_POISON_BY_UNDEAD_HEAL, (decimal)heal);
            }
            else
            {
                DmgRegistry.ResetAndRegister(DmgType.CELL_HEAL, (decimal)heal);
            }
        }

        /// <summary>
        /// バフBonusの記録
        /// </summary>
        public void AddDMGByCellDMG_A()
        {
            // Cell damage is a tenth of the turn side's HP after everything, rounded, with a floor
            // of 1. An HP of 254 gives 25, while 3 rounds to 0 and is raised to 1; a negative HP
            // also ends at 1.
            var dmg = STMath.Clamp(STMath.RoundToInt(CalculateHP(SkillTarget.SELF, DamageCalculationContext.CALUCULATE_ALL) * 0.1f), 1, int.MaxValue);
            DmgRegistry.ResetAndRegister(DmgType.CELL_DMG, dmg);
        }

        /// <summary>
        /// バフBonusの記録
        /// </summary>
        public void AddDMGByCellDMG_B()
        {
            // Same rule, based on the SELF_INCLEASED_TOTAL_HP entry: 800 gives 80 and 4 ends at 1
            // after the floor.
            var dmg = STMath.Clamp(STMath.RoundToInt((float)DmgRegistry.Value(DmgType.SELF_INCLEASED_TOTAL_HP) * 0.1f), 1, int.MaxValue);
            DmgRegistry.ResetAndRegister(DmgType.CELL_DMG, dmg);
        }

        /// <summary>
        /// 不死状態の初期化。
        /// 不死状態は保存され続いてしまう
        /// 
        /// それを防ぐ初期化手技。
        /// ([実際の不死状態を反映させること]が目的ではなく、あくまで計算のための残留データを消す)
        /// </summary>
        public void ResetUndeadRegion()
        {
            // SetUndeadRegion ORs sides into UndeadRegion and never clears them, so this reset is
            // needed to drop marks left by earlier skills before new ones are set.
            UndeadRegion = Region.UNKNOWN;
        }

        /// <summary>
        /// 不死記録の初期化 & 記録
        /// </summary>
        public void SetUndeadRegion(ISkill skill, SkillTarget skillTarget)
        {
            // 回復対象に不死が刺さったと記録
            UndeadRegion |= BattleUtils.GetUndeadRegion(skill.Region, skillTarget);
        }

        /// <summary>
        /// 現在のスキル強化ゲージ量を取得する
        /// 取得したい時はViewに依存したり、ユーザデータから引っ張ってくる処理を噛ませて依存性を撲滅する必要があります(2014/10/17)
        /// 撲滅しましたRDDEV-415(2015/07/09)
        /// </summary>
        public float GetEnhanceTotal(ISkill skill)
        {
            return EnhanceValues.GetEnhanceTotal(skill);
        }

        /// <summary>
        /// PRE(キャラキャラバフが参照したいとき用のデータ置き場)
        /// トラバーサル内の指定時点の状態をMagicキーワードでなく使い回し利用するためのデータ格納場所
        /// </summary>
        private Dictionary<string, float> BackStageBuffTotal;
        public void UpdateBackStageBuffInfo()
        {
            // Relies on Deck_self, which only the full constructor sets, and only when given a
            // deck. Each back-stage entry's current buff total is stored by UqId; the add with 1
            // only creates the key, which is then overwritten.
            Deck_self.BackStage.AllEntries.ForEach(c =>
            {
                if (!BackStageBuffTotal.ContainsKey(c.UqId))
                {
                    BackStageBuffTotal.Add(c.UqId, 1);
                }
                BackStageBuffTotal[c.UqId] = BuffRegistry.GetBuffTotal(c.UqId);
            });
        }

        /// <summary>
        /// スキルからの参照が必要な時は GetBackStageBuffTotal(Card.UqId) とそっくそかたちで
        /// </summary>
        public float GetBackStageBuffTotal(string uqid)
        {
            // A uqid not captured by UpdateBackStageBuffInfo yields 1.0, so that method must run
            // first for a real value to come back.
            return BackStageBuffTotal.ContainsKey(uqid) ? BackStageBuffTotal[uqid] : 1.0f;
        }

        /// <summary>
        /// ターン開始時のHP補助
        /// これがないとダメージ判定がかわっちゃいます
        /// </summary>
        public static void SetCurrentHP_AtTurnStart(IDeck deck_self, IDeck deck_enemy)
        {
            // The values are written to statics, so they apply to every visitor until the next
            // call; both decks must be non-null.
            Self_CurrentHP_At_TurnStart = deck_self.CurrentHP;
            Self_TotalHP_At_TurnStart = deck_self.TotalHP;
            Opponent_CurrentHP_At_TurnStart = deck_enemy.CurrentHP;
            Opponent_TotalHP_At_TurnStart = deck_enemy.TotalHP;
        }

        /// <summary>
        /// ドラゴンスケイルだけ見てるスキル取得のロジック、これでいいのか?
        /// </summary>
        public List<PCDO> GetDragonScaleSkills()
        {
            return _pcmodel.GetDragonScaleSkills(TurnRegion);
        }

        public void AddKPILog(ISkill skill, float damage)
        {
            // Logging happens only for non-simulation runs that have a BattleKPI; a card-less
            // visitor logs with an empty uqId.
            if (IsSimulation) {
                return;
            }
            if (BattleKPI == null) {
                return;
            }
            var uqId = (Card == null) ? string.Empty : Card.UqId;
            // Note:スキル名はパスから取得するらしい
            //      命名規則が分かると良かったのだけど、短絡的に組むと、括弧の中全部文字列になっちゃって仕様に沿ってない値になっちゃう。
            BattleKPI.AddSkillDamage(uqId, skill, damage);
        }

        /// <summary>
        /// 固定化
        /// </summary>
        public void FixPenetrateFlag()
        {
            // Captures the current penetration result; after this IsPenetrating no longer consults
            // PenetrateRegistory, and no shown member clears the flag again.
            this.fixedPenetrating = IsPenetrating;
            this.penetrateFixingFlag = true;
        }

        /// <summary>
        /// ゲッター分離してProcess間でやりとりします。
        /// </summary>
        private void SetIsSimulation(bool flag)
        {
            IsSimulation = flag;
        }

        public void AddInvokedCompositeChildSkill(ISkill skill)
        {
            // The list is created on first use; adding the same skill again stores a second entry.
            if (InvokedCompositeChildSkill == null) {
                InvokedCompositeChildSkill = new List<ISkill>();
            }

            InvokedCompositeChildSkill.Add(skill);
        }

        public bool IsInvokedCompositeChild(ISkill skill)
        {
            // Before any child is added, no skill counts as invoked.
            if (InvokedCompositeChildSkill == null) {
                return false;
            }

            return InvokedCompositeChildSkill.Contains(skill);
        }

        public List<ISkill> GetInvokedCompositeChildSkills(ISkill skill)
        {
            if (InvokedCompositeChildSkill == null) {
                return new List<ISkill>();
            }

            // Children are matched by substring: every recorded skill whose UqId contains the
            // given skill's UqId is returned, so a parent P1 matches a child P1_a. A new empty
            // list comes back when nothing was recorded.
            return InvokedCompositeChildSkill.Where(child => child.UqId.Contains(skill.UqId)).ToList();
        }

        public void RegisterBuff(string uqId, ISkill skill, float value, bool isKeep)
        {
            // Passes the context last given to SetContext, so SetContext needs to run before buffs
            // are registered.
            BuffRegistry.Register(uqId, skill, value, isKeep, _context);
        }

        /// <summary>
        /// プレイヤーが行う・・・
        /// レッジストリ値をストック行為に相当させる、
        /// シナプクレイア用の処理
        /// </summary>
        public void RegisterBackstageEnhance()
        {
            // A card-less visitor registers a neutral 1 instead of the card's drawing buff; the
            // entry is then frozen.
            var buff = Card == null ? 1 : (decimal)BuffRegistry.GetDrawingBuff(Card.UqId);
            DmgRegistry.ResetAndRegister(DmgType.BUFF_DEBUFF, buff);
            DmgRegistry.Freeze(DmgType.BUFF_DEBUFF);
        }

        /// <summary>
        /// BackStageでのバフデバフ回転ゲーム(笑)が解決してなかったので、
        /// DamageType.BUFF_BONUSにバフデバフ値をRegistoryしてた
        /// </summary>
        public void RegisterPlacedPieceBuffDebbuff()
        {
            if (Card == null) {
                return;
            }
            // BUFF_BONUS is one of the three factors of ATK_Bonus and is snapshotted right after
            // it is registered.
            DmgRegistry.ResetAndRegister(DmgType.BUFF_BONUS, (decimal)BuffRegistry.GetPuttingBuff(Card.UqId));
            SnapshootDMG(DmgType.BUFF_BONUS);
        }
        
        internal void RegisterCurse(string skillUqId, string cardUqId, int curseDmg, bool isSimulation)
        {
            // After the curse is added, the turn side's dragon-scale total and the CURSE total are
            // both re-read into DmgRegistry. isSimulation here is the caller's flag, not this
            // visitor's.
            Curse.Register(skillUqId, cardUqId, curseDmg, isSimulation);
            DmgRegistry.ResetAndRegister(
                DmgType.DRAGON_SCALE_SELF,
                (decimal)_pcmodel.GetTotalDragonScaleValue(
                                  TurnRegion,
                                  IsSimulation));
            DmgRegistry.ResetAndRegister(DmgType.CURSE, (decimal)Curse.GetTotalCurseDmg());
            
        }

        /// <summary>
        /// 生命ドレインのときにATKがインクリーズされてないのはたぶんここで最初に登録した値を利用しているから
        /// Toolの中でTest登録をしようもんならたぶんBeforeが壊れる   08/21 CardBuffが消しているからそこから撃ってくるのかな・・・
        /// </summary>
        public void RegisterATK(decimal init_atk)
        {
            DmgRegistry.ResetAndRegister(DmgType.ATK_INIT, init_atk);
        }

        /// <summary>
        /// Replaces the flip bonus computed in the constructor, and ATK_Bonus reads the new value.
        /// </summary>
        public void RegisterFlipBonus(decimal flipBonus)
        {
            DmgRegistry.ResetAndRegister(DmgType.FLIP_BONUS, flipBonus);
        }

        /// <summary>
        /// [生贄被害]
        /// </summary> 
        internal void SetSacrifice(int sacrifice)
        {
            DmgRegistry.ResetAndRegister(DmgType.SACRIFICE, (decimal)sacrifice);
        }

        /// <summary>
        /// Thin wrapper over DmgRegistry.Freeze; RegisterPlacedPieceBuffDebbuff uses it.
        /// </summary>
        public void SnapshootDMG(DmgType type)
        {
            DmgRegistry.Freeze(type);
        }

        public int CalculateHP(SkillTarget target, IDamageCalculationContext context)
        {
            // SELF and ENEMY start from the HP snapshots taken at construction, and any other
            // target throws. The registry result is truncated toward zero, so 12.9 becomes 12 and
            // -0.5 becomes 0, which TryToAvoidDamage counts as dead.
            var baseHP =
                target == SkillTarget.SELF ? Self_CurrentHP_BeforeATK :
                target == SkillTarget.ENEMY ? Opponent_CurrentHP_BeforeATK :
                int.MinValue;

            if (baseHP == int.MinValue)
            {
                throw new Exception(string.Format("invalid target: {0}", target));
            }

            return (int)DmgRegistry.Calculate((decimal)baseHP, target, context);
        }

        internal string DumpCalculate(SkillTarget target, IDamageCalculationContext context)
        {
            // Uses the same target selection as CalculateHP but returns the registry's text dump
            // instead of a number.
            var hp =
                target == SkillTarget.SELF ? Self_CurrentHP_BeforeATK :
                target == SkillTarget.ENEMY ? Opponent_CurrentHP_BeforeATK :
                int.MinValue;

            if (hp == int.MinValue) {
                throw new Exception(string.Format("invalid target: {0}", target));
            }
            return DmgRegistry.DumpCalculate(hp, target, context);
        }

        public void SetContext(TraverseContext context)
        {
            _context = context;
            // Simulation is detected by testing the AI_SIMULATION bit, so a context combining it
            // with other flags still counts as simulation.
            SetIsSimulation((context & TraverseContext.AI_SIMULATION) == TraverseContext.AI_SIMULATION);
        }

        /// <summary>
        /// IsGimmickTurn compares TurnCount against this value.
        /// </summary>
        public const int GimmickTurnCount = 99;

        // ここから先はModelVisitorの真の責任ではありません(コンストラクタでなくゲッターセッタ経由で与えられた情報
        // ただ渡すにはAI用の情報が錯綜している時点で情報のパターンが多すぎて特化したパターンにわけて実装するに至ってません。本来は違ったViewが必要な情報ですが、Utilは今まで通り利用しえます。
        // あと、データを切り出しても木で分類していたいよね・・・

        private bool penetrateFixingFlag;
        /// <summary>
        /// Set by FixPenetrateFlag and read by IsPenetrating only while penetrateFixingFlag is
        /// true.
        /// </summary>
        private bool fixedPenetrating;
        /// <summary>
        /// Protection model shared with the caller; the protection, counter and dragon-scale
        /// methods here delegate to it.
        /// </summary>
        private ProtectionCounterModel _pcmodel;
        private IRandomSeedGen _randomSeedGen;
        /// <summary>
        /// Keeps its default until SetContext runs, and RegisterBuff forwards it to BuffRegistry.
        /// </summary>
        private TraverseContext _context;
    }  
}
