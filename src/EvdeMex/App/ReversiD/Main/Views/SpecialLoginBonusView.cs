/*
 * Builds and shows the special login bonus popup. It lays out up to sixteen reward thumbnails in a
 * four-by-four grid, under a banner and a title taken from the model's SpecialDuration. Build adds
 * the background, asset clip, banner, title and rewards, then centres the clip. Show must follow
 * Build; it slides and fades the clip in, then arms a click that hides the view and calls back.
 * The banner material comes from ImageStore at once or through ImageStoreEvent, and the
 * subscription ends once a material is applied or when Destroy runs. Grid cells past the reward
 * count are filled with spacer clips.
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

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class SpecialLoginBonusView : AppDisplayObjectContainer, ILoginBonusView
    {
        //----
        private const int SPECIAL_BANNER_SIZE_W = 908;
        /// <summary>
        /// Banner size once its material is applied; halved to centre the loading indicator.
        /// </summary>
        private const int SPECIAL_BANNER_SIZE_H = 203;
        //----
        private BackgroundView mBg_mc;
        private UnityTTFBitmapTextField mTitle_txt;
        /// <summary>
        /// Thumbnail of the slot whose index equals Progress; null when Progress falls outside the
        /// rewards, and Show then skips Attention.
        /// </summary>
        private LoginBonusThumbnail mActiveThumb_mc;
        /// <summary>
        /// Null until AddSpecialBanner runs and after RemoveSpecialBanner; both image handlers
        /// check it first.
        /// </summary>
        private Banner mSpecialBanner_mc;

        public SpecialLoginBonusView(ImmutableSpecialLoginBonusModel loginBonus)
        {
            this.LoginBonus = loginBonus;
        }

        /// <summary>
        /// Model read by every child builder; the private setter keeps it the instance given to the
        /// constructor.
        /// </summary>
        public ImmutableSpecialLoginBonusModel LoginBonus { get; private set; }

        /// <summary>
        /// Children come first because Layout centres the asset clip by its measured size.
        /// </summary>
        public void Build()
        {
            this.AddChildren();
            this.Layout();
        }


        public void Show(Action callback)
        {
            // Starts the clip 30 units below its centred y and transparent, then eases it back to
            // h over 0.4 s and fades it in over 0.2 s.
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
                // The listener is added only after the fade completes, so early clicks are
                // ignored. A click hides the view and returns control through callback.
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
            // Background and banner go first, and removing the banner also unsubscribes from
            // ImageStore, before the base teardown.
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
            // Scaling happens before centring so the offsets use the scaled width and height.
            LayoutUtils.ScaleToStageScale(this.mAsset_mc);
            this.mAsset_mc.x = (LayoutUtils.STAGE_W - this.mAsset_mc.width) * 0.5f;
            this.mAsset_mc.y = (LayoutUtils.STAGE_H - this.mAsset_mc.height) * 0.5f;
        }


        //================================================================================
        // - Children
        //--------------------------------------------------------------------------------
        private void AddChildren()
        {

            // The background is added to this container beneath the asset; the banner, title and
            // rewards all go into the asset clip, so it must exist first.
            this.AddBg();
            const string linkage = "SpecialLoginBonusView";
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
            var text = this.LoginBonus.SpecialDuration;

            // The title shows the model's SpecialDuration text unchanged.
            this.mTitle_txt.text = text;

            this.mAsset_mc.addChild(this.mTitle_txt);
        }

        //----------------------------------------------------
        // - Special Banner
        //--
        private void AddSpecialBanner()
        {
            // Only an existing banner stops a second build here.
            if (this.mSpecialBanner_mc != null)
            { return; }

            // Subscribing before the lookup lets an image that finishes loading later reach
            // OnImageStore.
            ImageStore.Instance.ImageStoreEvent += this.OnImageStore;

            ImmutableSpecialLoginBonusModel model = this.LoginBonus;
            var url = model.BannerURL;
            this.mSpecialBanner_mc = new Banner(url, 0.2f);
            this.mSpecialBanner_mc.x = 50;
            this.mSpecialBanner_mc.y = 50;
            this.mAsset_mc.addChild(this.mSpecialBanner_mc);
            // Indicator at the banner centre: (454, 101.5).
            this.mSpecialBanner_mc.ShowIndicator(SPECIAL_BANNER_SIZE_W / 2f, SPECIAL_BANNER_SIZE_H / 2f);
            // A null result leaves the subscription in place, so the banner fills in when
            // ImageStoreEvent reports the URL.
            this.SetSpecialBannerMaterial(ImageStore.Instance.GetImage(url));
        }

        private void RemoveSpecialBanner()
        {
            // Unsubscribing is harmless if the handler is already gone, so it is not guarded.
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
            var count = this.LoginBonus.Rewards.Count;
            // Sixteen cells fill a four-by-four grid, with column = i % 4 and row = i / 4. Example
            // i = 5: column 1, row 1, so x = 218 + 92 = 310 and y = 242 + 365 = 607.
            for (var i = 0; i < 16f; i++)
            {
                var x = Mathf.FloorToInt(i % 4);
                var y = Mathf.FloorToInt(i / 4);
                DisplayObjectContainer thumb = null;
                if (i < count)
                {
                    var reward = this.LoginBonus.Rewards[i];
                    var itemview = new LoginBonusThumbnail(true);
                    thumb = itemview;
                    var current = this.LoginBonus.Progress == i;
                    LoginBonusItemStatus status = LoginBonusItemStatus.UNKNOWN;
                    // With Progress 2, slots 0 and 1 are END, slot 2 is ACTIVE and slots 3 onward
                    // are STILL.
                    if (LoginBonus.Progress > i)
                    {
                        status = LoginBonusItemStatus.END;
                    }
                    else if (LoginBonus.Progress == i)
                    {
                        status = LoginBonusItemStatus.ACTIVE;
                    }
                    else
                    {
                        status = LoginBonusItemStatus.STILL;
                    }
                    itemview.Update(reward, status);
                    if (current)
                    {
                        this.mActiveThumb_mc = itemview;
                    }
                }
                else
                {
                    // Cells beyond the reward count get a plain container holding a Spacer clip 20
                    // units down, so every one of the sixteen grid cells is occupied.
                    thumb = new DisplayObjectContainer();
                    var spacer = LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, "Spacer");
                    spacer.y = 20;
                    thumb.addChild(spacer);
                }
                thumb.x = x * 218 + 92;
                thumb.y = y * 242 + 365;
                this.mAsset_mc.addChild(thumb);
            }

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
                // With a material in place the handler is no longer needed and unsubscribes.
                ImageStore.Instance.ImageStoreEvent -= this.OnImageStore;
            }
        }

        /// <summary>
        /// Applies only the image whose URL matches the model's banner URL.
        /// </summary>
        private void OnImageStore(object sender, ImageStoreEventArgs args)
        {

            if (this.mSpecialBanner_mc == null)
            { return; }

            var url = args.Url;
            if (url == LoginBonus.BannerURL)
            {
                this.SetSpecialBannerMaterial(args.Mat);
            }

        }

    }
}
