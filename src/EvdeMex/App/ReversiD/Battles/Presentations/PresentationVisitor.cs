/*
 * Collects the presentation routines produced while a turn is resolved and plays them in a fixed
 * order. AddPresentation sorts each routine by its timing code into one of three serial queues,
 * and Presentation runs Part1, Part2 and Part3 in turn before TearDownTask. Protection, counter
 * and trap routines gather into parallel tasks that are created on first use, and the physical
 * ones also raise flags. SetATK_SKILL_Delay reads those tasks and flags, so it only sees what was
 * added before it is called. The clock-bomb buff list is static and shared by every instance, and
 * per-location 5A routines and pending piece-counter-trap skills can be awaited with the two Wait
 * coroutines.
 */
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public class PresentationVisitor : EvdeMex.App.ReversiD.Battles.Interfaces.IPresentationVisitor
    {
        /// <summary>
        /// Skills whose piece-counter trap presentation is still running; WaitPieceCounterTrapTask
        /// blocks until this list is empty, so each add needs a matching remove.
        /// </summary>
        private readonly System.Collections.Generic.List<EvdeMex.App.ReversiD.Battles.Core.Skills.ISkill> _processingPieceCounterTrapPresentation = new System.Collections.Generic.List<EvdeMex.App.ReversiD.Battles.Core.Skills.ISkill>();
        // アニメーション実行順を制御するRoutine
        private readonly EvdeMex.App.ReversiD.Utils.Routine2 before6A = EvdeMex.App.ReversiD.Utils.Routine2.Serial();
        /// <summary>
        /// With before6A taking Part1 (START and 1x to 6x codes), before7E takes Part2 (7A to 7D),
        /// and after7E takes Part3 plus the poison task.
        /// </summary>
        private readonly EvdeMex.App.ReversiD.Utils.Routine2 before7E = EvdeMex.App.ReversiD.Utils.Routine2.Serial();
        private readonly EvdeMex.App.ReversiD.Utils.Routine2 after7E = EvdeMex.App.ReversiD.Utils.Routine2.Serial();
        protected int _waveId;
        /// <summary>
        /// Created by the first AddPoisonTask call, which also appends it to after7E; it stays null
        /// if no poison routine is added.
        /// </summary>
        private EvdeMex.App.ReversiD.Utils.Routine2 _poisonTasks;

        public PresentationVisitor(int waveId, EvdeMex.App.ReversiD.Battles.Interfaces.IFlipLines fList, bool isPlayersTurn, bool isDrawPhase)
        {
            _waveId = waveId;
            IsPlayersTurn = isPlayersTurn;

            Flist = fList;

            // Location stays null when there is no flip list or it has no head, as with the
            // clock-bomb subclass.
            if (fList != null && fList.Head != null)
            {
                Location = new EvdeMex.App.ReversiD.Common.Interfaces.Location(fList.Head.Col, fList.Head.Row);
            }

            InvokedATKCounter = new System.Collections.Generic.List<string>();
            InvokedATKPieceCounter = new System.Collections.Generic.List<string>();

            // 処理が重なるものを並列処理するようにしたRoutine
            AvoidTask = EvdeMex.App.ReversiD.Utils.Routine2.Parallel(); // 基底コマ消滅演出
            AvoidTask_Trap = EvdeMex.App.ReversiD.Utils.Routine2.Parallel(); // 基底消滅演出（地雷/ターミナル）

            // 終了まで待つRoutineを返却
            TurnCompleteTask = EvdeMex.App.ReversiD.Utils.Routine2.Parallel();

            // 終了処理に属する Routine
            TearDownTask = EvdeMex.App.ReversiD.Utils.Routine2.Parallel(
                isDrawPhase ? EvdeMex.App.ReversiD.Utils.Routine2.Empty() : EvdeMex.App.ReversiD.Utils.Routine2.Func(() =>
                {
                    // Runs only outside the draw phase; in the draw phase TearDownTask starts out
                    // empty.
                    EvdeMex.App.ReversiD.Presentations.BattleWarmup.DisableParticles(waveId);
                    BattleObjectPool.ATKDispPool.ReturnAll();
                })
            );

            // Afterwards these flags only ever become true, through the physical Add methods;
            // nothing in this class resets them.
            HasPhysicalCounterDamageTask = false;
            HasPhysicalTrapTask = false;

            Hock_5A = new System.Collections.Generic.Dictionary<EvdeMex.App.ReversiD.Common.Interfaces.ILocation, System.Collections.Generic.List<EvdeMex.App.ReversiD.Utils.Routine2>>();

            // チェイン数０
            ComboCount = 0;

            // Routines added to the three queues after construction still play, because the queue
            // objects themselves are in this sequence. Subclasses can replace the whole sequence
            // through the protected setter.
            Presentation = EvdeMex.App.ReversiD.Utils.Routine2.Serial(
                before6A,
                before7E,
                // プレゼンテーション後
                after7E,
                TearDownTask
            ).IgnoreChildrenEndTime();
        }

        public EvdeMex.App.ReversiD.Utils.Routine2 Presentation { get; protected set; }

        public EvdeMex.App.ReversiD.Common.Interfaces.ILocation Location { get; private set; }

        public EvdeMex.App.ReversiD.Battles.Interfaces.IFlipLines Flist { get; private set; }
        public EvdeMex.App.ReversiD.Battles.Views.GamePiece Piece { get; set; }
        public EvdeMex.App.ReversiD.Battles.Views.GameChara Chara { get; set; }
        public EvdeMex.App.ReversiD.Battles.Views.ATKDisplay ATKDisp { get; set; }
        public int ComboCount { get; set; }
        public EvdeMex.App.ReversiD.Utils.Routine2 PhysicalProtectionTrapTask { get; private set; }
        public EvdeMex.App.ReversiD.Utils.Routine2 PhysicalCounterDamageTask { get; private set; }
        public EvdeMex.App.ReversiD.Utils.Routine2 PhysicalCounterTrapTask { get; private set; }
        public EvdeMex.App.ReversiD.Utils.Routine2 SkillProtectionTask { get; private set; }
        public EvdeMex.App.ReversiD.Utils.Routine2 SkillCounterDamageTask { get; private set; }
        public EvdeMex.App.ReversiD.Utils.Routine2 SkillCounterTrapTask { get; private set; }
        public bool HasPhysicalCounterDamageTask { get; private set; }
        public bool HasPhysicalTrapTask { get; private set; }
        public bool HasPhysicalProtection { get; set; }
        public EvdeMex.App.ReversiD.Utils.Routine2 AvoidTask_Trap { get; private set; }
        public EvdeMex.App.ReversiD.Utils.Routine2 AvoidTask { get; private set; }
        public EvdeMex.App.ReversiD.Utils.Routine2 TearDownTask { get; private set; }

        public System.Collections.Generic.Dictionary<EvdeMex.App.ReversiD.Common.Interfaces.ILocation, System.Collections.Generic.List<EvdeMex.App.ReversiD.Utils.Routine2>> Hock_5A { get; set; }

        public bool IsPlayersTurn { get; protected set; }
        public bool HasLastShooting { get; set; }
        public bool HasComboVoice { get; set; }

        // ターンが完全に終了するまで待つためのRoutine
        public EvdeMex.App.ReversiD.Utils.Routine2 TurnCompleteTask { get; set; }

        public bool IsSummoning { get; set; }

        // ボスコマ召喚で取得したuqIDをここにセットしておけば強制退場するコマが先に退場する
        public string ForceEntrieUqID { get; set; }

        #region クロックボムバフ

        /// <summary>
        /// Static, so one pending clock-bomb buff list is shared by every visitor instance.
        /// </summary>
        private static System.Collections.Generic.List<EvdeMex.App.ReversiD.Battles.Core.Skills.ISkill> invokedClockBuff =
            new System.Collections.Generic.List<EvdeMex.App.ReversiD.Battles.Core.Skills.ISkill>();

        // 無限ループ対策で演出実行後にtargetを消す
        // こちらはクロックボムによるバフ当選した処理でデータ生成されるたびにアクセスするので、
        // targetを消すのはPresentationVisitorの設計上途中で消せないため、Visitor側が演出実行直前で取るようにしている
        public static void SetInvokedClockBombBuff(System.Collections.Generic.List<EvdeMex.App.ReversiD.Battles.Core.Skills.ISkill> invokedBuff)
        {
            // A null argument keeps whatever list was set before.
            if (invokedBuff == null)
            {
                return;
            }

            // The caller's list is stored by reference, so the Clear in
            // GetInvokedClockBomBuff_ThenForget also empties that same list.
            invokedClockBuff = invokedBuff;
        }

        public static System.Collections.Generic.List<EvdeMex.App.ReversiD.Battles.Core.Skills.ISkill> GetInvokedClockBomBuff_ThenForget()
        {
            // The copy is taken before clearing, so the caller keeps the buffs. The next read gets
            // an empty list until Set is called again.
            var cache = new System.Collections.Generic.List<EvdeMex.App.ReversiD.Battles.Core.Skills.ISkill>(invokedClockBuff);
            invokedClockBuff.Clear();

            return cache;
        }

        #endregion

        /// <summary>
        /// オファー等による、通常プレゼン後に追加で行われるプレゼン
        /// </summary>
        /// <param name="at"></param>
        /// <param name="presentation"></param>
        /// <param name="turnCount"></param>
        /// <param name="visitor"></param>
        public virtual void AddPresentation(string at, System.Collections.IEnumerator presentation, int turnCount, EvdeMex.App.ReversiD.Battles.Core.Models.RoutingVisitor visitor)
        {
            // visitor must be non-null. A routine counts as main accessory only when the visitor
            // reports that no placed skill was invoked, and that flag goes into AttachEndTime with
            // the timing code.
            var isMainAccessory = !visitor.InvokedPlacedSkill;
            presentation = BattleAnimationScheduler.AttachEndTime(at, presentation, isMainAccessory, visitor);

            // Every code maps to some part, so no routine is dropped. For example, "3A" goes to
            // Part1, "7C" to Part2 and "7E" to Part3.
            switch (GetPresentationPart(at))
            {
                case PresentationPart.Part1:
                    before6A.Add(presentation);
                    break;

                case PresentationPart.Part2:
                    before7E.Add(presentation);
                    break;

                case PresentationPart.Part3:
                    after7E.Add(presentation);
                    break;
            }
        }

        /// <summary>
        /// Skill protection sets no flag; SetATK_SKILL_Delay checks whether this task exists
        /// instead. A call with no tasks still creates it, and the task then counts as present
        /// there.
        /// </summary>
        public void AddSkillProtectionTask(params System.Collections.IEnumerator[] tasks)
        {
            if (SkillProtectionTask == null)
            {
                SkillProtectionTask = EvdeMex.App.ReversiD.Utils.Routine2.Parallel();
            }

            SkillProtectionTask.Add(tasks);
        }

        /// <summary>
        /// Sets the same HasPhysicalTrapTask flag as AddPhysicalCounterTrapTask, so that flag alone
        /// cannot tell the two sources apart.
        /// </summary>
        public void AddPhysicalProtectionTrapTask(params System.Collections.IEnumerator[] tasks)
        {
            if (PhysicalProtectionTrapTask == null)
            {
                PhysicalProtectionTrapTask = EvdeMex.App.ReversiD.Utils.Routine2.Parallel();
            }

            PhysicalProtectionTrapTask.Add(tasks);

            HasPhysicalTrapTask = true;
        }

        /// <summary>
        /// The only place HasPhysicalCounterDamageTask becomes true.
        /// </summary>
        public void AddPhysicalCounterDamageTask(params System.Collections.IEnumerator[] tasks)
        {
            if (PhysicalCounterDamageTask == null)
            {
                PhysicalCounterDamageTask = EvdeMex.App.ReversiD.Utils.Routine2.Parallel();
            }

            PhysicalCounterDamageTask.Add(tasks);

            HasPhysicalCounterDamageTask = true;
        }

        public void AddSkillCounterDamageTask(params System.Collections.IEnumerator[] tasks)
        {
            if (SkillCounterDamageTask == null)
            {
                SkillCounterDamageTask = EvdeMex.App.ReversiD.Utils.Routine2.Parallel();
            }

            SkillCounterDamageTask.Add(tasks);
        }

        public void AddPhysicalCounterTrapTask(params System.Collections.IEnumerator[] tasks)
        {
            if (PhysicalCounterTrapTask == null)
            {
                PhysicalCounterTrapTask = EvdeMex.App.ReversiD.Utils.Routine2.Parallel();
            }

            PhysicalCounterTrapTask.Add(tasks);

            HasPhysicalTrapTask = true;
        }

        public void AddSkillCounterTrapTask(params System.Collections.IEnumerator[] tasks)
        {
            if (SkillCounterTrapTask == null)
            {
                SkillCounterTrapTask = EvdeMex.App.ReversiD.Utils.Routine2.Parallel();
            }

            SkillCounterTrapTask.Add(tasks);
        }

        public void AddPoisonTask(System.Collections.IEnumerator tasks)
        {
            // The first call fixes where poison sits in Part3: after7E entries added before it run
            // earlier, and those added after it run later. Later poison routines join the same
            // parallel task.
            if (_poisonTasks == null)
            {
                _poisonTasks = EvdeMex.App.ReversiD.Utils.Routine2.Parallel();

                // 毒トリガーは、３Ａのトラップ同様アニメーション『開始まで』終わればもう次に行ってしまう
                after7E.Add(_poisonTasks);
            }

            _poisonTasks.Add(tasks);
        }

        public static PresentationPart GetPresentationPart(string at)
        {
            // Matching is unanchored, so the pattern only has to appear somewhere in at, and a
            // null at throws from Regex.IsMatch. "6A" gives Part1 because digits 1 to 6 are
            // checked before 7.
            if (System.Text.RegularExpressions.Regex.IsMatch(at, "START|(1|2|3|4|5|6)[A-Z]"))
            {
                return PresentationPart.Part1;
            }

            // Only 7A to 7D match; "7E" and later letters fall to Part3, together with 8x, 9x and
            // anything unrecognised.
            if (System.Text.RegularExpressions.Regex.IsMatch(at, "7(A|B|C|D)"))
            {
                return PresentationPart.Part2;
            }

            return PresentationPart.Part3;
        }

        // 現在のtimeから0.4から2.5秒の時間
        public float ATK_SKILL_Delay { get; private set; }

        public System.Collections.Generic.List<string> InvokedATKCounter { get; protected set; }
        public System.Collections.Generic.List<string> InvokedATKPieceCounter { get; protected set; }
        /// <summary>
        /// Stores an absolute time (UnityEngine.Time.time plus a wait), not a duration. Call it
        /// after all protection, counter and trap tasks are added, since it reads their current
        /// state.
        /// </summary>
        public void SetATK_SKILL_Delay(EvdeMex.App.ReversiD.Battles.Core.Models.RoutingVisitor rVisitor)
        {
            var timeNow = UnityEngine.Time.time;
            var has5FPresent = rVisitor.Invoked_5F.Any(skill => skill.Type == EvdeMex.App.ReversiD.Common.Essentials.SkillType.DAMAGE);
            // Without a DAMAGE-type skill in Invoked_5F there is nothing to wait for, so the delay
            // is the current time.
            if (has5FPresent == false)
            {
                ATK_SKILL_Delay = timeNow;
                return;
            }

            // Each kind of response sets one bit: skill protection 1, skill counter 2, physical
            // protection 4, physical counter or trap 8.
            int waitFlags = 0;
            // 通常防御
            if (HasPhysicalProtection)
            {
                waitFlags = waitFlags | System.Convert.ToInt32("0100", 2);
            }
            // 物理カウント 物理カウント罠
            if (PhysicalProtectionTrapTask != null || HasPhysicalCounterDamageTask || HasPhysicalTrapTask)
            {
                waitFlags = waitFlags | System.Convert.ToInt32("1000", 2);
            }
            // スキル防御
            if (SkillProtectionTask != null)
            {
                waitFlags = waitFlags | System.Convert.ToInt32("0001", 2);
            }
            // スキル反射 スキル反射罠
            if (SkillCounterDamageTask != null || SkillCounterTrapTask != null)
            {
                waitFlags = waitFlags | System.Convert.ToInt32("0010", 2);
            }

            // Physical and skill flags give different waits. Any physical counter or trap (8 or
            // higher) gives 2.5s, physical protection without it (4 to 7) gives 1.8s; skill bits
            // alone (1 to 3) give 0.4s. Example: protection only = 4 gives 1.8s.
            var delaySec =
                waitFlags >= System.Convert.ToInt32("1000", 2) ? 2.5f :
                waitFlags >= System.Convert.ToInt32("0100", 2) ? 1.8f :
                0.4f;
            // Example: skill protection plus physical protection gives 1 | 4 = 5, which is at
            // least 4 but below 8, so the wait is 1.8s. Skill counter alone gives 2 and a wait of
            // 0.4s.
            ATK_SKILL_Delay = timeNow + delaySec;
        }

        public EvdeMex.App.ReversiD.Common.Essentials.ProtectionType ReqCounterPresentation { get; private set; }
        public void SetReqCounterPresentation(EvdeMex.App.ReversiD.Common.Essentials.ProtectionType pType)
        {
            // Types accumulate with bitwise OR and are never cleared, so repeating a type changes
            // nothing and the value keeps every type requested so far.
            ReqCounterPresentation = ReqCounterPresentation | pType;
        }

        /// <summary>
        /// 5Aで実行される再生演出を表示する
        /// 配列で渡して、共通の場所に対して実行される演出を順番に一括で渡すことができるように対応
        /// </summary>
        /// <param name="location"></param>
        /// <param name="routine"></param>
        public void SetHock_5A(EvdeMex.App.ReversiD.Common.Interfaces.ILocation location, EvdeMex.App.ReversiD.Utils.Routine2 routine)
        {
            // Lookup uses ILocation's equality, so two location objects for the same cell share
            // one list only if that type compares by value.
            if (!Hock_5A.ContainsKey(location))
            {
                Hock_5A[location] = new System.Collections.Generic.List<EvdeMex.App.ReversiD.Utils.Routine2>();
            }

            Hock_5A[location].Add(routine);
        }

        /// <summary>
        /// 処理中のコマ攻撃時罠演出リスト
        /// </summary>
        /// <param name="skill"></param>
        public void AddProcessingPieceCounterTrapPresentation(EvdeMex.App.ReversiD.Battles.Core.Skills.ISkill skill)
        {
            // Duplicates are allowed, and each add needs its own remove before the wait can end.
            _processingPieceCounterTrapPresentation.Add(skill);
        }

        /// <summary>
        /// 処理中のコマ攻撃時罠演出リストから削除
        /// </summary>
        /// <param name="skill"></param>
        public void removeProcessingPieceCounterTrapPresentation(EvdeMex.App.ReversiD.Battles.Core.Skills.ISkill skill)
        {
            // Removes a single occurrence; a skill that is not in the list is ignored.
            if (!_processingPieceCounterTrapPresentation.Contains(skill)) return;
            _processingPieceCounterTrapPresentation.Remove(skill);
        }

        /// <summary>
        /// コマ攻撃時罠演出が終わるのを待つためのコルーチン
        /// </summary>
        /// <returns></returns>
        public System.Collections.IEnumerator WaitPieceCounterTrapTask()
        {
            // Polls once per frame and ends only when the list is empty, so it never ends if a
            // skill is added but not removed.
            while (_processingPieceCounterTrapPresentation.Count > 0)
            {
                yield return null;
            }
        }

        /// <summary>
        /// ピースカウンターの演出が再生しているか
        /// </summary>
        public System.Collections.IEnumerator WaitPieceCounterEffects()
        {
            // Ends at once when no 5A routine was ever registered.
            if (Hock_5A == null) yield break;
            if (Hock_5A.Count == 0) yield break;

            var waiting = true;

            while (waiting)
            {
                // Waits while any registered routine is not yet empty. Entries are never removed
                // from Hock_5A, so the wait relies on every routine reaching IsEmpty. The loop
                // yields once more after the check turns false, so it always takes at least one
                // frame.
                waiting = Hock_5A.Values.Any(effect => effect.Any(routine => !routine.IsEmpty));
                yield return null;
            }
        }
    }
}
