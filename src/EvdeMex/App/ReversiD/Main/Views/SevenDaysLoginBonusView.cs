/*
 * Builds and shows the seven-day login bonus popup: a dimmed background, plus a movie clip from
 * the login bonus library that holds an optional downloaded banner, a receive-period footer and up
 * to seven reward thumbnails. Callers run Build, which adds the children and then centres the
 * clip, before Show. Show slides and fades the clip in, then arms a click that hides the view and
 * runs the caller's callback. The banner image comes from ImageStore either at once or later
 * through ImageStoreEvent, and the subscription is dropped when a material is applied or in
 * Destroy. Each slot's reward status comes from comparing its index with the model's Progress.
 */
using UnityEngine;
using pumpkin.swf;
using System;
using pumpkin.tweener;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Models;
using pumpkin.display;
using pumpkin.utils;
using pumpkin.events;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.text;
using pumpkin.text;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Controllers;



namespace EvdeMex.App.ReversiD.Main.Views {
    public class SevenDaysLoginBonusView : AppDisplayObjectContainer, ILoginBonusView {

        /// <summary>
        /// Size the banner is forced to once its material is applied; halves of it place the
        /// loading indicator at the banner's centre.
        /// </summary>
        private const int SPECIAL_BANNER_SIZE_W = 908;
        private const int SPECIAL_BANNER_SIZE_H = 203;
        //--------
        private EvdeMex.App.ReversiD.Models.ImmutableSevenDaysLoginBonusModel mLoginBonus;
        //---
        private EvdeMex.App.ReversiD.Views.BackgroundView mBg_mc;
        private pumpkin.swf.UnityTTFBitmapTextField mTitle_txt;
        /// <summary>
        /// Thumbnail of the slot whose index equals Progress. It stays null when Progress falls
        /// outside the reward range, and Show then skips the attention effect.
        /// </summary>
        private LoginBonusThumbnail mActiveThumb_mc;
        /// <summary>
        /// Null until AddSpecialBanner creates it, and null again after RemoveSpecialBanner; both
        /// image handlers test it before touching the banner.
        /// </summary>
        private Banner mSpecialBanner_mc;

        public SevenDaysLoginBonusView(EvdeMex.App.ReversiD.Models.ImmutableSevenDaysLoginBonusModel loginBonus) {
            this.mLoginBonus = loginBonus;
        }

        /// <summary>
        /// Children must be added before Layout, because Layout scales and centres the asset clip
        /// by its measured width and height.
        /// </summary>
        public void Build() {
            this.AddChildren();
            this.Layout();
        }

        public void Show(Action callback) {
            // h is the centred y from Layout. The clip starts 30 units lower and fully
            // transparent, then eases up to h over 0.4 s while fading in over 0.2 s, both with no
            // delay.
            var h = this.mAsset_mc.y;
            const float delay = 0f;
            this.mAsset_mc.alpha = 0;
            this.mAsset_mc.y = h + 30;
            MoveTo(this.mAsset_mc, this.mAsset_mc.x, h, 0.4f, delay, false, "easeOutExpo");
            FadeIn(this.mAsset_mc, 0.2f, delay, false, "linear").OnComplete(()=> {
                if (this.mActiveThumb_mc != null) {
                    this.mActiveThumb_mc.Attention();
                }
                // The click handler is attached only after the fade completes, so clicks during
                // the entrance animation do not dismiss the view. A click hides the view and hands
                // control back through callback; it does not destroy it.
                this.addEventListener(MouseEvent.CLICK, (e) =>
                {
                    this.visible = false;
                    callback();
                });
            }).OnStart(()=> {
                AudioManager.PlayAudioEvent("sfx_sys001");
            });
        }

        /// <summary>
        /// Removes the background and the banner first, which also drops the ImageStore
        /// subscription, then lets the base class release the rest.
        /// </summary>
        public override void Destroy() {
            this.RemoveBg();
            this.RemoveSpecialBanner();
            base.Destroy();
        }

