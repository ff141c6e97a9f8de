/*
 * Shows or hides a protected-card marker on a card thumbnail. Update switches on the incoming
 * flag: only PROTECTED builds the marker clip, and any other value removes it. The last flag is
 * remembered, so a repeated call with the same value does nothing. Destroy removes the marker
 * before the base teardown.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display; 

    // ==========================================================================
    // Flag
    // ==========================================================================

    public class CardThumbnailFlag : AppDisplayObjectContainer {

        private CardFlag mFlag;

        protected DisplayObjectContainer mFlag_mc;

        public CardThumbnailFlag() {
        }

        public override void Destroy() {
            RemoveFlag();
            base.Destroy();
        }

        public virtual void Update(CardFlag flag) {
            // Skipping an unchanged flag avoids rebuilding the marker clip on every call.
            if (flag == mFlag) { return; }
            mFlag = flag;

            switch (mFlag) {
            case CardFlag.NEW:
                RemoveFlag();
                break;
            case CardFlag.PROTECTED:
                AddProtected();
                break;
            default:
                RemoveFlag();
                break;
            }
        }

        private void AddProtected() {
            // Removing first keeps at most one marker attached, even if the clip already exists.
            RemoveFlag();
            mFlag_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceProtected");
            mFlag_mc.x = 48f;
            mFlag_mc.y = 159f;
            addChild(mFlag_mc);
        }

        private void RemoveFlag() {
            if (mFlag_mc == null) { return; }
            removeChild(mFlag_mc);
            mFlag_mc = null;
        }
    }
}
