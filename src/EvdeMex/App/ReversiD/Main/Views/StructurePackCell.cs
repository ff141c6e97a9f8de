/*
 * Table cell showing one structure pack sale. Both constructors build the children from one SWF
 * clip plus a PackBanner. Update then fills the banner, the title and the remaining time for a
 * given display time and keeps the model in StructurePack, while UpdateNew alone toggles the
 * badge. A button over the whole clip reports selection through the base class's SelectPositive.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// One structure pack on sale: its banner, its title, the time left in the sale and a new
    /// badge until the pack has been opened. A tap on the cell reports it.
    /// </summary>
    public class StructurePackCell : AbstractCell
    {
        /// <summary>
        /// Size given to the PackBanner, in the clip's units.
        /// </summary>
        const float BANNER_WIDTH = 1015f;
        const float BANNER_HEIGHT = 245f;

        PackBanner mBanner_mc;
        MovieClip mNew_mc;
        UnityTTFBitmapTextField mMessage_txt;
        UnityTTFBitmapTextField mRestTime_txt;
        UIButton mButton;

        public StructurePackCell() : this(null)
        {
        }

        public StructurePackCell(Action<ITableCell> selectedCallback) : base(selectedCallback)
        {
            AddChildren();
            Layout();
        }

        /// <summary>
        /// The model last passed to Update; null until Update has been called.
        /// </summary>
        public ImmutablePurchaseSaleModel StructurePack { get; private set; }

        public override void Destroy()
        {
            // The two text fields are handed to TTFCache instead of being destroyed here.
            TTFCache.Cache(mMessage_txt);
            TTFCache.Cache(mRestTime_txt);
            mBanner_mc.Destroy();
            mButton.Destroy();
            base.Destroy();
        }

        /// <summary>
        /// Shows the pack as of displayTime.
        /// </summary>
        public void Update(double displayTime, bool isNew, ImmutablePurchaseSaleModel structurePack)
        {
            StructurePack = structurePack;
            // structurePack must not be null: its members are read without a check.
            mBanner_mc.Update(structurePack.AssetBundleName);
            mMessage_txt.text = structurePack.Title ?? string.Empty;
            // DateTimeUtils.RestTime works the text out from displayTime up to the sale's ToTime,
            // so calling Update again with a later displayTime sets the countdown anew.
            mRestTime_txt.text = DateTimeUtils.RestTime(displayTime, structurePack.ToTime);
            UpdateNew(isNew);
        }

        public void UpdateNew(bool isNew)
        {
            mNew_mc.visible = isNew;
        }

        void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "StructurePackCell"));

            mBanner_mc = new PackBanner();
            mBanner_mc.SetSize(BANNER_WIDTH, BANNER_HEIGHT);
            mAsset_mc.addChild(mBanner_mc);

            mMessage_txt = CreateMessageText(Color.white);
            mAsset_mc.addChild(mMessage_txt);
            mRestTime_txt = CreateRestTimeText();
            mAsset_mc.addChild(mRestTime_txt);

            mNew_mc = AsMovieClip(mAsset_mc, "new_mc");
            // Hidden until Update or UpdateNew passes true.
            mNew_mc.visible = false;

            mButton = new UIButton(mAsset_mc, sender => SelectPositive());
        }
    }
}
