/*
 * Ranking row for class matches that adds a class icon to the base ranking cell. The constructor
 * runs AddChildren, which builds the base children and then the icon. Update fills the base fields
 * before showing the user's class and rank id on that icon.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Views {

    public class RankingClassMatchCell : AbstractRankingCell {

        private ClassMatchIconView mNowClassIcon_mc;

        public RankingClassMatchCell() : this(null) { }

        public RankingClassMatchCell(System.Action<ITableCell> selectedCallback) : base(selectedCallback) {

            AddChildren();
        }

        public void Update(bool isSelf, IClassmatchRanking ranking) {
            base.Update(isSelf, ranking);
            mNowClassIcon_mc.Show(ranking.User.ClassMatchClassId, ranking.ClassRankId);
        }

        protected override void AddChildren() {

            base.AddChildren();
            AddNowClassIcon();
        }

        private void AddNowClassIcon() {

            // The icon shows UNKNOWN until the first Update.
            mNowClassIcon_mc = ClassMatchIconView.Create(ClassMatchId.UNKNOWN);
            mNowClassIcon_mc.x = 828.0F;
            mNowClassIcon_mc.y = 48.0F;
            Scale(mNowClassIcon_mc, 1.05F);
            mAsset_mc.addChild(mNowClassIcon_mc);
        }
    }
}