        //================================================================================
        // - Layout
        //--------------------------------------------------------------------------------
        protected override void Layout() {
            base.Layout();
            // Scaling runs before centring so the centring uses the scaled size. Example: a clip
            // 1000 wide on a stage 1200 wide gets x = (1200 - 1000) * 0.5 = 100, and y is centred
            // the same way.
            LayoutUtils.ScaleToStageScale(this.mAsset_mc);
            this.mAsset_mc.x = (LayoutUtils.STAGE_W - this.mAsset_mc.width) * 0.5f;
            this.mAsset_mc.y = (LayoutUtils.STAGE_H - this.mAsset_mc.height) * 0.5f;
        }

        //================================================================================
        // - Children
        //--------------------------------------------------------------------------------
        private void AddChildren() {

            // Order matters: the background goes into this container first so it sits beneath the
            // asset, and the asset clip must exist before the banner, label and rewards are added
            // into it.
            this.AddBg();
            const string linkage = "7DaysLoginBonusView";
            this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, linkage));
            this.AddSpecialBanner();
            this.AddFooterLabel();
            this.AddRewards();
        }

        //----------------------------------------------------
        // - Bg
        //--
        private void AddBg() {
            this.mBg_mc = new BackgroundView(0.6f, true);
            this.addChild(this.mBg_mc);
        }

        private void RemoveBg() {
            if (this.mBg_mc != null) {
                this.mBg_mc.Destroy();
                this.mBg_mc = null;
            }
        }

        private void AddFooterLabel() {
            var color = ReversidText.COLOR_BROWN_DARK;
            var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, color, 32, TextFieldAlign.CENTER, false, 1.2f);
            this.mTitle_txt = ReversidText.CreateField(format);
            this.mTitle_txt.width = 830;
            this.mTitle_txt.x = 90;
            this.mTitle_txt.y = 975;
            
            // A ReceiveTime of 0 shows the period label with no date. Any other value is read as
            // Unix time and formatted as yyyy/MM/dd after the label.
            this.mTitle_txt.text = this.mLoginBonus.ReceiveTime == 0 ? 
                "領取期間：無" : 
                string.Format("領取期間：{0} 為止", DateTimeUtils.FormatFromUnixTime(this.mLoginBonus.ReceiveTime, true, "yyyy/MM/dd"));
            
            this.mAsset_mc.addChild(this.mTitle_txt);
        }

        //----------------------------------------------------
        // - Special Banner
        //--
        private void AddSpecialBanner() {

                // No banner is built when one already exists or the model has no banner URL, so
                // the event subscription below is skipped too.
                if (this.mSpecialBanner_mc != null || this.mLoginBonus.BannerURL == null)
                { return; }

                // Subscribing before asking for the image means a download that finishes later
                // still reaches OnImageStore.
                ImageStore.Instance.ImageStoreEvent += this.OnImageStore;

                ImmutableSevenDaysLoginBonusModel model = this.mLoginBonus;
                var url = model.BannerURL;
                this.mSpecialBanner_mc = new Banner(url, 0.2f);
                this.mSpecialBanner_mc.x = 59;
                this.mSpecialBanner_mc.y = 77;
                this.mAsset_mc.addChild(this.mSpecialBanner_mc);
                // The indicator sits at the banner centre: 908 / 2 = 454 and 203 / 2 = 101.5.
                this.mSpecialBanner_mc.ShowIndicator(SPECIAL_BANNER_SIZE_W / 2f, SPECIAL_BANNER_SIZE_H / 2f);
                // GetImage may return a material right away. If it returns null,
                // SetSpecialBannerMaterial does nothing and the event subscription keeps waiting
                // for the image.
                SetSpecialBannerMaterial(ImageStore.Instance.GetImage(url));
        }

        private void RemoveSpecialBanner() {
            // Removing a handler that was never added or was already removed has no effect on a C#
            // event, so this runs unconditionally.
            ImageStore.Instance.ImageStoreEvent -= this.OnImageStore;
            if (this.mSpecialBanner_mc != null) {
                this.mSpecialBanner_mc.Destroy();
                this.mAsset_mc.removeChild(this.mSpecialBanner_mc);
                this.mSpecialBanner_mc = null;
            }
        }
        //----------------------------------------------------
        // - Rewards
        //--
        private void AddRewards() {
            var count = this.mLoginBonus.Rewards.Count;
            // The loop always covers seven slots, but thumb stays null when Rewards has fewer than
            // seven items, and such slots are skipped.
            for (var i = 0; i < 7; i++) {
                // Slots 0 to 5 form two rows of three, with column = i % 3 and row = i / 3
                // (integer division); slot 6 is placed on its own below.
                var x = Mathf.FloorToInt(i % 3);
                var y = Mathf.FloorToInt(i / 3);
                LoginBonusThumbnail thumb = null;
                var status = LoginBonusItemStatus.UNKNOWN;
                if (i < count) {
                    var reward = this.mLoginBonus.Rewards[i];
                    var itemview = new LoginBonusThumbnail(false);
                    thumb = itemview;
                    var current = this.mLoginBonus.Progress == i;
                    // With Progress 2, slots 0 and 1 are END, slot 2 is ACTIVE and the rest are
                    // STILL.
                    if (this.mLoginBonus.Progress > i)
                    {
                        status = LoginBonusItemStatus.END;
                    }
                    else if(this.mLoginBonus.Progress == i)
                    {
                        status = LoginBonusItemStatus.ACTIVE;
                    }
                    else
                    {
                        status = LoginBonusItemStatus.STILL;
                    }
                    itemview.Update(reward, status);
                    if (current) {
                        this.mActiveThumb_mc = itemview;
                    }
                    // The day label is enlarged on every built thumbnail, before its position is
                    // set per slot below.
                    thumb.Day_mc.scaleX = thumb.Day_mc.scaleY = 1.18f;
                }

                if (thumb == null) { continue; }

                // The seventh day is the larger single thumbnail at a fixed spot, and its day
                // label takes different offsets when that slot is active.
                if (i == 6) {
                    thumb.scaleY = thumb.scaleX = 1.12f;
                    thumb.x = 725;
                    thumb.y = 503;
                    if (status == LoginBonusItemStatus.ACTIVE) {
                        thumb.Day_mc.x = -17;
                        thumb.Day_mc.y = 169;
                    }else {
                        thumb.Day_mc.x = 3;
                        thumb.Day_mc.y = 175;
                    }
                }
                else {
                    thumb.scaleY = thumb.scaleX = 0.85f;
                    // Example i = 4: column 1, row 1, so x = 187 + 107 + 69 = 363 and y = 218 +
                    // 479 = 697. The first row stays at y = 479 with no 69 shift.
                    thumb.x = x * 187 + 107;
                    if (status == LoginBonusItemStatus.ACTIVE) {
                        thumb.Day_mc.x = -17;
                        thumb.Day_mc.y = 168;
                    }
                    else {
                        thumb.Day_mc.x = 2;
                        thumb.Day_mc.y = 175;
                    }
                    if (y!= 0) { thumb.x += 69; }
                    thumb.y = y * 218 + 479;

                }
                this.mAsset_mc.addChild(thumb);
            }
        }

        //==========================================================================================
        // - Event Handler
        //------------------------------------------------------------------------------------------
        private void SetSpecialBannerMaterial(Material newMaterial) {
                // Returns early once the banner has been removed or when no material is given, so
                // a banner whose image is not loaded keeps its indicator.
                if (this.mSpecialBanner_mc == null || newMaterial == null)
                { return; }

                this.mSpecialBanner_mc.SetMaterial(newMaterial);
                // Size is set after the material is applied, fixing the banner at 908 by 203.
                this.mSpecialBanner_mc.width = SPECIAL_BANNER_SIZE_W;
                this.mSpecialBanner_mc.height = SPECIAL_BANNER_SIZE_H;

                if (newMaterial != null) {
                    // Once a material is applied no further image events are needed, so the
                    // handler unsubscribes itself.
                    ImageStore.Instance.ImageStoreEvent -= this.OnImageStore;
                }
        }

        /// <summary>
        /// Events can carry other images' URLs; only a URL equal to the model's banner URL is
        /// applied.
        /// </summary>
        private void OnImageStore(object sender, ImageStoreEventArgs args) {

            if (this.mSpecialBanner_mc == null)
            {return;}

            var url = args.Url;
            if (url == mLoginBonus.BannerURL)
            {
                this.SetSpecialBannerMaterial(args.Mat);
            }

        }
    }
}
