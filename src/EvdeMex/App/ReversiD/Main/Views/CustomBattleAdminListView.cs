/*
 * Builds the admin panel of a custom battle area. It looks up the asset's content_mc child, adds
 * two right-aligned light-gray text fields for the area's ID and password, and attaches a
 * full-width stitched separator frame guided by guideframe_mc.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views {
    using ReversiD.Common.Essentials;
    using ReversiD.Common.Views;
    using Interfaces;

    public class CustomBattleAdminListView : AbstractCustomBattleComponentView {
        //============================================================
        // declaration area.
        //============================================================
        private ICustomBattleArea mArea;
        /// <summary>
        /// Container inside the asset that receives both text fields; it is resolved in the
        /// constructor before AddChildren uses it.
        /// </summary>
        private MovieClip mContent_mc;

        //============================================================
        // setup.
        //============================================================
        public CustomBattleAdminListView(MovieClip mc, ICustomBattleArea area) : base(mc) {
            mArea = area;
            // content_mc must be found here before AddChildren runs, because both text fields are
            // added to this clip rather than to the asset root.
            mContent_mc = AsMovieClip(mAsset_mc, "content_mc");

            AddChildren();
        }

        //============================================================
        // destroy.
        //============================================================
        public override void Destroy() {
            base.Destroy();
        }

        //============================================================
        // private method.
        //============================================================
        private void AddChildren() {
            // エリアID.
            pumpkin.swf.UnityTTFBitmapTextField txt = CreateTTFText(294, TextFieldAlign.RIGHT, ReversidText.COLOR_LIGHT_GRAY);
            mContent_mc.addChild(txt);
            // Both fields use x 635 and width 294, so they right-align in the same column, with
            // the password 72 units below the ID (y 84 and y 156).
            txt.x = 635;
            txt.y = 84;
            txt.text = mArea.Id;

            // パスワード.
            pumpkin.swf.UnityTTFBitmapTextField password = CreateTTFText(294, TextFieldAlign.RIGHT, ReversidText.COLOR_LIGHT_GRAY);
            mContent_mc.addChild(password);
            password.x = 635;
            password.y = 156;
            // When ExistsPassword is false, Password is never read and a fixed placeholder label
            // is shown instead.
            password.text = (mArea.ExistsPassword) ? mArea.Password : "設定なし";

            // 区切りグラフィック.
            StitchedFrameView.AddStitchedFrameViewWithGuide("guideframe_mc", mAsset_mc, ReversiD.Common.Views.ColorUtils.HexToColor(0x222222), StitchedFrameView.WidthType.FULL, false);
        }
    }
}
