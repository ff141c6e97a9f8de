/*
 * Ranking row for the tower that shows the cleared floor count with a floor label clip after it.
 * AddChildren adds that label after the base children. The overrides drop the icon and move the
 * point text to x 450.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views {

    public class RankingTowerCell : AbstractRankingCell {

        private MovieClip mFloor_mc;

        public RankingTowerCell() : this(null) { }

        public RankingTowerCell(System.Action<ITableCell> selectedCallback) : base(selectedCallback) {

            AddChildren();
        }

        public void Update(bool isSelf, ITowerRanking ranking) {

            mCardThumb_mc.Update(ranking.User.LeaderCard, CardSort.GETTIME);
            mBase_mc.gotoAndStop(isSelf ? 2 : 1);
            UpdateUsernameStatus(ranking);
            UpdateRanking(ranking);
            mPoint_mc.String = string.Format("{0}", ranking.ClearedFloor);
            // This runs after the text is set because the label follows the text's current width:
            // text at x 450 with width 40 puts the label at x 493.
            mFloor_mc.x = mPoint_mc.x + mPoint_mc.width + 3;
            mFloor_mc.y = 60.0F;
        }

        public override void Destroy() {

            base.Destroy();
        }

        /// <summary>
        /// Tower rows get no icon.
        /// </summary>
        protected override MovieClip CreateIcon() {

            return null;
        }

        protected override float GetPointX() {

            return 450.0F;
        }

        protected override void AddChildren() {

            base.AddChildren();
            AddCleaerdFloor();
        }

        private void AddCleaerdFloor() {

            //階
            mFloor_mc = LinkageSWF.CreateMovieClip(LinkageSWF.TOWER, "CharacterLayerItalic");
            mAsset_mc.addChild(mFloor_mc);
        }
    }
}
