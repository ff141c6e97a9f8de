/*
 * Ranking row for cups that adds a cup title icon beside the base ranking cell's fields. The
 * constructor builds the children, and Update fills the base fields before setting the icon to the
 * ranking's current cup title.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Views {

    public class RankingCupCell : AbstractRankingCell {

        private CupTitleIdIconView mNowCupIcon_mc;

        public RankingCupCell() : this(null) { }

        public RankingCupCell(System.Action<ITableCell> selectedCallback) : base(selectedCallback) {

            AddChildren();
        }

        public void Update(bool isSelf, ICupRanking ranking) {
            base.Update(isSelf, ranking);
            mNowCupIcon_mc.Update(ranking.CurrentCupTitleId);
        }

        protected override void AddChildren() {

            base.AddChildren();
            AddNowCupIcon();
        }

        private void AddNowCupIcon() {

            // The icon shows UNKNOWN until the first Update.
            mNowCupIcon_mc = new CupTitleIdIconView(CupTitleId.UNKNOWN);
            mNowCupIcon_mc.x = 880.0F;
            mNowCupIcon_mc.y = 48.0F;
            Scale(mNowCupIcon_mc, 1.05F);
            mAsset_mc.addChild(mNowCupIcon_mc);
        }
    }
}
