/*
 * Displays one evolution item as a list row with a thumbnail, name, rarity stars, owned count,
 * sale price, type icon and sale button. The constructor builds the children once. Update stores
 * the item in Item, refreshes every view from it and replaces the type icon. Pressing the sale
 * button reports a positive selection through the select callback passed to the base cell.
 */
using System;

using UnityEngine;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class EvolutionItemCell : AbstractCell
    {
        public static readonly Rect CELL_RECT;

        public IEvoItem Item
        {
            get;
            private set;
        }

        public string ThumbnailURL { get; private set; }

        private UIShiftDownButton mSaleButton;

        private MovieClip mBase_mc;
        private CellNameText mName_txt;
        private BitmapFontDisplay mCount_txt;
        private BitmapFontDisplay mPrice_txt;
        private EvolutionItemThumbnail mThumb_mc;
        private RarityStarView mRarity_mc;
        private MovieClip mType_mc;

        public EvolutionItemCell(Action<ITableCell> selectedCallback) : base(selectedCallback)
        {
            AddChildren();
            Layout();
        }

        public EvolutionItemCell() : this(null) { }

        public override void Destroy()
        {
            mThumb_mc.Destroy();
            mName_txt.Destroy();

            base.Destroy();
        }

        public void Update(IEvoItem item)
        {
            Item = item;
            mRarity_mc.Update(Item.Rarity);
            mBase_mc.gotoAndStop(Item.IsSpecial ? 2 : 1);

            // Placed after the stars are updated because their width depends on the rarity; this
            // keeps them 38 units from the base's right edge.
            mRarity_mc.x = mBase_mc.width - mRarity_mc.width - 38;

            // A count of 0 disables selling; any positive count enables it.
            mSaleButton.Enabled = Item.Count > 0;

            mName_txt.Text = Item.Name;
            // Appending String.Empty turns the numbers into the strings the bitmap font displays.
            mCount_txt.String = Item.Count + String.Empty;
            mPrice_txt.String = Item.SalePrice + String.Empty;

            mThumb_mc.Update(Item, false);

            AddType();
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EVO_ITEM_BOX, "EvolutionItemCell"));
            mBase_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "base_mc");
            // Stopped so the base keeps its frame until Update picks frame 2 for special items or
            // frame 1 otherwise.
            mBase_mc.stop();

            AddName();
            AddCount();
            AddPrice();
            AddRarity();
            AddThumbnail();

            InitSaleButton();
        }

        private void AddName()
        {
            // Sized from the cell's width as it stands right after the asset was added.
            mName_txt = new CellNameText(width, 36);
            mName_txt.x = 308;
            mName_txt.y = 31;
            mAsset_mc.addChild(mName_txt);
        }

        private void AddPrice()
        {
            mPrice_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT, 1);
            mPrice_txt.Size = 40;
            mPrice_txt.x = 680;
            // This places the price at y ≈ 158.33, about 48 below the count at 110.33; both are
            // right-aligned at x = 680.
            mPrice_txt.y = 70 * 2 + 18.33333f;
            mAsset_mc.addChild(mPrice_txt);
        }

        private void AddCount()
        {
            mCount_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT, 1);
            mCount_txt.Size = 40;
            mCount_txt.x = 680;
            mCount_txt.y = 110.333336f;
            mAsset_mc.addChild(mCount_txt);
        }

        private void AddThumbnail()
        {
            mThumb_mc = new EvolutionItemThumbnail(false);

            // Resolves to x = 45.
            mThumb_mc.x = 155 - 110;
            mThumb_mc.y = 10;
            mAsset_mc.addChild(mThumb_mc);
        }

        private void AddRarity()
        {
            mRarity_mc = new RarityStarView(RarityStarStyle.PLAIN);
            mAsset_mc.addChild(mRarity_mc);
            mRarity_mc.y = 35;
        }

        private void AddType()
        {
            // The previous icon is removed before a new one is made, so repeated Update calls
            // leave a single type icon.
            if (mType_mc != null)
            {
                mAsset_mc.removeChild(mType_mc);
                mType_mc = null;
            }

            mType_mc = IconFactory.EvoItem(Item.Type, 45);
            mAsset_mc.addChild(mType_mc);
            mType_mc.x = 252;
            mType_mc.y = 25;
        }

        private void InitSaleButton()
        {
            var mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "sale_btn");
            // The sale press is reported as a positive selection of this cell.
            mSaleButton = new UIShiftDownButton(mc, (sender) =>
            {
                SelectPositive();
            });
        }
    }
}
