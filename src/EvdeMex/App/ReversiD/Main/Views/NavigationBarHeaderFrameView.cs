/*
 * A header frame placed under the navigation bar. It holds a base graphic supplied by the detail
 * object, and the detail itself is clipped inside a container that stops above the frame footer.
 * The detail object plays two roles: it creates the base and, if it is also a display container,
 * becomes the clipped content. Layout scales everything against a 1024-wide design to the width of
 * the area outside the tab and navigation bars, then centres it horizontally.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using pumpkin.display;
    using UnityEngine;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;

    public class NavigationBarHeaderFrameView : AppDisplayObjectContainer
    {
        /// <summary>
        /// platform上のナビゲーションバーが始まるY座標
        /// </summary>
        public const float NAVIGATION_BAR_OFFSET_Y = 102;

        /// <summary>
        /// 内部のちょっと暗い背景のX座標
        /// </summary>
        public const float CONTAINER_X = 198;

        /// <summary>
        /// 下部の背景の高さ
        /// </summary>
        public const float FRAME_FOOTER_HEIGHT = 74;

        /// <summary>
        /// 下部の背景の影の高さ
        /// </summary>
        public const float FRAME_FOOTER_SHADOW_HEIGHT = 28;

        public NavigationBarHeaderFrameView(INavigationBarHeaderFrameDetail detial_mc)
        {
            this.mDetail_mc = detial_mc;
            this.AddChildren();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Returns the footer shadow's height in stage pixels, based on the asset's current scale.
        /// </summary>
        public float ShadowOffset
        {
            get
            {
                return FRAME_FOOTER_SHADOW_HEIGHT * this.mAsset_mc.scaleX;
            }
        }

        private void AddChildren()
        {
            this.AddAsset(null);
            // The base has to exist before the detail is added, because the clip height is read
            // from the base.
            this.AddBase();
            this.AddDetail();

            this.Layout();
        }

        protected override void Layout()
        {
            base.Layout();

            Rect rect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
            float scale = rect.width / 1024.0f;
            Scale(this.mAsset_mc, scale);

            this.mAsset_mc.x = (LayoutUtils.STAGE_W - this.mAsset_mc.width) * 0.5f;
            // The offset is in design pixels and is converted with the stage X scale.
            this.mAsset_mc.y = NAVIGATION_BAR_OFFSET_Y * LayoutUtils.SCALE_X;
        }

        private void AddBase()
        {
            this.mBase_mc = this.mDetail_mc.CreateHeaderFrameBase();
            this.mAsset_mc.addChild(this.mBase_mc);
        }

        private void AddDetail()
        {
            if (this.mDetail_mc == null)
            {
                return;
            }

            // A detail that is not a display container only supplies the base, and nothing is
            // clipped.
            DisplayObjectContainer detail_mc = this.mDetail_mc as DisplayObjectContainer;
            if (detail_mc == null)
            {
                return;
            }

            detail_mc.y = this.mDetail_mc.GetDetailOffsetY();

            this.mContainer_mc = new DisplayObjectContainer();
            this.mContainer_mc.x = NavigationBarHeaderFrameView.CONTAINER_X;
            // The clip stops at the footer, so the detail never draws over the bottom band; a 300
            // px high base leaves 226 px of visible detail.
            this.mContainer_mc.clipRect = new Rect(0, 0, detail_mc.width, this.mBase_mc.height - NavigationBarHeaderFrameView.FRAME_FOOTER_HEIGHT);

            this.mAsset_mc.addChild(this.mContainer_mc);

            this.mContainer_mc.addChild(detail_mc);
        }

        private INavigationBarHeaderFrameDetail mDetail_mc;
        private DisplayObjectContainer mContainer_mc;
        private DisplayObject mBase_mc;
    }
}
