/*
 * Builds the shop's top page on top of the gacha/shop base class. It adds, in order, special pack
 * banners, an optional structure-set entry and a plate with reverse-coin, battle-coin and
 * event-coin sections. Each item is placed at the scroll container's current height, so the call
 * order in AddScrollItems fixes the vertical order. After that, the whole container is scaled and
 * centred. Button taps map to a Content value sent to the shop-button callback, and pack banners
 * send their sale model instead. Coin counters are created with the plate, and UpdateCoinCounts
 * refreshes them later.
 */
using System.Linq;
using System.Collections.Generic;
using pumpkin.events;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using EvdeMex.App.ReversiD.Caches;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class ShopTopView : GachaShopTopViewBase
    {
        /// <summary>
        /// When null, the event-coin section is hidden and the other coin sections move up.
        /// </summary>
        IEventCoin mEventCoin;

        System.Action<Content> mSelectShopButtonCallback;
        System.Action<ImmutablePurchaseSaleModel> mSpecialPackCallback;
        List<PackBanner> mSpecialPackBanners;

        /// <summary>
        /// Width of the banner column at design size, used when centring the scaled scroll content.
        /// </summary>
        const float PSD_SHOP_BANNER_WIDTH = 1015f;

        #region Display objects
        BitmapFontDisplay mReverseCoinCount_mc;

        BitmapFontDisplay mBattleCoinCount_mc;

        ShopTopViewEventCoin mEventCoin_mc;

        ShopTopViewStructureSet mStructureSet_mc;
        #endregion

        public ShopTopView(
            IStatus shopStatus,
            IEventCoin eventCoin,
            ImmutablePurchaseSaleListModel purchaseSaleList,
            ImmutableVCItemListModel vcItemList,
            System.Action<Content> selecteShopButtonCallback,
            System.Action<ImmutablePurchaseSaleModel> specialPackCallback
            ) : base(purchaseSaleList, vcItemList)
        {
            mSelectShopButtonCallback = selecteShopButtonCallback;
            mSpecialPackCallback = specialPackCallback;
            mStatus = shopStatus;
            mEventCoin = eventCoin;

            // Called only after the callbacks, status and event coin are stored.
            AddChildren();
        }

        public override void Destroy()
        {
            // Banners and the structure set are torn down before base.Destroy, while
            // mScrollItem_mc is still available to detach them from.
            RemoveSpecialPackBanners();

            RemoveStructureSet();

            mSelectShopButtonCallback = null;
            mSpecialPackCallback = null;

            // The counters are destroyed here but not detached, since they live inside the plate.
            if (mReverseCoinCount_mc != null)
            {
                mReverseCoinCount_mc.Destroy();
            }
            if (mBattleCoinCount_mc != null)
            {
                mBattleCoinCount_mc.Destroy();
            }
            if (mEventCoin_mc != null)
            {
                mEventCoin_mc.Destroy();
                mEventCoin_mc = null;
            }

            base.Destroy();
        }

        public void ScrollTo(float toY)
        {
            // Does nothing until the base class has created its scroll view.
            if (mScrollView_mc == null)
            {
                return;
            }

            mScrollView_mc.ScrollY = toY;
        }

        public float GetScrollY()
        {
            if (mScrollView_mc == null)
            {
                // float.MaxValue is returned when no scroll view exists.
                return float.MaxValue;
            }

            return mScrollView_mc.ScrollY;
        }

        /// <summary>
        /// Any counter that has not been created yet is skipped. The event-coin value is passed to
        /// its section object rather than formatted here.
        /// </summary>
        public void UpdateCoinCounts(long reverseCoin, long battleCoin, long eventCoin)
        {
            if (mReverseCoinCount_mc != null)
            {
                mReverseCoinCount_mc.String = reverseCoin.ToString();
            }
            if (mBattleCoinCount_mc != null)
            {
                mBattleCoinCount_mc.String = battleCoin.ToString();
            }
            if (mEventCoin_mc != null)
            {
                mEventCoin_mc.Update(eventCoin);
            }
        }

        protected override void Layout()
        {
            base.Layout();
        }

        protected override void AddScrollItems()
        {
            // Base items go first. Every later addition reads mScrollItem_mc.height, so each one
            // stacks below the previous.
            base.AddScrollItems();

            AddSpecialPackBannersIfExists();

            AddStructureSetIfExists();

            AddShopPlate();

            Scale(mScrollItem_mc, mResizedScale);
            // Centres the scaled column. For example, a width of 1080 at scale 1 gives x = (1080 -
            // 1015) / 2 = 32.5.
            mScrollItem_mc.x = (mResizedRect.width - PSD_SHOP_BANNER_WIDTH * mResizedScale) * 0.5f;
        }

        #region SpecialPackBanners

        void AddSpecialPackBannersIfExists()
        {

            if (mSaleList == null)
            {
                return;
            }

            // Labels already seen are skipped, so only the first product with each Label gets a
            // banner.
            HashSet<int> checkedLabelSet = new HashSet<int>();
            var saleItems = mSaleList.GetPurchasableProductListNow(SakashoProductType.PACK);
            mSpecialPackBanners = new List<PackBanner>();
            for (int i = 0; i < saleItems.Count; i++)
            {
                ImmutablePurchaseSaleModel model = saleItems[i];
                if (checkedLabelSet.Contains(model.Label))
                {
                    continue;
                }

                checkedLabelSet.Add(model.Label);

                PackBanner banner = new PackBanner();
                banner.Update(model.AssetBundleName);
                // Each banner starts at the container's current bottom, so the banners stack in
                // list order.
                banner.y = mScrollItem_mc.height;
                UIShiftDownButton.Create(banner, (sender) =>
                {
                    // model is declared inside the loop body, so each banner's lambda captures its
                    // own product.
                    mSpecialPackCallback(model);
                });
                mSpecialPackBanners.Add(banner);
                mScrollItem_mc.addChild(banner);

            }
        }

        void RemoveSpecialPackBanners()
        {
            if (mSpecialPackBanners == null)
            {
                return;
            }

            for (int i = 0; i < mSpecialPackBanners.Count; i++)
            {
                PackBanner banner = mSpecialPackBanners[i];
                banner.Destroy();
                mScrollItem_mc.removeChild(banner);
            }

            // Nulling the list makes a second call return early.
            mSpecialPackBanners = null;
        }

        #endregion

        #region Structure Set

        void AddStructureSetIfExists()
        {
            if (mSaleList == null || !mSaleList.StructureSetEnabled)
            {
                return;
            }

            // Evaluated once when the page is built. A tap marks the set as read only if it was
            // new at build time.
            bool existsNewPack = StructureSetCache.IsExistsNewPack(APIClock.Instance.Now, mSaleList.StructureSetLatestTime);

            mStructureSet_mc = new ShopTopViewStructureSet(() =>
            {
                if (existsNewPack)
                {
                    StructureSetCache.ReadStructureSet(mSaleList.StructureSetLatestTime);
                }
                SelectShopButton(Content.SHOP_STRUCTURE_SET);
            });
            mStructureSet_mc.y = mScrollItem_mc.height;
            mScrollItem_mc.addChild(mStructureSet_mc);
            // Update runs after the entry is attached and positioned, passing the new-pack flag
            // and the asset bundle.
            mStructureSet_mc.Update(existsNewPack, mSaleList.StructureSetAssetBundle);
        }

        void RemoveStructureSet()
        {
            if (mStructureSet_mc != null)
            {
                mStructureSet_mc.Destroy();
                mScrollItem_mc.removeChild(mStructureSet_mc);
                mStructureSet_mc = null;
            }
        }

        #endregion

        #region ShopPlate

        void AddShopPlate()
        {
            // Coin sections and buttons are looked up by instance name inside this plate movie
            // clip.
            MovieClip plate_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "ShopTopView");

            #region ReverseCoin

            MovieClip reverseCoin_mc = AsMovieClip(plate_mc, "reverseCoin_mc");
            {
                MovieClip card_btn = AsMovieClip(reverseCoin_mc, "card_btn");
                UIShiftDownButton.Create(card_btn, (sender) =>
                {
                    SelectShopButton(Content.SHOP_REVERSE_COIN_CARD);
                });

                StitchedFrameView.AddStitchedFrameViewWithGuide("reversicoinframe", reverseCoin_mc, ColorUtils.HexToColor(0x105A4D), StitchedFrameView.WidthType.FULL);
                {
                    MovieClip btn = AsMovieClip(reverseCoin_mc, "evoItem_btn");
                    UIShiftDownButton.Create(btn, (sender) =>
                    {
                        SelectShopButton(Content.SHOP_REVERSE_COIN_EVOITEM);
                    });
                }
                {
                    MovieClip event_btn = AsMovieClip(reverseCoin_mc, "event_btn");
                    UIShiftDownButton.Create(event_btn, (sender) =>
                    {
                        SelectShopButton(Content.SHOP_REVERSE_COIN_EVENT);
                    });
                }
            }

            #endregion

            #region BattleCoin

            MovieClip battleCoin_mc = AsMovieClip(plate_mc, "battleCoin_mc");
            StitchedFrameView.AddStitchedFrameViewWithGuide("bcoinframe", battleCoin_mc, ColorUtils.HexToColor(0x89360A), StitchedFrameView.WidthType.FULL);
            {
                MovieClip btn = AsMovieClip(battleCoin_mc, "card_btn");
                UIShiftDownButton.Create(btn, (sender) =>
                {
                    SelectShopButton(Content.SHOP_BATTLE_COIN_CARD);
                });
            }

            #endregion

            #region EventCoin

            mEventCoin_mc = new ShopTopViewEventCoin(AsMovieClip(plate_mc, "eventCoin_mc"),mEventCoin, () =>
            {
                SelectShopButton(Content.SHOP_EVENT_COIN);
            });
            plate_mc.addChild(mEventCoin_mc);
            // With no event coin, the battle section moves up by the reverse section's offset.
            // Then the reverse section moves to y = 0, keeping the gap between the two. For
            // example, y values of 200 and 500 become 0 and 300. The battle section must shift
            // first, because its shift reads reverseCoin_mc.y.
            if (mEventCoin == null)
            {
                mEventCoin_mc.visible = false;
                battleCoin_mc.y -= reverseCoin_mc.y;
                reverseCoin_mc.y -= reverseCoin_mc.y;
            }

            #endregion

            #region Register to mScrollItem

            // The plate goes last, below the banners and the structure set.
            plate_mc.y = mScrollItem_mc.height;
            mScrollItem_mc.addChild(plate_mc);

            #endregion

            #region CoinCount

            mReverseCoinCount_mc = CreateCount(reverseCoin_mc, NumberStyle.EMERALD100);
            mBattleCoinCount_mc = CreateCount(battleCoin_mc, NumberStyle.BATTLE_COIN100);

            #endregion
        }

        /// <summary>
        /// Places a right-aligned counter at a fixed position inside the section. x is the right
        /// edge because of Align.RIGHT.
        /// </summary>
        BitmapFontDisplay CreateCount(DisplayObjectContainer container_mc, NumberStyle style)
        {
            BitmapFontDisplay countFont = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT, 1f);
            container_mc.addChild(countFont);
            countFont.x = 935f;
            countFont.y = 37f;
            countFont.Size = 48;
            return countFont;
        }

        #endregion

        void SelectShopButton(Content content)
        {
            // Guarded because Destroy nulls the callback while button lambdas may still exist.
            if (mSelectShopButtonCallback != null)
            {
                mSelectShopButtonCallback(content);
            }
        }
    }
}
