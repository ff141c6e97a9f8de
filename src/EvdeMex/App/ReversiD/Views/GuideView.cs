/*
 * Layout guide overlay. It draws a translucent red rectangle over the content area left after
 * given top and bottom margins. Static factories build one, add it to a container and return it;
 * they differ only in the margins they pass.
 */
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.events;
using pumpkin.tweener;
using EvdeMex.App.ReversiD.UIControls;

namespace EvdeMex.App.ReversiD.Views
{
    public class GuideView : AppDisplayObjectContainer
    {
        public GuideView(float martinTop, float marginBottom)
        {
			// LayoutUtils turns the two margins into the content rectangle that the overlay
			// covers.
			var r = LayoutUtils.CalculateContentRect(martinTop,marginBottom);

            var baseMc = new MovieClip();
            // Mouse input is off, so the overlay does not catch taps meant for views beneath it.
            baseMc.mouseEnabled = false;
            addChild(baseMc);
            baseMc.x = r.x;
            baseMc.y = r.y;
            // The rectangle is drawn at the local origin because the clip itself is moved to the
            // rect's corner.
            baseMc.graphics.drawSolidRectangle(new Color(255, 0, 0, 0.2f), 0, 0, r.width, r.height);
        }

        /// <summary>
        /// 全画面表示で作成
        /// </summary>
        /// <param name="container">Container.</param>
        public static GuideView CreateFullScreen(DisplayObjectContainer container)
        {
            // Zero margins make the overlay cover the whole content area.
            var guide = new GuideView(0f, 0f);
            container.addChild(guide);
            return guide;
        }

        /// <summary>
        /// 任意のサイズで作成
        /// </summary>
        /// <param name="container">Container.</param>
        /// <param name="martinTop">Martin top.</param>
        /// <param name="marginBottom">Margin bottom.</param>
        public static GuideView Create(DisplayObjectContainer container, float martinTop, float marginBottom)
        {
            var guide = new GuideView(martinTop, marginBottom);
            container.addChild(guide);
            return guide;
        }

        /// <summary>
        /// ナビゲーションバーを除いた高さで表示
        /// </summary>
        /// <param name="container">Container.</param>
        public static GuideView CreateExcludeNavigationBar(DisplayObjectContainer container)
        {
			// Reserves the navigation bar at the top and the tab bar at the bottom.
			var guide = new GuideView(LayoutUtils.NAV_BAR_H,  LayoutUtils.TAB_BAR_H);
            container.addChild(guide);
            return guide;
        }

        /// <summary>
        /// PvPナビゲーションバーを除いた高さで表示
        /// </summary>
        /// <param name="container">Container.</param>
        public static GuideView CreateExcludePvPNavBar(DisplayObjectContainer container)
        {
			// Only the top PvP bar is reserved; the bottom margin is zero.
			var guide = new GuideView(LayoutUtils.PVP_NAV_BAR_H, 0);
            container.addChild(guide);
            return guide;
        }

        /// <summary>
        /// プロフィールヘッダを除いた高さで表示
        /// </summary>
        /// <param name="container">Container.</param>
        public static GuideView CreateExcludeProfileHeader(DisplayObjectContainer container)
        {
			// Reserves the profile header at the top and the tab bar at the bottom.
			var guide = new GuideView(LayoutUtils.PROFILE_HEADER_H, LayoutUtils.TAB_BAR_H);
            container.addChild(guide);
            return guide;
        }
    }
}
