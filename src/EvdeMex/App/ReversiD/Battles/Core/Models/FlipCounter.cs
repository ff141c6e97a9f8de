/*
 * Records, for each turn, how many pieces were flipped and whose turn it was, appended from a
 * ModelVisitor. It answers queries over that history: the other side's latest count and the
 * player's running total.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using System.Linq;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// ターンごとの反転枚数
    /// </summary>
    public struct FlipCountVO
    {
        public int TurnCount;

        public int FlipCount;

        public PlayerType PlayerType;

        public override string ToString()
        {
            return string.Format("[FlipCountVO: TurnCount={0}, FlipCount={1}, PlayerType={2}]", TurnCount, FlipCount,
                                 PlayerType);
        }
    }

    /// <summary>
    /// ターンごとの反転枚数リスト
    /// </summary>
    public class FlipCounter
    {
		public FlipCounter()
		{
			FlipCount = new List<FlipCountVO> ();
		}

        [JsonConstructor]
        public FlipCounter(List<FlipCountVO> flipCount)
        {
            // Keeps the passed list itself.
            FlipCount = flipCount;
        }

        /// <summary>
        /// ターンごとの反転枚数
        /// </summary>
        /// <value>The flip count.</value>
        public List<FlipCountVO> FlipCount { get; private set; }

        /// <summary>
        /// 反転枚数を反映する
        /// </summary>
        /// <param name="mVisitor">M visitor.</param>
        public void AddFlipCount (ModelVisitor mVisitor)
		{
			// A null visitor records nothing, and a missing FLines or Flips records a count of 0.
			if (mVisitor == null) {
				return;
			}
			var flipCount = mVisitor.FLines != null && mVisitor.FLines.Flips != null ? mVisitor.FLines.Flips.Count : 0;
			// Any turn that is not the player's is recorded as OPPONENT.
			var flipCountVO = new FlipCountVO {
				TurnCount = mVisitor.TurnCount, 
				FlipCount = flipCount,
				PlayerType = mVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.OPPONENT
			};
			FlipCount.Add (flipCountVO);
		}

        /// <summary>
        /// 別ターンの反転枚数
        /// ex)
        /// 自分のターンの場合は相手ターンの反転枚数
        /// 相手のターンの場合は自分ターンの反転枚数
        /// </summary>
        /// <returns>別ターンの反転枚数</returns>
        /// <param name="isPlayerTurn">自分が現在プレイヤーターンならTrue</param>
        public int ExFlipCount (bool isPlayerTurn)
        {
            // 自分が現在プレイヤーターンならば相手ターンの反転枚数を返す
            var targetType = isPlayerTurn ? PlayerType.OPPONENT : PlayerType.PLAYER;
            // Takes the newest entry for the other side; if there is none, LastOrDefault yields a
            // default struct and the result is 0.
            return FlipCount.LastOrDefault (x => x.PlayerType == targetType).FlipCount;
        }

		public int CalcFlipCount ()
		{
			// Only PLAYER entries count, e.g. player flips of 3 and 5 with an opponent's 4 give 8.
			return FlipCount.Sum (x => x.PlayerType == PlayerType.PLAYER ? x.FlipCount : 0);
		}

        /// <summary>
        /// リストをクローンする
        /// </summary>
        /// <returns></returns>
        public FlipCounter Clone()
        {
            // The new list holds copies of the struct entries, so adding to either counter leaves
            // the other's list unchanged.
            var clone = new FlipCounter()
            {
                FlipCount = new List<FlipCountVO>(FlipCount)
            };

            return clone;
        }

        /// <summary>
        /// トレーニングでテストを実行するセッターです。
        /// 絶対ほかでは使わないでください。
        /// 必ず先頭に「SetterForTest」をつけてください。
        /// </summary>
        internal void SetterForTest(List<FlipCountVO> flipCount)
        {
            // Stores the given list itself, not a copy.
            FlipCount = flipCount;
        }
    }
}
