/*
 * Wraps a ClassMatchVO and answers result questions about it. It reports whether a promotional
 * match is running or has just started, the promotional win counts before and after, whether the
 * battle is a ranking battle, and whether the class went up or down. Class moves are found by
 * comparing the numeric values of the before and after class ids. UpdateClassMatchRegist passes
 * only WIN or LOSE results on to the VO. Every member reads through ClassMatch, which throws when
 * no VO was supplied.
 */
using System;
using Newtonsoft.Json;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using Zenject;
namespace EvdeMex.App.ReversiD.Battles.Models.ClassMatch
{
    public class ClassMatchRegistProxy
    {
        #region フィールド
        /// <summary>
        /// Backing field, which is null when the proxy was built with a null VO. Reading it through
        /// the ClassMatch property turns that case into an exception.
        /// </summary>
        ClassMatchVO _classMatch;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing and matches the classMatchVO
        /// parameter by name.
        /// </summary>
        [JsonConstructor]
        public ClassMatchRegistProxy(ClassMatchVO classMatchVO)
        {
            this.ClassMatch = classMatchVO;
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// クラスマッチ情報です。
        /// </summary>
        /// <value>クラスマッチ情報</value>
        public ClassMatchVO ClassMatch
        {
            get
            {
                // Throws instead of returning null, so every member that reads ClassMatch fails
                // loudly when there is no VO.
                if (_classMatch == null)
                    throw new Exception("class match data is not accessable.");
                return _classMatch;
            }
            private set { _classMatch = value; }
        } 
        /// <summary>
        /// 戦闘開始時のクラス情報です。(ログ出力用)
        /// </summary>
        /// <value>戦闘開始時のクラス</value>
        public string ClassMatch_Before { get { return this.ClassMatch != null ? this.ClassMatch.ClassMatch_Before : null; } }
        /// <summary>
        /// 戦闘終了時のクラス情報です。(ログ出力用)
        /// </summary>
        /// <value>戦闘終了時のクラス</value>
        public string ClassMatch_After { get { return this.ClassMatch != null ? this.ClassMatch.ClassMatch_After : null; } }
        /// <summary>
        /// 昇格戦 ですか？
        /// </summary>
        /// <value><c>true</c> if this instance is promotional match; otherwise, <c>false</c>.</value>
        public bool IsPromotionalMatch
        {
            // Requires both a non-null PromotionalBattle and a complete one, as judged by
            // IsPromotionalBattle on the before record.
            get { return this.ClassMatch.ClassMatchRegistBefore.PromotionalBattle != null && this.ClassMatch.ClassMatchRegistBefore.IsPromotionalBattle; }
        }
        /// <summary>
        /// 今の戦いが、昇格戦開始時ですか？
        /// </summary>
        public bool IsPromotionalMatchStart
        {
            // True only for the battle that moved from a non-promotional state to a promotional
            // one.
            get { return this.ClassMatch.ClassMatchRegistBefore.IsPromotionalBattle == false && this.ClassMatch.ClassMatchRegistAfter.IsPromotionalBattle == true; }
        }
        /// <summary>
        /// 昇格戦 戦闘開始時の勝利回数です。
        /// </summary>
        public int WinCountBefore
        {
            // Dereferences PromotionalBattle directly, so callers should check IsPromotionalMatch
            // before reading either win count.
            get { return this.ClassMatch.ClassMatchRegistBefore.PromotionalBattle.WinCount; }
        }
        /// <summary>
        /// 昇格戦 戦闘終了時の勝利回数です。
        /// </summary>
        public int WinCountAfter
        {
            get { return this.ClassMatch.ClassMatchRegistAfter.PromotionalBattle.WinCount; }
        }
        /// <summary>
        /// ランキング戦　の戦闘ですか
        /// </summary>
        public bool IsRankingBattle {
            get {
                // A battle counts as ranking when the class it started in is DI_0.
                return this.ClassMatch.ClassMatchRegistBefore.ClassID == ClassMatchId.DI_0;
            }
        }
        /// <summary>
        /// クラスが上りましたか。
        /// ランク戦の場合、後のクラスマッチIDが大きいと
        /// クラスアップしたと判定できる。
        /// 昇級戦の場合、クラスが大きいと判定できる。
        /// クラスが同じならクラスポイントで比較して順位判定する。
        /// 　※小さい場合クラスダウンに該当
        /// </summary>
        public bool IsClassUp
        {
            get {
                // Subtracts the underlying enum integers, so it relies on ClassMatchId values
                // growing with the class. Ids 3 then 4 give 1, which means up; equal ids give 0,
                // so neither up nor down.
                return (((int)this.ClassMatch.ClassMatchRegistAfter.ClassID)
                    - (int)this.ClassMatch.ClassMatchRegistBefore.ClassID) > 0;
            }
        }
        /// <summary>
        /// クラスが下りましたか。
        /// ランク戦の場合、後のクラスマッチIDが小さいと
        /// クラスダウンしたと判定できる。
        /// 昇級戦の場合、クラスが小さいと判定できる。
        /// クラスが同じならクラスポイントで比較して順位判定する。
        /// 　※大きい場合クラスアップに該当
        /// </summary>
        public bool IsClassDown
        {
            get
            {
                return (((int)this.ClassMatch.ClassMatchRegistAfter.ClassID)
                    - (int)this.ClassMatch.ClassMatchRegistBefore.ClassID) < 0;
            }
        }
        /// <summary>
        /// クラスが変更されましたか。
        /// </summary>
        public bool IsClassChanged {
            get {
                return IsClassUp || IsClassDown;
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 戦闘結果を、クラスマッチ登録情報に反映する
        /// </summary>
        public void UpdateClassMatchRegist(BattleResult result)
        {
            // Any other BattleResult value leaves the VO unchanged.
            if (result == BattleResult.WIN || result == BattleResult.LOSE)
            {
                this.ClassMatch.SetResult(result);
            }
        }
        #endregion
    }
}
