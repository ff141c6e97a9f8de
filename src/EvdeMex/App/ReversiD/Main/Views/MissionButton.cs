/*
 * A tappable mission button with a badge counter and an optional "new" icon. Update takes the top
 * mission info, shows or hides the icon and refreshes the badge number. A press is forwarded to
 * the select callback, which is called without a null check.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using System;
    using pumpkin.display;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.UIControls;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using EvdeMex.App.ReversiD.Main.Models;

    public class MissionButton : AppDisplayObjectContainer
    {
        public MissionButton(Action selectCallback)
        {
            this.mSelectCallback = selectCallback;

            this.AddChildren();
            this.Layout();
        }

        /// <summary>
        /// The button wrapper is released first, then the badge and the icon, and then the base
        /// class tears down the asset.
        /// </summary>
        public override void Destroy()
        {
            if (this.mButton != null)
            {
                this.mButton.Destroy();
                this.mButton = null;
            }

            this.RemoveBadge();
            this.RemoveNewIcon();

            base.Destroy();
        }

        public void Update(ImmutableTopMissionInfoModel info)
        {
            // The icon is added only once and removed when the flag clears, so Update can run
            // repeatedly.
            if (info.IsNew)
            {
                this.AddNewIcon();
            }
            else
            {
                this.RemoveNewIcon();
            }

            this.mBadge_mc.Update(info.Badge);
            // The badge's width changes with its number, so it is shifted right of its base x of
            // 122 by half that width; a 30 px badge sits at x 137.
            this.mBadge_mc.x =122 + this.mBadge_mc.width * 0.5f;
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "MissionButton_S"));

            this.InitButton();
            this.AddBadge();
        }

        private void InitButton()
        {
            this.mButton = new UIShiftDownButton(this.mAsset_mc, (UIButton sender) =>
            {
                this.mSelectCallback();
            });
        }

        private void AddNewIcon()
        {
            if (this.mNewIcon_mc != null)
            {
                return;
            }

            this.mNewIcon_mc = new NewIcon(NewIconType.TAB);
            this.mAsset_mc.addChild(this.mNewIcon_mc);
            this.mNewIcon_mc.y = 13;
            // The icon is right-aligned 20 px in from the asset's right edge.
            this.mNewIcon_mc.x = this.mAsset_mc.width - this.mNewIcon_mc.width - 20;
        }

        private void RemoveNewIcon()
        {
            if (this.mNewIcon_mc != null)
            {
                this.mNewIcon_mc.Destroy();
                this.mAsset_mc.removeChild(this.mNewIcon_mc);
                this.mNewIcon_mc = null;
            }
        }

        private void AddBadge()
        {
            this.mBadge_mc = new BadgeNumberView();
            this.mBadge_mc.x = 122;
            this.mBadge_mc.y = 24;
            this.mAsset_mc.addChild(this.mBadge_mc);
        }

        private void RemoveBadge()
        {
            if (this.mBadge_mc == null)
            {
                return;
            }

            this.mBadge_mc.Destroy();
            this.mAsset_mc.removeChild(this.mBadge_mc);
            this.mBadge_mc = null;
        }

        private Action mSelectCallback;
        private UIShiftDownButton mButton;
        private NewIcon mNewIcon_mc;
        private BadgeNumberView mBadge_mc;
    }
}
