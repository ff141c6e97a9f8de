/*
 * Shows a row of custom battle tags: a bonus balloon followed by a type balloon whose frame is
 * chosen from a type string. Both balloons are created lazily on the first Update and then reused,
 * and Layout places the type balloon to the right of the bonus one. Before the first Update the
 * view holds only an empty asset.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views {
    using ReversiD.Common.Essentials;
    using ReversiD.Common.Models;
    using ReversiD.Common.Views;
    using Interfaces;

    public class CustomBattleTagView : EvdeMex.App.ReversiD.Views.AppDisplayObjectContainer {
        /// <summary>
        /// Horizontal gap placed between the bonus balloon and the type balloon.
        /// </summary>
        private readonly float LABEL_SPACING = 8.0f;

        //============================================================
        // declaration area.
        //============================================================
        private CustomBattleTagBonusView mBonusTag_mc = null;
        private MovieClip mTag_mc = null;

        //============================================================
        // setup.
        //============================================================
        public CustomBattleTagView() {
            AddAsset(null);
        }

        //============================================================
        // destroy.
        //============================================================
        public override void Destroy() {
            if (mBonusTag_mc != null) {
                mBonusTag_mc.Destroy();
                mBonusTag_mc = null;
            }
            base.Destroy();
        }

        //============================================================
        // method.
        //============================================================
        public void Update(bool isBonus, string type) {
            // A type string that cannot be parsed falls back to NONE instead of failing.
            CustomBattleTagType eType = AppModel.ParseEnum<CustomBattleTagType>(type, CustomBattleTagType.NONE);

            // The first call creates and adds the bonus balloon; later calls only update its
            // state.
            if (mBonusTag_mc == null) {
                mBonusTag_mc = new CustomBattleTagBonusView();
                mAsset_mc.addChild(mBonusTag_mc);
            }
            mBonusTag_mc.Update(isBonus);

            if (mTag_mc == null) {
                mTag_mc = EvdeMex.App.ReversiD.Assets.LinkageSWF.CreateMovieClip(EvdeMex.App.ReversiD.Assets.LinkageSWF.CUSTOM_BATTLE_DETAIL, "CustomBattleCellBalloon");
                mAsset_mc.addChild(mTag_mc);
            }
            // The enum value cast to int is used directly as the frame number.
            mTag_mc.gotoAndStop((int)eType);
            // Layout runs after both balloons exist and have their frames set, so it measures the
            // current bonus balloon width.
            Layout();
        }

        //============================================================
        // layout.
        //============================================================
        protected override void Layout() {
            base.Layout();

            float toX = 0;
            if (mBonusTag_mc != null) {
                mBonusTag_mc.x = toX;
                // When the bonus balloon is visible the type balloon starts after its width plus
                // 8; for example, a 60-wide bonus puts the type at x 68, and a hidden bonus puts
                // it at 0.
                toX = mBonusTag_mc.visible ? mBonusTag_mc.width + LABEL_SPACING : 0f;
            }
            if (mTag_mc != null) {
                mTag_mc.x = toX;
            }
        }
    }
}
