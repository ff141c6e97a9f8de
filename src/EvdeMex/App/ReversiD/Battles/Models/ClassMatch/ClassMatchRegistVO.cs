/*
 * Holds one side, before or after, of a class match registration. It stores class id and name,
 * class point, tier floor and next boundary, promotional battle state, win streak, four skill
 * gauges with their maxima, rank, and the highest class reached. It can be built three ways: by
 * Newtonsoft.Json through the annotated constructor, as an empty record holding an empty
 * promotional battle, or from a SimpleJSON node where each key falls back to a default when
 * absent. The achievement flags compare each gauge with its max. Clone copies the record and gives
 * the copy its own PromotionalBattleVO.
 */
using Newtonsoft.Json;
using SimpleJSON;
using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Battles.Models.ClassMatch
{
    public class ClassMatchRegistVO  {

        #region コンストラクタ

        /// <summary>
        /// CurrentHighestClassId and CurrentHighestClassName are not parameters, so on this path
        /// they keep the enum default and null.
        /// </summary>
        [JsonConstructor]
        public ClassMatchRegistVO(ClassMatchId classId, string className, int classPoint, int classFromPoint,
            int? nextClassFromPoint, PromotionalBattleVO promotionalBattle, int continuousWinCount,
            int beatDown, int maxBeatDown, int combo, int maxCombo, int control, int maxControl, int variety, int maxVariety,
            int? classRank, string classRankID)
        {
            this.ClassID = classId;
            this.ClassName = className;
            this.ClassPoint = classPoint;
            this.ClassFromPoint = classFromPoint;
            this.NextClassFromPoint = nextClassFromPoint;
            this.PromotionalBattle = promotionalBattle;
            this.ContinuousWinCount = continuousWinCount;
            this.BeatDown = beatDown;
            this.MaxBeatDown = maxBeatDown;
            this.Combo = combo;
            this.MaxCombo = maxCombo;
            this.Control = control;
            this.MaxControl = maxControl;
            this.Variety = variety;
            this.MaxVariety = maxVariety;
            this.ClassRank = classRank;
            this.ClassRankID = classRankID;
        }

        /// <summary>
        /// Leaves every other field at its default but makes PromotionalBattle non-null, so members
        /// that dereference it do not throw.
        /// </summary>
        public ClassMatchRegistVO()
        {
            this.PromotionalBattle = new PromotionalBattleVO();
        }

		public ClassMatchRegistVO(JSONNode node)
		{
            // クラスマッチデータ
            if (AppModel.ValidateJSONValue(node, "class_id")) {
                // Uppercased because Enum.IsDefined and Enum.Parse match names case-sensitively;
                // "di_0" becomes "DI_0".
                var classId = AppModel.ParseJSONValue<string>(node, "class_id", string.Empty).ToUpperInvariant();
                // An id with no matching enum name becomes UNKNOWN instead of making Enum.Parse
                // throw.
                ClassID = Enum.IsDefined(typeof(ClassMatchId), classId) ? (ClassMatchId)Enum.Parse(typeof(ClassMatchId), classId) : ClassMatchId.UNKNOWN;
            }

            ClassName = AppModel.ParseJSONValue<string>(node, "class_name", string.Empty);
            ClassPoint = AppModel.ParseJSONValue<int>(node, "class_point", 0);
            ClassFromPoint = AppModel.ParseJSONValue<int>(node, "class_from_point", 0);

            // Stays null when the key is absent; the DTO reads null as having no next boundary.
            if (AppModel.ValidateJSONValue(node, "next_class_from_point")) {
                NextClassFromPoint = AppModel.ParseJSONValue<int>(node, "next_class_from_point", 0);
            }
            // An absent key still yields an empty PromotionalBattleVO, so PromotionalBattle is
            // never null on this path.
            PromotionalBattle = AppModel.ValidateJSONValue(node, "promotion_battle") ? new PromotionalBattleVO(node["promotion_battle"]) : new PromotionalBattleVO();     // 昇格戦開始時は、このnodeはnullになる
            ContinuousWinCount = AppModel.ParseJSONValue<int>(node, "continuous_win_cnt", 0);
            BeatDown = AppModel.ParseJSONValue<int>(node, "beat_down", 0);
            MaxBeatDown = AppModel.ParseJSONValue<int>(node, "max_beat_down", 0);
            Combo = AppModel.ParseJSONValue<int>(node, "combo", 0);
            MaxCombo = AppModel.ParseJSONValue<int>(node, "max_combo", 0);
            Control = AppModel.ParseJSONValue<int>(node, "control", 0);
            MaxControl = AppModel.ParseJSONValue<int>(node, "max_control", 0);
            Variety = AppModel.ParseJSONValue<int>(node, "variety", 0);
            MaxVariety = AppModel.ParseJSONValue<int>(node, "max_variety", 0);

            // ClassRank stays null when the key is absent, unlike the int fields, which fall back
            // to 0.
            if (AppModel.ValidateJSONValue(node, "class_rank")) {
                ClassRank = AppModel.ParseJSONValue<int>(node, "class_rank", 0);
            }
            ClassRankID = AppModel.ParseJSONValue<string>(node, "class_rank_id", string.Empty);

            // Read without a ValidateJSONValue check; any value that does not match an enum name
            // after uppercasing becomes UNKNOWN.
            var curr_highest_class_id = AppModel.ParseJSONValue<string>(node, "curr_highest_class_id", string.Empty).ToUpperInvariant();
            CurrentHighestClassId = Enum.IsDefined(typeof(ClassMatchId), curr_highest_class_id) ? (ClassMatchId)Enum.Parse(typeof(ClassMatchId), curr_highest_class_id) : ClassMatchId.UNKNOWN;
            CurrentHighestClassName = AppModel.ParseJSONValue<string>(node, "curr_highest_class_name", string.Empty);
		}

        #endregion

        #region プロパティ
        public ClassMatchId ClassID { get; private set; }
        public string ClassName { get; private set; }
        public int ClassPoint { get; private set; }
        public ClassMatchId CurrentHighestClassId { get; private set; }
        public string CurrentHighestClassName { get; private set; }
        public int ClassFromPoint { get; private set; }
        public int? NextClassFromPoint { get; private set; }
        public PromotionalBattleVO PromotionalBattle { get; private set; }
        /// <summary>
        /// A non-null PromotionalBattle is not enough; both BattleTotalCount and NeedWinCount must
        /// be present.
        /// </summary>
        public bool IsPromotionalBattle { get { return this.PromotionalBattle != null && this.PromotionalBattle.BattleTotalCount != null && this.PromotionalBattle.NeedWinCount != null; } }
        public int ContinuousWinCount { get; private set; }
        public int BeatDown { get; private set; }
        public int MaxBeatDown { get; private set; }
        /// <summary>
        /// ビートダウンは条件達成していますか。
        /// </summary>
        /// <value><c>true</c> if this instance is achieved beat down; otherwise, <c>false</c>.</value>
        public bool IsAchievedBeatDown {
            // Achieved once the gauge reaches its max: max 5 with value 5 gives true. With a max
            // of 0, any non-negative value counts as achieved.
            get { return this.MaxBeatDown <= this.BeatDown; }
        }
        public int Combo { get; private set; }
        public int MaxCombo { get; private set; }
        /// <summary>
        /// コンボは条件達成していますか。
        /// </summary>
        /// <value><c>true</c> if this instance is achived combo; otherwise, <c>false</c>.</value>
        public bool IsAchivedCombo {
            get { return this.MaxCombo <= this.Combo; }
        }
        public int Control { get; private set; }
        public int MaxControl { get; private set; }
        /// <summary>
        /// コントロールは条件達成していますか
        /// </summary>
        /// <value><c>true</c> if this instance is achived control; otherwise, <c>false</c>.</value>
        public bool IsAchivedControl {
            get {
                return this.MaxControl <= this.Control;
            }
        }
        public int Variety { get; private set; }
        public int MaxVariety { get; private set; }
        /// <summary>
        /// バラエティは条件達成していますか
        /// </summary>
        /// <value><c>true</c> if this instance is achived variety; otherwise, <c>false</c>.</value>
        public bool IsAchivedVariety {
            get {
                return this.MaxVariety <= this.Variety;
            }
        }
        public int? ClassRank { get; private set; }
        public string ClassRankID { get; private set; }
        #endregion

        #region メソッド
        public override string ToString()
        {
            // Prints PromotionalBattle through its own ToString, or an empty string when it is
            // null.
            return string.Format("[ClassMatchRegistVO: ClassID={0}, ClassName={1}, ClassPoint={2}, ClassFromPoint={3}, NextClassFromPoint={4}, PromotionalBattle={5}, IsPromotionalBattle={6}, ContinuousWinCount={7}, BeatDown={8}, MaxBeatDown={9}, IsAchievedBeatDown={10}, Combo={11}, MaxCombo={12}, IsAchivedCombo={13}, Control={14}, MaxControl={15}, IsAchivedControl={16}, Variety={17}, MaxVariety={18}, IsAchivedVariety={19}, ClassRank={20}, ClassRankID={21}]", ClassID, ClassName, ClassPoint, ClassFromPoint, NextClassFromPoint, this.PromotionalBattle != null ? this.PromotionalBattle.ToString() : string.Empty, IsPromotionalBattle, ContinuousWinCount, BeatDown, MaxBeatDown, IsAchievedBeatDown, Combo, MaxCombo, IsAchivedCombo, Control, MaxControl, IsAchivedControl, Variety, MaxVariety, IsAchivedVariety, ClassRank, ClassRankID);
        }
        public ClassMatchRegistVO Clone() 
        {
            // MemberwiseClone copies the fields shallowly. The next line replaces
            // PromotionalBattle with the result of its Clone, so the copy does not share that
            // reference with the original.
            ClassMatchRegistVO temp = (ClassMatchRegistVO)MemberwiseClone();
            temp.PromotionalBattle = this.PromotionalBattle != null ? this.PromotionalBattle.Clone() : null;
            return temp;
        }
        #endregion
    }
}
