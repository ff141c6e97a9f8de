/*
 * A notification icon whose clip is created the first time Update runs and is then just shown or
 * hidden. Mouse input is off on the clip so it does not intercept taps. Destroy removes the clip
 * from the asset and drops the reference.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using pumpkin.display;
    using pumpkin.swf;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Views;

    public class NotificationIconView : AppDisplayObjectContainer
    {
        public NotificationIconView()
        {
            this.AddAsset(null);
        }

        public void Update(bool isVisible)
        {
            // Because the clip is created lazily, a view that never receives Update holds no icon
            // clip.
            this.AddNotificationIfRequired();
            this.mNotification_mc.visible = isVisible;
        }

        public override void Destroy()
        {
            this.RemoveNotification();
        }

        private void AddNotificationIfRequired()
        {
            if (this.mNotification_mc != null)
            {
                return;
            }

            this.mNotification_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Notification");
            this.mAsset_mc.addChild(this.mNotification_mc);

            this.mNotification_mc.mouseEnabled = false;
        }

        private void RemoveNotification()
        {
            this.mAsset_mc.removeChild(this.mNotification_mc);
            this.mNotification_mc = null;
        }

        private MovieClip mNotification_mc;
    }
}
