/*
 * Shows a lock overlay clip with a centered description text laid over it. Update toggles the
 * overlay and sets the text, and the text field is borrowed from TTFCache and handed back in
 * Destroy.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class AreaCellLockView : AppDisplayObjectContainer {
        private MovieClip mLock_mc;
        private pumpkin.swf.UnityTTFBitmapTextField mDesc_txt;

        public AreaCellLockView() {
            AddChildren();
        }

        public override void Destroy() {
            base.Destroy();
            TTFCache.Cache(mDesc_txt);
        }

        /// <summary>
        /// The text is a child of the lock clip, so hiding the clip hides the text as well; calling
        /// without txt sets the text to null.
        /// </summary>
        public void Update(bool visible, string txt = null) {
            mLock_mc.visible = visible;
            mDesc_txt.text = txt;
        }

        private void AddChildren() {
            AddAsset();

            mLock_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "AreaCellLock");
            mLock_mc.visible = false;
            mAsset_mc.addChild(mLock_mc);

            var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ColorUtils.HexToColor(0xECD186), 34, TextFieldAlign.CENTER, false);
            mDesc_txt = TTFCache.Get(TTFCacheKey.COMMON, format); 
            mLock_mc.addChild(mDesc_txt);
            // Position and width are relative to the lock clip, and the 650 px width is the span
            // the centered text aligns within.
            mDesc_txt.x = 85;
            mDesc_txt.y = 89;
            mDesc_txt.width = 650;
        }
    }
}
