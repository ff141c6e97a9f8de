/*
 * Displays a helper's username status and rank in a footer built over the given asset clip. The
 * children are created in the constructor, so Update and Destroy can use them at once. Update
 * fills both from an IBattleHelper, and a null helper leaves the previous values on screen.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CardTribeCellFooter : AppDisplayObjectContainer
    {
        private UsernameStatusView mUsernameStatus_mc;
        private BitmapFontDisplay mRank_txt;

        public CardTribeCellFooter(MovieClip asset)
            : base(asset)
        {
            // Runs at construction, so the fields are never null during Update or Destroy.
            AddChildren();
        }

        public override void Destroy()
        {
            mUsernameStatus_mc.Destroy();
            mRank_txt.Destroy();
            base.Destroy();
        }

        public void Update(IBattleHelper helper)
        {
            if (helper == null)
            {
                // A null helper leaves whatever was displayed last.
                return;
            }

            mUsernameStatus_mc.Update(helper.CupTitleId, helper.LastHighestClassId, helper.LastClassRankId, helper.IsFriend, helper.Username, helper.IsOfficial, helper.IsAmbassador);
            // The rank is shown as a plain decimal number.
            mRank_txt.String = helper.Rank + string.Empty;
        }

        private void AddChildren()
        {
            AddUsernameStatus();
            AddRank();
        }

        private void AddUsernameStatus()
        {
            mUsernameStatus_mc = new UsernameStatusView(UsernameStatusView.Style.CELL);
            mUsernameStatus_mc.x = 31;
            mUsernameStatus_mc.y = 17;
            mAsset_mc.addChild(mUsernameStatus_mc);
        }
        private void AddRank()
        {
            // Right-aligned at x 925, so longer ranks extend leftwards.
            mRank_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
            mRank_txt.Size = 44;
            mRank_txt.x = 925;
            mRank_txt.y = 21.6666679f;
            mAsset_mc.addChild(mRank_txt);
        }
    }
}
