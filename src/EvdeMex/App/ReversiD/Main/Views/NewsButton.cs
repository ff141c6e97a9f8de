/*
 * A news button whose "new" icon follows the NewsUpdate flag in the user summary. It subscribes to
 * the UserManager data event on construction and re-checks the flag on each update, adding the
 * icon once or removing it. Destroy unsubscribes, and the handler also unsubscribes itself if it
 * fires after the button has been released.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using System;
    using pumpkin.display;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Main.Events;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.UIControls;
    using EvdeMex.App.ReversiD.Views;

    public class NewsButton : AppDisplayObjectContainer
    {
        public NewsButton(Action selectCallback)
        {
            this.mSelectCallback = selectCallback;

            this.AddChildren();

            UserManager.Instance.UpdateUserDataEvent += this.OnUpdateUserData;

            this.Layout();
        }

        public override void Destroy()
        {
            UserManager.Instance.UpdateUserDataEvent -= this.OnUpdateUserData;

            if (this.mButton != null)
            {
                this.mButton.Destroy();
                this.mButton = null;
            }
            this.RemoveNewIcon();

            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "NewsButton_S"));

            this.AddNewIconIfRequired();
            this.InitButton();
        }

        private void InitButton()
        {
            this.mButton = new UIShiftDownButton(this.mAsset_mc, (UIButton sender) =>
            {
                this.mSelectCallback();
            });
        }

        private void AddNewIconIfRequired()
        {
            // When the flag is off, any existing icon is removed; when it is on, a second icon is
            // never added.
            if (!UserManager.Instance.User.Summary.NewsUpdate)
            {
                this.RemoveNewIcon();
                return;
            }

            if (this.mNewIcon_mc != null)
            {
                return;
            }

            this.mNewIcon_mc = new NewIcon(NewIconType.TAB);
            this.mAsset_mc.addChild(this.mNewIcon_mc);
            this.mNewIcon_mc.y = 3;
            // The icon sits flush with the asset's right edge, 3 px from the top.
            this.mNewIcon_mc.x = this.mAsset_mc.width - this.mNewIcon_mc.width;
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

        private void OnUpdateUserData(object sender, UserDataUpdateEventArgs args)
        {
            // mButton becomes null only in Destroy, so this catches an event delivered to a
            // destroyed button.
            if (this.mButton == null)
            {
                UserManager.Instance.UpdateUserDataEvent -= this.OnUpdateUserData;
                return;
            }
            this.AddNewIconIfRequired();
        }

        private Action mSelectCallback;
        private UIShiftDownButton mButton;
        private NewIcon mNewIcon_mc;
    }
}
