/*
 * Builds and shows the timed login bonus popup, which stacks three tracks (morning, noon and
 * night) of up to five rewards each, all from one TimelyLoginBonusDTO. The DTO's
 * TargetLoginBonusModel supplies the banner URL and decides which track's current slot gets the
 * attention effect when Show finishes its slide and fade. Build adds the background, asset clip,
 * banner, title field and the three tracks, then centres the clip. Show then arms a click that
 * hides the view and calls back. The banner material arrives from ImageStore at once or through
 * ImageStoreEvent, whose subscription ends when a material is applied or on Destroy.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Controllers;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Controllers;
using System;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;
using pumpkin.tweener;
using pumpkin.events;
using pumpkin.utils;
using pumpkin.text;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Controllers;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class TimelyLoginBonusView : AppDisplayObjectContainer, ILoginBonusView
    {

        private const int SPECIAL_BANNER_SIZE_W = 908;
        /// <summary>
        /// Banner size once its material is applied; halved to centre the loading indicator.
        /// </summary>
        private const int SPECIAL_BANNER_SIZE_H = 203;
        //----------
        private TimelyLoginBonusDTO mLoginBonusModelDTO;
        //---
        private BackgroundView mBg_mc;
        private UnityTTFBitmapTextField mTitle_txt;
        /// <summary>
        /// Current-slot thumbnail of the target track only; the current slots of other tracks never
        /// set it, and it stays null if the target track has no current slot.
        /// </summary>
        private LoginBonusThumbnail mActiveThumb_mc;
        /// <summary>
        /// Null until AddSpecialBanner runs and after RemoveSpecialBanner; both image handlers
        /// check it first.
        /// </summary>
        private Banner mSpecialBanner_mc;

        public TimelyLoginBonusView(TimelyLoginBonusDTO loginBonusDTO)
        {
            this.mLoginBonusModelDTO = loginBonusDTO;
        }

        /// <summary>
        /// Children must exist before Layout, since Layout centres the asset clip by its measured
        /// size.
        /// </summary>
        public void Build()
        {
            this.AddChildren();
            this.Layout();
        }
        public void Show(Action callback)
        {
            // The clip starts 30 units below its centred y and transparent, then eases back over
            // 0.4 s while fading in over 0.2 s.
            var h = this.mAsset_mc.y;
            const float delay = 0f;
            this.mAsset_mc.alpha = 0;
            this.mAsset_mc.y = h + 30;
            MoveTo(this.mAsset_mc, this.mAsset_mc.x, h, 0.4f, delay, false, "easeOutExpo");
            FadeIn(this.mAsset_mc, 0.2f, delay, false, "linear").OnComplete(() =>
            {
                if (this.mActiveThumb_mc != null)
                {
                    this.mActiveThumb_mc.Attention();
                }
                // Clicks are only listened for after the fade completes; a click hides the view
                // and returns control through callback.
                this.addEventListener(MouseEvent.CLICK, (e) =>
                {
                    this.visible = false;
                    callback();
                });
            }).OnStart(() =>
            {
                AudioManager.PlayAudioEvent("sfx_sys001");
            });
        }

        public override void Destroy()
        {
            // Removing the banner also drops the ImageStore subscription, and both removals run
            // before the base teardown.
            this.RemoveBg();
            this.RemoveSpecialBanner();
            base.Destroy();
        }

        //================================================================================
        // - Layout
        //--------------------------------------------------------------------------------
        protected override void Layout()
        {
            base.Layout();
            // Scaling first means the centring offsets use the scaled size.
            LayoutUtils.ScaleToStageScale(this.mAsset_mc);
            this.mAsset_mc.x = (LayoutUtils.STAGE_W - this.mAsset_mc.width) * 0.5f;
            this.mAsset_mc.y = (LayoutUtils.STAGE_H - this.mAsset_mc.height) * 0.5f;
        }


        //================================================================================
        // - Children
        //--------------------------------------------------------------------------------
        private void AddChildren()
        {

            // The background is added beneath the asset in this container; the banner, title and
            // tracks are added into the asset clip, so it must be created first.
            this.AddBg();
            const string linkage = "TimelyLoginBonusView";
            this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, linkage));
            this.AddSpecialBanner();
            this.AddTitle();
            this.AddRewards();
        }

        //----------------------------------------------------
        // - Bg
        //--
        private void AddBg()
        {
            this.mBg_mc = new BackgroundView(0.6f, true);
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
            var color = ReversidText.COLOR_SKYBLUE;
            var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, color, 40, TextFieldAlign.CENTER, false, 1.2f);
            this.mTitle_txt = ReversidText.CreateField(format);
            this.mTitle_txt.width = 830;
            this.mTitle_txt.x = 90;
            this.mTitle_txt.y = 300;

            this.mAsset_mc.addChild(this.mTitle_txt);
        }

        //----------------------------------------------------
        // - Special Banner
        //--
        private void AddSpecialBanner()
        {
            // The banner is skipped when one already exists or when the target model has no banner
            // URL, which also skips the subscription.
            if (this.mSpecialBanner_mc != null || this.mLoginBonusModelDTO.TargetLoginBonusModel.BannerURL == null)
            { return; }

            // Subscribing before the lookup lets an image that loads later reach OnImageStore.
            ImageStore.Instance.ImageStoreEvent += this.OnImageStore;
            var url = this.mLoginBonusModelDTO.TargetLoginBonusModel.BannerURL;
            this.mSpecialBanner_mc = new Banner(url, 0.2f);
            this.mSpecialBanner_mc.x = 59;
            this.mSpecialBanner_mc.y = 77;
            this.mAsset_mc.addChild(mSpecialBanner_mc);
            // Indicator at the banner centre: (454, 101.5).
            this.mSpecialBanner_mc.ShowIndicator(SPECIAL_BANNER_SIZE_W / 2f, SPECIAL_BANNER_SIZE_H / 2f);
            // A null result leaves the subscription active until ImageStoreEvent reports the
            // banner URL.
            this.SetSpecialBannerMaterial(ImageStore.Instance.GetImage(url));
        }

        private void RemoveSpecialBanner()
        {
            // Unsubscribing has no effect if the handler was never added or is already gone, so it
            // is not guarded.
            ImageStore.Instance.ImageStoreEvent -= this.OnImageStore;
            if (this.mSpecialBanner_mc != null)
            {
                this.mSpecialBanner_mc.Destroy();
                this.mAsset_mc.removeChild(this.mSpecialBanner_mc);
                this.mSpecialBanner_mc = null;
            }
        }

        //----------------------------------------------------
        // - Rewards
        //--
        private void AddRewards()
        {

            // Each call adds one track. A track's row comes from its LoginBonusType, not from the
            // order of these calls.
            this.AddRewards(this.mLoginBonusModelDTO.MorningLoginBonusModel);
            this.AddRewards(this.mLoginBonusModelDTO.NoonLoginBonusModel);
            this.AddRewards(this.mLoginBonusModelDTO.NightLoginBonusModel);
        }

        private void AddRewards(ImmutableTimelyLoginBonusModel model)
        {

            var count = model.Rewards.Count;
            // Only the track whose type matches the target model may supply mActiveThumb_mc.
            var isTargetBonus = model.LoginBonusType == this.mLoginBonusModelDTO.TargetLoginBonusModel.LoginBonusType;
            // Always walks five slots; thumb stays null when a track has fewer than five
            // rewards, and those slots are left empty.
            for (var i = 0; i < 5; ++i)
            {
                // i % 5 equals i because i stays below 5; slots 0 to 3 are spaced 168 apart
                // starting at x = 84.
                var x = Mathf.FloorToInt(i % 5);
                LoginBonusThumbnail thumb = null;
                LoginBonusItemStatus status = LoginBonusItemStatus.UNKNOWN;
                if (i < count)
                {
                    var reward = model.Rewards[i];
                    var itemview = new LoginBonusThumbnail(false);
                    thumb = itemview;
                    var current = model.Progress == i;
                    if (model.Progress > i)
                    {
                        status = LoginBonusItemStatus.END;
                    }
                    else if (model.Progress == i)
                    {
                        // At the current slot, a non-null DistReward gives ACTIVE_MAX instead of
                        // ACTIVE. With Progress 3, slots 0 to 2 are END, slot 3 is ACTIVE or
                        // ACTIVE_MAX, and slot 4 is STILL.
                        status = (model.DistReward == null ? LoginBonusItemStatus.ACTIVE : LoginBonusItemStatus.ACTIVE_MAX);
                    }
                    else
                    {
                        status = LoginBonusItemStatus.STILL;
                    }
                    itemview.Update(reward, status);

                    if (current && isTargetBonus)
                    {
                        this.mActiveThumb_mc = itemview;
                    }
                }

                if (thumb == null)
                {
                    continue;
                }

                // Base row y per track: MORNING 439, NOON 767, and any other type 1095.
                thumb.y = model.LoginBonusType == LoginBonusModelType.MORNING ? 439 :
                    model.LoginBonusType == LoginBonusModelType.NOON ? 767 : 1095;

                // The fifth slot is the larger thumbnail at x = 753 and keeps the base row y.
                if (i == 4)
                {
                    thumb.scaleY = thumb.scaleX = 1.1f;
                    thumb.Day_mc.scaleY = thumb.Day_mc.scaleX = 1.15f;
                    thumb.x = 753;
                    // Only ACTIVE selects these offsets; ACTIVE_MAX, END and STILL take the else
                    // branch.
                    if (status == LoginBonusItemStatus.ACTIVE)
                    {
                        thumb.Day_mc.x = -20;
                        thumb.Day_mc.y = 155;
                    }
                    else
                    {
                        thumb.Day_mc.x = 2;
                        thumb.Day_mc.y = 162;
                    }
                }
                else
                {
                    thumb.scaleY = thumb.scaleX = 0.84f;
                    thumb.Day_mc.scaleY = thumb.Day_mc.scaleX = 1.18f;
                    // Example: slot 2 on the noon track gets x = 2 * 168 + 84 = 420 and y = 767 +
                    // 42 = 809; the smaller slots sit 42 below the row's base y.
                    thumb.x = x * 168 + 84;
                    thumb.y += 42;
                    // As with the fifth slot, ACTIVE_MAX uses the non-active label offsets here.
                    if (status == LoginBonusItemStatus.ACTIVE)
                    {
                        thumb.Day_mc.x = -15f;
                        thumb.Day_mc.y = 170;
                    }
                    else
                    {
                        thumb.Day_mc.x = -1;
                        thumb.Day_mc.y = 179;
                    }
                }
                this.mAsset_mc.addChild(thumb);
            }
        }

        /// <summary>
        /// Maps an index to END before progress, ACTIVE at progress and STILL after it. Unlike the
        /// inline rule in AddRewards, it never yields ACTIVE_MAX.
        /// </summary>
        private LoginBonusItemStatus GetStatus(int progress, int index)
        {
            LoginBonusItemStatus status = LoginBonusItemStatus.UNKNOWN;
            if (progress > index)
            {
                status = LoginBonusItemStatus.END;
            }
            else if(progress == index)
            {
                status = LoginBonusItemStatus.ACTIVE;
            }
            else
            {
                status = LoginBonusItemStatus.STILL;
            }
            return status;
        }

        //==========================================================================================
        // - Event Handler
        //------------------------------------------------------------------------------------------
        private void SetSpecialBannerMaterial(Material newMaterial)
        {
            // Does nothing once the banner is removed or when no material is given.
            if (this.mSpecialBanner_mc == null || newMaterial == null)
            { return; }

            // The fixed 908 by 203 size is applied after the material.
            this.mSpecialBanner_mc.SetMaterial(newMaterial);
            this.mSpecialBanner_mc.width = SPECIAL_BANNER_SIZE_W;
            this.mSpecialBanner_mc.height = SPECIAL_BANNER_SIZE_H;

            if (newMaterial != null)
            {
                // With a material in place the handler unsubscribes, so later events for the same
                // URL are not handled.
                ImageStore.Instance.ImageStoreEvent -= this.OnImageStore;
            }
        }

        /// <summary>
        /// Applies only the image whose URL matches the target model's banner URL; events for other
        /// URLs are ignored.
        /// </summary>
        private void OnImageStore(object sender, ImageStoreEventArgs args)
        {

            if (this.mSpecialBanner_mc == null)
            { return; }

            var url = args.Url;
            if (url == mLoginBonusModelDTO.TargetLoginBonusModel.BannerURL)
            {
                this.SetSpecialBannerMaterial(args.Mat);
            }

        }

    }
}
