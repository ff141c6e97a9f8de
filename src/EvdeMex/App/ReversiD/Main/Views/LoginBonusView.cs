/*
 * Builds a modal login-bonus screen: a dimmed background and a centred SWF asset holding a
 * remotely loaded banner, a title field and a four-by-four grid of reward slots, which then slides
 * and fades in. The constructor builds, lays out and animates in that order, because Layout and
 * Show read the size and position of the asset that AddChildren creates. The banner image comes
 * either straight from the ImageStore cache or later through its ImageStoreEvent, which stays
 * subscribed until a material arrives or the view is destroyed. A click anywhere is accepted only
 * after the fade-in completes, and it hides the view and fires the hide callback once.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using System;
    using pumpkin.display;
    using pumpkin.events;
    using pumpkin.tweener;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Views;
    using EvdeMex.App.ReversiD.UIControls;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Models;
    using EvdeMex.App.ReversiD.Services;
    using pumpkin.swf;
    using pumpkin.text;
    using EvdeMex.App.ReversiD.Views;
    using UnityEngine;

    public class LoginBonusView : AppDisplayObjectContainer
    {
        /// <summary>
        /// The banner is sized to these dimensions once its material is set, and half of each
        /// centres the loading indicator.
        /// </summary>
        private const int SPECIAL_BANNER_SIZE_W = 908;
        private const int SPECIAL_BANNER_SIZE_H = 203;

        public LoginBonusView(ImmutableSpecialLoginBonusModel loginBonus, Action hideCallback)
        {
            this.LoginBonus = loginBonus;
            this.mHideCallback = hideCallback;
            this.AddChildren();
            this.Layout();
            this.Show();
        }

        public ImmutableSpecialLoginBonusModel LoginBonus { get; private set; }

        /// <summary>
        /// RemoveSpecialBanner also unsubscribes from the image store, so a late download can no
        /// longer reach a destroyed view.
        /// </summary>
        public override void Destroy()
        {
            this.RemoveBg();
            this.RemoveSpecialBanner();
            base.Destroy();
        }

        /// <summary>
        /// The callback is cleared after it is called, so repeated clicks invoke it at most once.
        /// </summary>
        public void Hide()
        {
            this.visible = false;
            if (this.mHideCallback != null)
            {
                this.mHideCallback();
                this.mHideCallback = null;
            }
        }

        protected override void Layout()
        {
            base.Layout();
            // Centering uses the scaled width and height, so the scale has to be applied before x
            // and y are worked out.
            LayoutUtils.ScaleToStageScale(this.mAsset_mc);
            this.mAsset_mc.x = (LayoutUtils.STAGE_W - this.mAsset_mc.width) * 0.5f;
            this.mAsset_mc.y = (LayoutUtils.STAGE_H - this.mAsset_mc.height) * 0.5f;
        }

        private void AddChildren()
        {
            this.AddBg();

            string bonusLinkage = "SpecialLoginBonusView";
            this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, bonusLinkage));

            // The banner is added before the title and rewards, so they draw above it inside the
            // asset.
            this.AddSpecialBanner();

            this.AddTitle();
            this.AddRewards();
        }

        private void AddBg()
        {
            this.mBg_mc = new BackgroundView(0.6f);
            this.addChild(this.mBg_mc);
        }

        private void RemoveBg()
        {
            if (this.mBg_mc != null)
            {
                this.mBg_mc.Destroy();
                this.mBg_mc = null;
            }
        }

        private void AddTitle()
        {
            Color color = ReversidText.COLOR_SKYBLUE;
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, color, 40, TextFieldAlign.CENTER);
            this.mTitle_txt = ReversidText.CreateField(format);
            this.mTitle_txt.width = 830;
            this.mTitle_txt.x = 90;
            this.mTitle_txt.y = 300;
            this.mAsset_mc.addChild(this.mTitle_txt);
        }

        /// <summary>
        /// This subscribes before reading the cache. If the image is already stored,
        /// SetSpecialBannerMaterial applies it at once and unsubscribes. Otherwise the indicator
        /// stays up until OnImageStore receives the matching URL.
        /// </summary>
        private void AddSpecialBanner()
        {
            if (this.mSpecialBanner_mc != null)
            {
                return;
            }

            ImageStore.Instance.ImageStoreEvent += this.OnImageStore;

            string url = this.LoginBonus.BannerURL;
            this.mSpecialBanner_mc = new Banner(url, 0.2f);
            this.mSpecialBanner_mc.x = 50;
            this.mSpecialBanner_mc.y = 50;
            this.mAsset_mc.addChild(this.mSpecialBanner_mc);

            this.mSpecialBanner_mc.ShowIndicator(SPECIAL_BANNER_SIZE_W * 0.5f, SPECIAL_BANNER_SIZE_H * 0.5f);
            this.SetSpecialBannerMaterial(ImageStore.Instance.GetImage(url));
        }

        private void RemoveSpecialBanner()
        {
            ImageStore.Instance.ImageStoreEvent -= this.OnImageStore;

            if (this.mSpecialBanner_mc != null)
            {
                this.mSpecialBanner_mc.Destroy();
                this.mAsset_mc.removeChild(this.mSpecialBanner_mc);
                this.mSpecialBanner_mc = null;
            }
        }

        private void AddRewards()
        {
            // Slots past the reward count are filled with spacer clips so the grid always holds 16
            // cells. Rewards beyond the sixteenth are not shown.
            int count = this.LoginBonus.Rewards.Count;

            for (int i = 0; i < 16; i++)
            {
                // i % 4 is the column and i / 4 the row, both integer results already; for
                // example, i = 6 is column 2, row 1.
                int px = Mathf.FloorToInt(i % 4);        // x位置
                int py = Mathf.FloorToInt(i / 4);       // y位置

                DisplayObjectContainer thumb = null;

                if (i < count)
                {
                    ImmutableRewardModel reward = this.LoginBonus.Rewards[i];

                    LoginBonusThumbnail loginBonusThumbnail = new LoginBonusThumbnail(isSpecial: true);
                    thumb = loginBonusThumbnail;

                    // Progress marks today's reward. Lower indices are END, the equal one is
                    // ACTIVE and higher ones are STILL; with Progress 2, slots 0 and 1 are END,
                    // slot 2 is ACTIVE and slot 3 onward is STILL.
                    bool isActive = (this.LoginBonus.Progress == i);
                    LoginBonusItemStatus loginBonusItemStatus = LoginBonusItemStatus.UNKNOWN;

                    if (this.LoginBonus.Progress > i)
                    {
                        loginBonusItemStatus = LoginBonusItemStatus.END;
                    }
                    else if (this.LoginBonus.Progress == i)
                    {
                        loginBonusItemStatus = LoginBonusItemStatus.ACTIVE;
                    }
                    else
                    {
                        loginBonusItemStatus = LoginBonusItemStatus.STILL;
                    }

                    loginBonusThumbnail.Update(reward, loginBonusItemStatus);

                    if (isActive)
                    {
                        this.mActiveThumb_mc = loginBonusThumbnail;
                    }
                }
                else
                {
                    thumb = new DisplayObjectContainer();

                    MovieClip spacer = LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, "Spacer");
                    spacer.y = 20;
                    thumb.addChild(spacer);
                }

                // Cells step 218 px across and 242 px down from (92, 365); column 2, row 1 lands
                // at x 528, y 607.
                thumb.x = px * (190 + 28) + 92;
                thumb.y = py * (190 + 52) + 365;
                this.mAsset_mc.addChild(thumb);
            }
        }

        private void Show()
        {
            // The final y from Layout is kept. The asset is pushed 30 px lower and made
            // transparent, then tweened back up over 0.4 s while it fades in over 0.2 s.
            float targetY = this.mAsset_mc.y;
            float delay = 0f;

            this.mAsset_mc.alpha = 0;
            this.mAsset_mc.y += 30;
            this.MoveTo(this.mAsset_mc, this.mAsset_mc.x, targetY, 0.4f, delay, false, "easeOutExpo");
            this.FadeIn(this.mAsset_mc, 0.2f, delay, false, "linear").OnComplete(() =>
            {
                if (this.mActiveThumb_mc != null)
                {
                    this.mActiveThumb_mc.Attention();
                }

                // The click listener is attached only when the fade completes, so a tap during the
                // entrance cannot hide the view.
                this.addEventListener(MouseEvent.CLICK, (e) =>
                {
                    this.Hide();
                });
            }).OnStart(() =>
            {
                // The sound plays when the fade starts rather than at construction.
                AudioManager.PlayAudioEvent("sfx_sys001");
            });
        }

        /// <summary>
        /// A null material leaves the indicator showing and keeps the subscription alive, so a
        /// later event can still set the image.
        /// </summary>
        private void SetSpecialBannerMaterial(Material newMaterial)
        {
            if (this.mSpecialBanner_mc == null || newMaterial == null)
            {
                return;
            }

            this.mSpecialBanner_mc.SetMaterial(newMaterial);
            this.mSpecialBanner_mc.width = SPECIAL_BANNER_SIZE_W;
            this.mSpecialBanner_mc.height = SPECIAL_BANNER_SIZE_H;

            if (newMaterial != null)
            {
                ImageStore.Instance.ImageStoreEvent -= this.OnImageStore;
            }
        }

        /// <summary>
        /// Events for other URLs are ignored. The banner null check covers events that arrive after
        /// RemoveSpecialBanner has cleared it.
        /// </summary>
        private void OnImageStore(object sender, ImageStoreEventArgs args)
        {
            if (this.mSpecialBanner_mc == null)
            {
                return;
            }

            if (args.Url == this.LoginBonus.BannerURL)
            {
                this.SetSpecialBannerMaterial(args.Mat);
            }
        }

        private Action mHideCallback;
        private BackgroundView mBg_mc;
        private UnityTTFBitmapTextField mTitle_txt;
        /// <summary>
        /// This is the slot whose index equals Progress, or null when Progress falls outside the
        /// rewards; it receives the Attention effect after the fade-in.
        /// </summary>
        private LoginBonusThumbnail mActiveThumb_mc;
        private Banner mSpecialBanner_mc;
    }
}
