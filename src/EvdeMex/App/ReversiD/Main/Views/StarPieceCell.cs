/*
 * A product row for a purchase list: construction loads the cell's SWF asset, adds the name, price
 * and description fields and wires the purchase button, and Update then fills them from a product
 * model. Update also switches the base and button clips between frame 1 and the sale frame. The
 * two sale labels are created lazily the first time a sale product is shown and are blanked for
 * later non-sale products. The thumbnail is rebuilt on every Update. Destroy hands the text fields
 * back to TTFCache and tears down the price display and the button.
 */
using System;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;


namespace EvdeMex.App.ReversiD.Main.Views
{
	public class StarPieceCell : AbstractCell
	{
		/// <summary>
		/// Gray of 80/255 per channel; it becomes the button's DisabledColor, which Update uses to
		/// tint the whole cell when enabled is false.
		/// </summary>
		public static Color DISABLE_COLOR = new Color(80f / 255f, 80f / 255f, 80f / 255f);
	    public static readonly Rect CELL_RECT;
        public static readonly Rect CELL_SALE_RECT;
        private const int SALE_FRAME = 2;
		private UIShiftDownButton mButton;
	    private UnityTTFBitmapTextField mName_txt;
        private UnityTTFBitmapTextField mDescription_txt;
        private UnityTTFBitmapTextField mSaleRemainCount_txt;
        private UnityTTFBitmapTextField mSaleToTime_txt;
        private BitmapFontDisplay mPrice_mc;
        private Thumbnail mThumb_mc;
        private MovieClip mPurchase_btn;
		private MovieClip mBase_mc;

		/// <summary>
		/// Sizes are measured from throwaway cells built with a null callback. The second cell is
		/// moved to SALE_FRAME before its width and height are read, so CELL_SALE_RECT holds the
		/// sale layout's bounds; both rects start at 0,0.
		/// </summary>
		static StarPieceCell()
        {
            StarPieceCell model = new StarPieceCell(null);
            
            CELL_RECT = new Rect(0, 0, model.width, model.height);
            
            model = new StarPieceCell(null);
            model.mBase_mc.gotoAndStop(SALE_FRAME);
            CELL_SALE_RECT = new Rect(0, 0, model.width, model.height);

            model.Destroy();
        }

	    public StarPieceCell(Action<ITableCell> selectedCallback) : base(selectedCallback)
	    {
	        AddChildren();
	        Layout();
	    }

	    public override void Destroy()
	    {
            mButton.Destroy();
            RemovePrice();
            // These fields came from TTFCache.Get by key in the Add methods, so they are returned
            // to the cache rather than destroyed.
            TTFCache.Cache(mName_txt);
            TTFCache.Cache(mDescription_txt);
            TTFCache.Cache(mSaleRemainCount_txt);
            TTFCache.Cache(mSaleToTime_txt);
	        base.Destroy();
	    }
        
	    public void Update(ImmutablePurchaseProductModel product, bool enabled)
	    {
	        // Product is assigned first because AddThumbnail reads it.
	        this.Product = product;
            AddThumbnail();
            mName_txt.text = Product.Name;
            mPrice_mc.Num = Product.Price;
	        // A null description is shown as an empty string.
	        mDescription_txt.text = Product.Description == null ? string.Empty : Product.Description;
	        // Frame 1 is the normal layout and SALE_FRAME (2) the sale layout; base and button
	        // always switch together.
	        this.mBase_mc.gotoAndStop(Product.IsSale ? SALE_FRAME : 1);
            this.mPurchase_btn.gotoAndStop(Product.IsSale ? SALE_FRAME : 1);
	        if (Product.IsSale)
	        {
	            // Both sale labels are created only on the first sale product, and later calls
	            // reuse them.
	            AddSaleRemainCountIfRequired();
	            AddSaleToTimeIfRequired();
                mSaleRemainCount_txt.text = string.Format("還能購入{0}回", product.SaleRemainTimes);
                string str = DateTimeUtils.CreateDurationText(Product.ToSaleTime, "開放時間");
                mSaleToTime_txt.text = str;
	        }
	        else if (this.mSaleRemainCount_txt != null)
	        {
	            this.mSaleRemainCount_txt.text = string.Empty;
	            this.mSaleToTime_txt.text = string.Empty;
	        }
	        this.colorTransform = enabled ? Color.white : mButton.DisabledColor;
	    }

	    public ImmutablePurchaseProductModel Product { get; private set; }

        private void AddChildren()
        {
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PURCHASE, "StarPieceCell"));
            mBase_mc = mAsset_mc.AsMovieClip("base_mc");
            
            AddName();
            AddPrice();
            AddDescrption();

