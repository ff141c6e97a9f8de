/*
 * Shows one friend as a row: the friend's leader card thumbnail at 30% scale, with its piece color
 * set by team, and the username beside it. A null friend is stored, but nothing is built. Destroy
 * removes the thumbnail; the name field is created through the base class's CreateNameLabel.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
    using EvdeMex.App.ReversiD.Common.Views;
    using EvdeMex.App.ReversiD.Main.Interfaces;
    using pumpkin.swf;

    public class BWMatchFriendLabel : BWMatchLabel {

        private IUser mFriend;

        private EvdeMex.App.ReversiD.Main.Views.CardThumbnail mThumb_mc;

        public BWMatchFriendLabel(IUser friend, BWMatchTeam team) : base(team) {
            this.mFriend = friend;
            // With no friend there is no card or name to read, so the label stays empty.
            if (mFriend == null) { return; }

            AddChildren();
        }

        public override void Destroy() {
            RemoveThumbnail();

            base.Destroy();
        }

        private void AddChildren() {
            AddAsset();
            AddThumbnail();
            AddName();
        }

        private void AddThumbnail() {
            this.mThumb_mc = CardThumbnail.Create();
            mThumb_mc.Update(mFriend.LeaderCard, CardSort.GETTIME);
            // Passes true only for team W, so any other team gets the other piece color.
            mThumb_mc.UpdatePieceColor(mTeam == BWMatchTeam.W);
            mThumb_mc.StatusLabelHidden = true;

            Scale(mThumb_mc, 0.30f);

            mAsset_mc.addChild(mThumb_mc);
        }

        private void AddName() {
            // Placed at x 65, to the right of the scaled thumbnail, with a width limit of 330.
            this.mName_txt = CreateNameLabel(65, 8, 330);
            mName_txt.text = mFriend.Username;
            mAsset_mc.addChild(mName_txt);
        }

        private void RemoveThumbnail() {
            if (this.mThumb_mc != null) {
                mThumb_mc.Destroy();
                mAsset_mc.removeChild(mThumb_mc);
                this.mThumb_mc = null;
            }
        }

    }

}
