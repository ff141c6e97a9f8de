/*
 * Builds one shop list cell for an event item. The static constructor makes a throwaway copy of
 * the cell's movie clip once, to fix CELL_RECT. Each instance then adds its own copy, with banner,
 * price, sale, time, count, button and notification children at fixed coordinates. Public Update
 * stores the event and redraws the banner, then the private Update fills the texts and shows or
 * hides the count and sale elements. The button routes to SelectPositive, and Destroy returns both
 * TTF fields to TTFCache before base teardown.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using pumpkin.display;
using pumpkin.swf;
using System;
using UnityEngine;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class ShopEventCell : AbstractCell
    {
        /// <summary>
        /// Banner size passed to EventBanner.Update on every public Update call.
        /// </summary>
        readonly Single BANNER_WIDTH = 936;
        readonly Single BANNER_HEIGHT = 178;

        public static readonly Rect CELL_RECT;
        /// <summary>
        /// Scaled by LayoutUtils.MIN_SCALE; nothing in this class reads it.
        /// </summary>
        public static readonly Single TRADABLE_COUNT_HEIGHT = 80 * LayoutUtils.MIN_SCALE;

        UIShiftDownButton mPurchaseButton;
        EventBanner mEventBanner_mc;
        MovieClip mVsIcon_mc;
        MovieClip mTradableCount_mc;
        MovieClip mSaleIcon_mc;
        MovieClip mPriceLineThrough_mc;
        BitmapFontDisplay mPrice_txt;
        BitmapFontDisplay mSalePrice_txt;
        RarityStarView mRarity_mc;
        UnityTTFBitmapTextField mToTime_txt;
        UnityTTFBitmapTextField mRestTime_txt;
        BitmapFontDisplay mDurationTime_txt;
        BitmapFontDisplay mPurchasableCount_txt;
        NotificationIconView mNotificationIconView;

        /// <summary>
        /// The asset is created only to measure it, and the height is trimmed by 5, so CELL_RECT is
        /// 5 units shorter than the clip itself.
        /// </summary>
        static ShopEventCell()
        {
            var asset = CreateAsset();
            CELL_RECT = new Rect(0, 0, asset.width, asset.height);
            CELL_RECT.height -= 5;
        }

        /// <summary>
        /// AddChildren creates every display field that Update and Destroy dereference, so all of
        /// them exist once construction finishes.
        /// </summary>
        public ShopEventCell(Action<ITableCell> purchaseCallback) : base(purchaseCallback)
        {
            AddChildren();
            Layout();
        }

        public static MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "ReverseCoinPurchaseEventCell");
        }

        /// <summary>
        /// Both TTF text fields are handed to TTFCache before base.Destroy runs.
        /// </summary>
        public override void Destroy()
        {
            TTFCache.Cache(mToTime_txt);
            TTFCache.Cache(mRestTime_txt);

            mNotificationIconView.Destroy();
            
            base.Destroy();
        }

        /// <summary>
        /// Event must be assigned first, because the private Update overload reads everything from
        /// Event. Passing false only disables the purchase button; all content is still refreshed.
        /// </summary>
        public void Update(IShopItemEvent targetEvent, Boolean purchasable = true)
        {
            Event = targetEvent;
            mEventBanner_mc.Update(targetEvent.BattleId, BANNER_WIDTH, BANNER_HEIGHT);
            Update(purchasable);
        }

        public IShopItemEvent Event { get; private set; }
        public String ThumbnailURL { get; private set; }

        void AddChildren()
        {
            // The regular price is added before the line-through and sale price, which are laid
            // over the same area.
            AddAsset(CreateAsset());
            AddEventBanner();
            AddPrice();
            AddTimeTexts();
            AddRemainCount();
            InitPurchaseButton();
            AddSaleIcon();
            AddSaleLineThrough();
            AddSalePrice();
            AddNotificationIcon();
        }

        void AddPrice()
        {
            mPrice_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.EMERALD100,
                    Align.RIGHT, 1);
            mPrice_txt.Size = 60;
            mPrice_txt.x = 675;
            mPrice_txt.y = 238;
            mAsset_mc.addChild(mPrice_txt);
        }

        void AddEventBanner()
        {
            mEventBanner_mc = new EventBanner();
            mEventBanner_mc.x = 15;
            mEventBanner_mc.y = 20;
            mAsset_mc.addChild(mEventBanner_mc);
        }

        void AddTimeTexts()
        {
            mToTime_txt = CreateMessageText(ReversidText.COLOR_BROWN_ULTRA_LIGHT);
            mAsset_mc.addChild(mToTime_txt);
            mRestTime_txt = CreateRestTimeText();
            mAsset_mc.addChild(mRestTime_txt);
            // Both texts share y 337; their x positions come from the creating helpers.
            mToTime_txt.y = mRestTime_txt.y = 337;
            mDurationTime_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.PINK100,
                   Align.RIGHT, 1);
            mDurationTime_txt.Size = 60;
            mDurationTime_txt.x = 206;
            mDurationTime_txt.y = 240;
            mAsset_mc.addChild(mDurationTime_txt);
        }

        void AddRemainCount()
        {
            mTradableCount_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "TradableCountLabel");
            // Subtracting half the size centres the label on (785, 438).
            mTradableCount_mc.x = 785 - mTradableCount_mc.width / 2;
            mTradableCount_mc.y = 438 - mTradableCount_mc.height / 2;
            mPurchasableCount_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100,
                   Align.RIGHT, 1);
            mPurchasableCount_txt.Size = 46;
            // The number is a child of the label, so these coordinates are relative to the label's
            // origin, not the cell.
            mPurchasableCount_txt.x = -27 + mTradableCount_mc.width / 2;
            mPurchasableCount_txt.y = -24 + mTradableCount_mc.height / 2;
            mTradableCount_mc.addChild(mPurchasableCount_txt);
            mAsset_mc.addChild(mTradableCount_mc);
        }

        void AddSaleIcon()
        {
            mSaleIcon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Sale");
            mSaleIcon_mc.x = 815;
            mSaleIcon_mc.y = 195;
            mAsset_mc.addChild(mSaleIcon_mc);
            // Sale elements start hidden; the private Update toggles them from IsSaleState.
            mSaleIcon_mc.visible = false;
            mSaleIcon_mc.mouseEnabled = false;
        }

        void AddSaleLineThrough()
        {
            mPriceLineThrough_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_LineThrough");
            mPriceLineThrough_mc.x = 346;
            mPriceLineThrough_mc.y = 266;
            mPriceLineThrough_mc.height = 7;
            mAsset_mc.addChild(mPriceLineThrough_mc);
            mPriceLineThrough_mc.visible = false;
            mPriceLineThrough_mc.mouseEnabled = false;
        }

        void AddSalePrice()
        {
            mSalePrice_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.PINK100,
                   Align.RIGHT, 1);
            mSalePrice_txt.Size = 60;
            // Same spot as the regular price's default; during a sale SetPricePosition moves the
            // regular price left and shrinks it, so the sale price takes this spot.
            mSalePrice_txt.x = 675;
            mSalePrice_txt.y = 238;
            mAsset_mc.addChild(mSalePrice_txt);
            mSalePrice_txt.visible = false;
        }

        void InitPurchaseButton()
        {
            var tradeItem_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP,
                "PurchaseItemCell");
            // Only the purchase_btn child is taken from the PurchaseItemCell clip and reparented
            // onto this cell's asset.
            var btn_mc = AppDisplayObjectContainer.AsMovieClip(tradeItem_mc, "purchase_btn");
            btn_mc.x = 711;
            btn_mc.y = 207;
            mAsset_mc.addChild(btn_mc);
            mPurchaseButton = new UIShiftDownButton(btn_mc, sender => SelectPositive(), null);
        }

        void SetPricePosition(BitmapFontDisplay price, bool isSale)
        {
            // In sale state the regular price is left-aligned at (355, 245), size 50, under the
            // line-through. Otherwise it gets back the values AddPrice gave it, so a cell reused
            // after a sale is restored.
            if (isSale)
            {
                price.Align = Align.LEFT;
                price.Arrange();
                price.x = 355;
                price.y = 245;
                price.Size = 50;
            }
            else
            {
                price.Align = Align.RIGHT;
                price.Arrange();
                price.x = 675;
                price.y = 238;
                price.Size = 60;
            }
        }

        void AddNotificationIcon()
        {
            mNotificationIconView = new NotificationIconView();
            mAsset_mc.addChild(mNotificationIconView);
            mNotificationIconView.x = 0;
            mNotificationIconView.y = -15;
        }

        void Update(Boolean purchasable)
        {
            // -1 hides both the label and the number; any other value, including 0, is shown.
            if (Event.RemainCount != -1)
            {
                mTradableCount_mc.visible = true;
                mPurchasableCount_txt.visible = true;
                mPurchasableCount_txt.Num = Event.RemainCount;
            }
            else
            {
                mPurchasableCount_txt.visible = false;
                mTradableCount_mc.visible = false;
            }
            mDurationTime_txt.Num = Event.Duration;
            mPurchaseButton.Enabled = purchasable;
            mPrice_txt.Num = Event.Price;
            SetPricePosition(mPrice_txt, Event.IsSaleState);
            if (Event.IsSaleState)
            {
                mSalePrice_txt.Num = Event.CurrentPrice;
                // The line spans the price width plus twice the gap between the line and the
                // price. In sale state the price x is always 355 and the line x is 346, so a
                // 120-wide price gives 120 + 9 * 2 = 138.
                mPriceLineThrough_mc.width = mPrice_txt.width;
                mPriceLineThrough_mc.width += Mathf.Abs(mPriceLineThrough_mc.x - mPrice_txt.x) * 2;
            }
            mSaleIcon_mc.visible = Event.IsSaleState;
            mSalePrice_txt.visible = Event.IsSaleState;
            mPriceLineThrough_mc.visible = Event.IsSaleState;
            // Both texts use CurrentToTime. The rest time is measured from APIClock's current
            // time, so it only changes when Update runs again.
            mToTime_txt.text = DateTimeUtils.CreateDurationText(Event.CurrentToTime, "交換可能期間");
            mRestTime_txt.text = DateTimeUtils.RestTime(APIClock.Instance.Now, Event.CurrentToTime, false);
            mNotificationIconView.Update(Event.NotificationEnabled);
        }
    }
}