            InitButton();
        }
        
	    private void AddName()
	    {
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 36,
                TextFieldAlign.LEFT, false, 1.2f);
            this.mName_txt = TTFCache.Get(TTFCacheKey.CELL_VC_NAME, format);
            // The name spans the cell's width as measured when this runs, which happens before the
            // button is set up.
            this.mName_txt.width = width;
            this.mName_txt.x = 257;
            this.mName_txt.y = 30;
            mAsset_mc.addChild(mName_txt);
        }
	            
        private void AddPrice()
        {
            // The price is right-aligned at x 617, so longer amounts extend to the left.
            this.mPrice_mc = BitmapFontDisplay.Create(global::EvdeMex.App.ReversiD.Assets.LinkageSWF.MAIN_NUMBERS, global::EvdeMex.App.ReversiD.Common.Essentials.NumberStyle.GOLD100, Align.RIGHT);
            this.mPrice_mc.x = 617;
            this.mPrice_mc.y = 115;
            this.mPrice_mc.Size = 60f;
            this.mAsset_mc.addChild(this.mPrice_mc);
        }

        private void RemovePrice()
        {
            if (mPrice_mc != null)
            {
                // The reference is nulled afterwards, so a second call does nothing.
                mPrice_mc.Destroy();
                mAsset_mc.removeChild(mPrice_mc);
                mPrice_mc = null;
            }
        }

        private void AddDescrption()
        {
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ColorUtils.HexToColor(0xEC0000), 30,
                TextFieldAlign.RIGHT, false, 1.2f);
            this.mDescription_txt = TTFCache.Get(TTFCacheKey.CELL_VC_DESC, format);
            this.mDescription_txt.width = 420;
            this.mDescription_txt.x = 257;
            this.mDescription_txt.y = 204;
            mAsset_mc.addChild(mDescription_txt);
        }

	    private void AddSaleRemainCountIfRequired()
	    {
            if (mSaleRemainCount_txt != null)
                return;
	        TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ColorUtils.HexToColor(0x7EAFF4), 30,
                TextFieldAlign.LEFT, false, 1.2f);
	        this.mSaleRemainCount_txt = TTFCache.Get(TTFCacheKey.CELL_VC_SALE_REMAIN_COUNT, format);
	        // Both sale labels share the same 910-wide box at (25, 280). This one is left-aligned
	        // and the time label is right-aligned, so the two texts sit at opposite ends of one
	        // row.
	        this.mSaleRemainCount_txt.width = 910;
	        this.mSaleRemainCount_txt.x = 25;
	        this.mSaleRemainCount_txt.y = 280;
            mAsset_mc.addChild(mSaleRemainCount_txt);
	    }

        private void AddSaleToTimeIfRequired()
        {
            if (mSaleToTime_txt != null)
                return;
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ColorUtils.HexToColor(0x7EAFF4), 30,
                TextFieldAlign.RIGHT, false, 1.2f);
            this.mSaleToTime_txt = TTFCache.Get(TTFCacheKey.CELL_VC_SALE_TO_TIME, format);
            this.mSaleToTime_txt.width = 910;
            this.mSaleToTime_txt.x = 25;
            this.mSaleToTime_txt.y = 280;
            mAsset_mc.addChild(mSaleToTime_txt);
        }

        private void InitButton()
        {
            this.mPurchase_btn = mAsset_mc.AsMovieClip("purchase_btn");
			// Pressing the purchase button reports the positive selection through the base class
			// callback.
			mButton = new UIShiftDownButton(mPurchase_btn, sender => {
                SelectPositive();
            });
            mButton.EnabledFrame = false;
            mButton.DisabledColor = DISABLE_COLOR;
        }

	    private void AddThumbnail()
	    {
            // The previous thumbnail is removed first so that repeated Update calls never stack
            // thumbnails.
            RemoveThumbnail();
	        // Special packs use the box thumbnail at (-3, -50). Other products use the star piece
	        // thumbnail at (40, -2), which is told whether the product is on sale.
	        if (Product.IsSpecialPack)
	        {
                mThumb_mc = new SaleBoxThumbnail();
                mThumb_mc.x = -3;
                mThumb_mc.y = -50;
	        }
	        else
	        {
                mThumb_mc = new StarPieceThumbnail(Product.IsSale);
                mThumb_mc.x = 40;
                mThumb_mc.y = -2;
	        }
	        mAsset_mc.addChild(mThumb_mc);
	    }

	    private void RemoveThumbnail()
	    {
            // This does nothing when no thumbnail exists yet, as on the first Update.
            if (mThumb_mc != null)
            {
                mThumb_mc.Destroy();
                mAsset_mc.removeChild(mThumb_mc);
                mThumb_mc = null;
            }
        }
	}
}
