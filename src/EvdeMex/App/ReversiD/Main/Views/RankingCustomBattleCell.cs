/*
 * Ranking row for custom battles that uses only the base cell's children, because the constructor
 * calls base.AddChildren directly. Update fills the thumbnail, frame, name, rank and point itself
 * instead of calling the base Update.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Views {

    public class RankingCustomBattleCell : AbstractRankingCell {

        public RankingCustomBattleCell() : this(null) { }

        public RankingCustomBattleCell(System.Action<ITableCell> selectedCallback) : base(selectedCallback) {

            base.AddChildren();
        }

        public void Update(bool isSelf, ICustomBattleRanking ranking) {

            mCardThumb_mc.Update(ranking.User.LeaderCard, CardSort.GETTIME);
            mBase_mc.gotoAndStop(isSelf ? 2 : 1);
            UpdateUsernameStatus(ranking);
            UpdateRanking(ranking);
            // A point of 1200 shows as "1200P".
            mPoint_mc.String = ranking.Point.ToString() + "P";
        }

        public override void Destroy() {
            base.Destroy();
        }
    }
}
