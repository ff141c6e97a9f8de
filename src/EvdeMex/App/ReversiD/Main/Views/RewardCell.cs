/*
 * Reward row with a thumbnail and a left-aligned name. The constructor creates the thumbnail once.
 * Each Update stores the reward, replaces the name field with a new one sized by the given font
 * size and width, and refreshes the thumbnail. CellHeight depends on the stored reward, so it is
 * meaningful only after Update.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Models;
using pumpkin.swf;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views {

    public class RewardCell : AbstractCell {

        public ImmutableRewardModel Reward { get; set; }
        /// <summary>
        /// This reads Reward.Type, so a null Reward throws here; card rewards get 260 and all
        /// others 230.
        /// </summary>
        public float CellHeight {
            get {
                if (Reward.Type == RewardType.CARD) {
                    return 260.0F;
                }
                return 230.0F;
            }
        }

        private RewardThumbnail mThumb_mc;
        private UnityTTFBitmapTextField mName_txt;

        public RewardCell() {

            AddChildren();
            Layout();
        }
        public override void Destroy() {

            RemoveThumb();
            base.Destroy();
        }

        /// <summary>
        /// Callers may shrink the name; the defaults are font size 36 in a field 430 wide.
        /// </summary>
        public void Update(ImmutableRewardModel reward, int nameFontSize = 36, float nameWidth = 430.0F) {

            Reward = reward;
            // A new name field is created and added on every Update; the previous one is
            // removed first, so a cell never shows two names.
            if (mName_txt != null) {
                mAsset_mc.removeChild(mName_txt);
            }
            mName_txt = CreateName(Reward.DetailName, nameFontSize, nameWidth);
            mName_txt.x = 200;
            mName_txt.y = 12;
            mAsset_mc.addChild(mName_txt);
            mThumb_mc.Update(Reward);
        }

        private void AddChildren() {

            AddAsset(null);
            AddThumb();
        }

        private void AddThumb() {

            // Clearing first means a repeated call destroys the old thumbnail rather than leaving
            // it on the asset.
            RemoveThumb();
            mThumb_mc = new RewardThumbnail(false, true, true);
            mAsset_mc.addChild(mThumb_mc);
        }

        private void RemoveThumb() {

            if (mThumb_mc == null) {
                return;
            }
            mThumb_mc.Destroy();
            mAsset_mc.removeChild(mThumb_mc);
            // Nulling the field lets a later Destroy skip a thumbnail that was already destroyed
            // and removed.
            mThumb_mc = null;
        }

        private UnityTTFBitmapTextField CreateName(string name, int fontSize, float width) {

            var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, fontSize, TextFieldAlign.LEFT, true);
            var field = ReversidText.CreateField(format);
            field.width = width;
            field.text = name;
            return field;
        }
    }
}
