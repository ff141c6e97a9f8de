/*
 * Holds the battle turn as a graph of named TurnState objects: CreateAllStates makes the states
 * and BuildTree wires them through AddBranch. Every lookup goes through a name-to-state
 * dictionary. Each constructor that builds a tree fills AllStates, then dic, then calls BuildTree,
 * because AddBranch resolves names with GetState. RegisterSkill checks a skill definition and
 * hands it to the state where it begins or to END, and Traverse starts the walk at a routing
 * visitor's begin state and lets the states pass it along their children. Clone and the JSON
 * constructor rebuild the dictionary and the tree over copied or deserialized states, and
 * FixReference points skills and states at newly built cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Core;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// ターン状態管理用のステートレスマシン
    /// </summary>
    public class TurnStateMachine
    {
        /// <summary>
        /// すべての状態（Unity側からは参照しての初期化になる）
        /// </summary>
        public List<TurnState> AllStates { get; private set; }
        
        /// <summary>
        /// JSON 化するために参照型ではなく IList{ISkill} を継承した List{ISkill}型で持つ
        /// 参照が壊れちゃうので…
        /// コレはすべてのスキルを管理するのではなくて、
        /// スキル効果として召喚された継続スキルのみ管理する。
        /// </summary>
        /// <value>スキル.</value>
        public List<ISkill> AllSkills { get; internal set; }
        
        /// <summary>
        /// すべての状態を作ります
        /// 継承先でカスタマイズ可能
        /// </summary>
        /// <returns>The all states.</returns>
        protected virtual List<TurnState> CreateAllStates()
        {
            // Each Name must be unique and must match the names used in BuildTree, because
            // ToDictionary throws on a duplicate key and GetState throws on an unknown one. The
            // order here is the order that AllStates, FixReference and Equals see.
            return new List<TurnState> () {
				new TurnState_Start (),
				new TurnState_End (),
				new TurnState_2A (),
				new TurnState_2B (),
				new TurnState_2C (),
				new TurnState_2D (),
				new TurnState_2E (), 
				new TurnState_2F (),
				new TurnState_2N (),
				new TurnState_2G (),
				new TurnState_2H (),
				new TurnState_2K (),
				new TurnState_2L (),
				new TurnState_2M (),
				new TurnState_3A (),
				new TurnState_3D (),
				new TurnState_3F (),
				new TurnState_3H (),
				new TurnState_3I (),
				new TurnState_4A (),
				new TurnState_4B (),
				new TurnState_4C (),
				new TurnState_4D (),
				new TurnState_4E (),
				new TurnState_4F (),
				new TurnState_4G (),
				new TurnState_4H (),
				new TurnState_4J (),
				new TurnState_5A (),
				new TurnState_5B (),
				new TurnState_5C (),
				new TurnState_5I (),
				new TurnState_5H (),
				new TurnState_5D (),
				new TurnState_5E (),
				new TurnState_5F (),
				new TurnState_5G (),
				new TurnState_5J (),
				new TurnState_6A (),
				new TurnState_6B (),
				new TurnState_7A (),
				new TurnState_7D (),
				new TurnState_7E (),
				new TurnState_8F (),
				new TurnState_9A (),
				new TurnState_9B (),
				new TurnState_9C (),
				new TurnState_9D (),
				new TurnState_10A (),
				new TurnState_10D (),
				new TurnState_10B ()
			};
        }
        
        /// <summary>
        /// 分岐を作って状態と状態をつないでいく
        /// 
        /// join は深さ優先で行われる（ループに注意）
        /// </summary>
        protected virtual void BuildTree()
        {

            // Edges are grouped in runs: each state in a run lists every later state of the run
            // plus the run's exit. So from 2A any of 2B through 2K can be reached directly, and 2K
            // leads on to 3A. Children are added in the order given.
            AddBranch ("START", "2A");
            AddBranch ("2A", "2B",
				"2L", "2N", "2M", "2C",
				"2D", "2E", "2F", "2G",
				"2H", "2K");
            AddBranch ("2B", "2L", "2N", "2M", "2C",
				"2D", "2E", "2F", "2G",
				"2H", "2K");
            AddBranch ("2L", "2N", "2M", "2C",
				"2D", "2E", "2F", "2G",
				"2H", "2K");
            AddBranch ("2N", "2M", "2C",
				"2D", "2E", "2F", "2G",
				"2H", "2K");
            AddBranch ("2M", "2C",
				"2D", "2E", "2F", "2G",
				"2H", "2K");
            AddBranch ("2C", "2D", "2E", "2F", "2G",
				"2H", "2K");
            AddBranch ("2D", "2E", "2F", "2G",
				"2H", "2K");
            AddBranch ("2E", "2F", "2G",
				"2H", "2K");
            AddBranch ("2F", "2G",
				"2H", "2K");
            AddBranch ("2G", "2H", "2K");
            AddBranch ("2H", "2K");
            AddBranch ("2K", "3A");
            AddBranch ("3A", "3D");
            AddBranch ("3D", "3F", "3H", "3I", "4A");
            AddBranch ("3F", "3H", "3I", "4A");
            AddBranch ("3H", "3I", "4A");
            AddBranch ("3I", "4A");
            AddBranch ("4A", "4B");
            AddBranch ("4B", "4C", "4G");
            AddBranch ("4C", "4D", "4E", "4G");
            AddBranch ("4D", "4E", "4G");
            // 4E lists itself and 4F lists 4E, so this part of the graph holds a cycle, which
            // matters for the depth-first joining noted above.
            AddBranch ("4E", "4F", "4E", "4G");
            AddBranch ("4F", "4E", "4G");
            AddBranch ("4G", "4H", "4J", "5A");
            AddBranch ("4H", "4J", "5A");
            AddBranch ("4J", "5A");
            AddBranch ("5A", "5B");
            // 5B and 5C both list 5A, and 5A leads only to 5B, so this run can return to its start
            // before leaving through 7A, 7D or 7E.
            AddBranch ("5B", "5C", "5A", "5H", "5I", "6A", "6B", "5E", "5J", "5D", "5F", "5G", "7A", "7D", "7E");
            AddBranch ("5C","5A", "5H", "5I", "6A", "6B", "5E", "5J", "5D", "5F", "5G", "7A", "7D", "7E");
            AddBranch ("5H", "5I", "6A", "6B", "5E", "5J", "5D", "5F", "5G", "7A", "7D", "7E");
            AddBranch ("5I", "6A", "6B", "5E", "5J", "5D", "5F", "5G", "7A", "7D", "7E");
            AddBranch ("6A", "6B", "5E", "5J", "5D", "5F", "5G", "7A", "7D", "7E");
            AddBranch ("6B", "5E", "5J", "5D", "5F", "5G", "7A", "7D", "7E");
            AddBranch ("5E", "5J", "5D", "5F", "5G", "7A", "7D", "7E");
            AddBranch ("5J", "5D", "5F", "5G", "7A", "7D", "7E");
            AddBranch ("5D", "5F", "5G", "7A", "7D", "7E");
            AddBranch ("5F", "5G", "7A", "7D", "7E");
            AddBranch ("5G", "7A", "7D", "7E");
            AddBranch ("7A", "7D", "7E");
            AddBranch ("7D", "7E");
            // 7E and every state after it list END directly, and END gets no children, so each
            // path through this last run can finish here.
            AddBranch ("7E", "8F", "9A", "9B", "9C", "9D", "10A", "10D", "10B", "END");
            AddBranch ("8F", "9A", "9B", "9C", "9D", "10A", "10D", "10B", "END");
            AddBranch ("9A", "9B", "9C", "9D", "10A", "10D", "10B", "END");
            AddBranch ("9B", "9C", "9D", "10A", "10D", "10B", "END");
            AddBranch ("9C", "9D", "10A", "10D", "10B", "END");
            AddBranch ("9D", "10A", "10D", "10B", "END");
            AddBranch ("10A", "10D", "10B", "END");
            AddBranch ("10D", "10B", "END");
            AddBranch ("10B","END");
            // Splits each state's children into conditional and unconditional lists, keeping the
            // order AddBranch gave. It must run after all edges are added, or the split lists
            // would miss children added later.
            AllStates.ForEach(st =>
            {
                var conditions = new List<TurnState>();
                var unconditions = new List<TurnState>();

                st.Children.ForEach(dest =>
                {
                    if (dest.IsConditional)
                    {
                        conditions.Add(dest);
                    }
                    else
                    {
                        unconditions.Add(dest);
                    }
                });
                st.Children_Conditional = conditions;
                st.Children_UnConditional = unconditions;
            });
        }
        /// <summary>
        /// Name-to-state map used by GetState. The clone constructor leaves it null until Clone
        /// sets it.
        /// </summary>
        protected Dictionary<string, TurnState> dic;
        
        /// <summary>
        /// JSON へのコンバート用コンストラクタ
        /// リストに格納し直したアロケーションコストの少ないコンストラクタ
        /// Children_～の再生成をする。
        /// </summary>
        [JsonConstructor]
        public TurnStateMachine(List<TurnState> allStates, List<ISkill> allSkills)
        {
            // Deserialized states are used as given; the dictionary is rebuilt from them, and
            // BuildTree rebuilds the split child lists.
            AllStates = allStates;
            AllSkills = allSkills;
            dic = AllStates.ToDictionary(st => st.Name, st => st);
            BuildTree();
        }
        
        /// <summary>
        /// クローン用コンストラクタ
        /// </summary>
        /// <param name="forClone">If set to <c>true</c> for clone.</param> 
        public TurnStateMachine(bool forClone)
        {
        }

        /// <summary>
        /// 基本的にオーバーライドされることはない
        /// </summary>
        public TurnStateMachine()
        {
            // 初期化
            AllSkills = new List<ISkill>();

            // すべてのステートを生成する
            AllStates = CreateAllStates();
            
            // Replaces each state with what RecordableTurnState.GetRecordableState returns for it,
            // and Cast brings the result back to TurnState. This runs before dic is built, so the
            // dictionary and the tree refer to the replaced objects.
            AllStates = AllStates.Select(RecordableTurnState.GetRecordableState).Cast<TurnState>().ToList();

            // ディクショナリ化しておく
            dic = AllStates.ToDictionary(st => st.Name, st => st);
            
            // ツリーを組み立てる（子の追加）
            BuildTree();
        }
        /// <summary>
        /// 指定の名前の状態を取得します
        /// </summary>
        /// <param name="name">Name.</param>
        public TurnState GetState(string name)
        {
            // Both a null dic and an unknown name end in an exception rather than a null result.
            if (dic == null || !dic.ContainsKey (name)) {
                throw new Exception (string.Format ("the state which name is {0} was not found.", name));
            }
            return dic [name];
        }
        /// <summary>
        /// 分枝を作る
        /// 実際に TurnState の private 引数 children を更新していく関数となる
        /// </summary>
        /// <param name="parent">Parent.</param>
        /// <param name="children">Children.</param>
        protected void AddBranch (string parent, params string[] children)
        {
            // Each name goes through GetState, so a misspelled parent or child throws, and
            // children are attached in argument order.
            var p = GetState (parent);
            foreach (var child in children) {
                var c = GetState (child);
                p.AddChild (c);
            }
        }
        /// <summary>
        /// スキルを登録する
        /// 
        /// 配置起動スキルはエフェクトが存在しているため、
        /// 一つのステートに登録するかステートを作り直す。
        /// </summary>
        /// <param name="skillDef">Skill def.</param>
        public void RegisterSkill (ISkillDef skillDef)
        {
            // unknown
            if (skillDef != null && skillDef.Region == Region.UNKNOWN) {
                // This check comes before the null test, so a null definition skips it and returns
                // quietly just below.
                throw new Exception (string.Format ("{0}'s region is unknown", skillDef));
            }

            // null || Id is null
            if (skillDef == null) {
                return;
            }

            // A definition whose Id is NullSkillDef is ignored in the same way as null.
            if (skillDef.Id == "NullSkillDef") {
                return;
            }
            
            // BEGIN/END の値が不正。
            if (string.IsNullOrEmpty (skillDef.LifeTime_Begin)) {
                throw new Exception (string.Format ("invalid lifetime_begin in skill def[{0}]", skillDef.Id
				));
            }
            
            // 配置起動スキルを登録、2回目はダメ。
            if (skillDef.IsPrimary || skillDef.IsTrap) {
                // Only one placed skill may be pending. If state 3D already holds a creating skill
                // with a location, a second primary or trap skill is refused, and the message
                // lists all of 3D's creating skills, each with its location where one is set.
                if (GetState ("3D").CreatingSkill.Where (def=>def.HasLocation).Count () > 0) {
                    throw new Exception (string.Format("already registerd place skill <<{0}>>", string.Join (",", GetState ("3D").CreatingSkill.Select (s => s.Id + (s.Location ==null ? string.Empty:("<<"+s.Location+">>") ) ).Aggregate((a,b)=>a+","+b))));
                }
            }
            
            // 継続スキルを追加
            try {
                // The definition may be swapped for a clock-aware one first. Primary skills then
                // go to the state named by LifeTime_Begin and all others to END. Any failure,
                // including an unknown state name, is rethrown with the skill and the inner
                // message.
                skillDef = Skills.SkillUtils.ReplaceSkillDefForClockSkill (skillDef);
                
                if (skillDef.IsPrimary) {
                    GetState (skillDef.LifeTime_Begin).RegisterSkill (skillDef);
                } else {
                    GetState ("END").RegisterSkill (skillDef);
                }
            } catch (Exception e) {
                throw new Exception (string.Format ("attempt to register skill<<{0}>> failed since {1}", skillDef, e.Message));
            }
        }
        
        /// <summary>
        /// 指定の状態が発火させるスキルを取得
        /// </summary>
        /// <param name="stateName">State name.</param>
        public List<ISkill> GetSkills (string stateName)
        {
            // Throws through GetState if no state has this name.
            return GetState (stateName).InvokingSkills;
        }
        
        /// <summary>
        /// 指定のスキル定義に対応するスキルを取得
        /// </summary>
        /// <param name="sDef">Skill def.</param>
        public ISkill GetSkillBySkillDef (ISkillDef sDef)
        {
            // Matches on both UqId and IsPrimary, so a primary and a non-primary skill that share
            // a UqId are told apart. Returns null when AllSkills is null or when nothing matches.
            return AllSkills == null ? null : 
			AllSkills.FirstOrDefault (s => s.UqId == sDef.UqId && s.IsPrimary == sDef.IsPrimary);
        }

        public RoutingVisitor Traverse (ModelVisitor mVisitor, Battles.Interfaces.IPresentationVisitor pVisitor, Battles.Interfaces.IPresentationVisitorFactory pFactory, string begin = null, string end = null, bool byAI= false, Battles.Interfaces.ITurnStatePresentation presentation = null)
        {
            // A begin or end that is given must name an unconditional state; null values are
            // passed on to RoutingVisitor unchecked.
            if (begin != null && GetState (begin).IsConditional) {
                throw new Exception (string.Format ("must start at un-conditional state but begin[{0}]'s set.", begin));
            }
            if (end != null && GetState (end).IsConditional) {
                throw new Exception (string.Format ("must end at un-conditional state but end[{0}]'s set.", end));
            }
            return Traverse (mVisitor, pVisitor, 
				new RoutingVisitor (mVisitor, this, begin, end, byAI),
				presentation, pFactory);
        }

        public RoutingVisitor Traverse (ModelVisitor mVisitor, Battles.Interfaces.IPresentationVisitor pVisitor, RoutingVisitor rVisitor, Battles.Interfaces.ITurnStatePresentation presentation, Battles.Interfaces.IPresentationVisitorFactory pFactory)
        {
            // The whole walk runs inside the begin state's Traverse. The same routing visitor that
            // drove it is returned to the caller.
            GetState (rVisitor.Begin).Traverse (
				rVisitor,
				mVisitor,
				pVisitor,
				presentation,
				pFactory);

            return rVisitor;
        }
        
        /// <summary>
        /// クローン機能
        /// デバッグ用のシリアライザで利用されています。
        /// </summary>
        public TurnStateMachine Clone ()
        {
            // The clone constructor sets nothing, so skills, states and dic are filled here in
            // that order, and BuildTree runs last over the cloned states.
            var newStateMachine = new TurnStateMachine (true);
            newStateMachine.AllSkills = AllSkills.Select (skill => skill.Clone ()).ToList ();
            newStateMachine.AllStates = AllStates.Select (state => state.Clone ()).ToList ();
            newStateMachine.dic = newStateMachine.AllStates.ToDictionary (st => st.Name, st => st);
            newStateMachine.BuildTree ();
            return newStateMachine;
        }
        
        /// <summary>
        /// 非公開（デバッグ用）機能
        /// ステートが持つスキルのキャストし直し機能
        /// Command.cs による FromCards でカードが作り直されるため、
        /// ターンステートマシンも再参照しないと流用した際に
        /// 壊れたインスタンスを参照することになって死ぬ。
        /// </summary>
        /// <param name="allCards">All cards.</param>
        public void FixReference (IEnumerable<IBattleCard> allCards)
        {
            // Skills are fixed first and states second, and both resolve against the same
            // AllSkills list.
            AllSkills.ForEach (skill => {
                skill.FixReference (allCards, AllSkills);
            });
            AllStates.ForEach (state => {
                state.FixReference (allCards, AllSkills);
            });
        }

        public override int GetHashCode ()
        {
            // Uses the default object hash, not the contents that Equals compares.
            return base.GetHashCode ();
        }

        public override bool Equals (object obj)
        {
            if (obj == null) {
                return false;
            }
            var other = obj as TurnStateMachine;
            if (other == null) {
                return false;
            }

            // Two machines are equal when their skills and their states match element by element
            // in the same order.
            return other.AllSkills.SequenceEqual (AllSkills)
			&& other.AllStates.SequenceEqual (AllStates);
        }
    }
}
