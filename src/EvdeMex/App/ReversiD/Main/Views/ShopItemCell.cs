/*
 * Draws one shop row for an evolution item, a card or a coin pack, with its price, sale price,
 * remaining count, deadline texts, thumbnail, name icon, class-limit balloon and notification
 * badge. The constructor builds every child display object once, and each call to Update then
 * rebinds the cell to a new item. Update tells the item's kind apart with the EvoItem, Card and
 * CoinItem casts and keeps or swaps the type-specific children to match. The purchase button leads
 * to SelectPositive, and a tap on a card thumbnail goes to the optional thumbnail callback with
 * this cell. Destroy returns the two TTF texts to their cache and tears down the thumbnail and
 * badge.
 */
using System;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.UIControls;
using pumpkin;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class ShopItemCell : AbstractCell
	{
		public static readonly Rect CELL_RECT;
		public static readonly float TRADABLE_COUNT_HEIGHT;

		private Action<ITableCell> mCardThumbnailCallback = null;

		private UIShiftDownButton mPurchaseButton;
		private ShopType mShopType;
		private string mTargetEventCoinId;
		private MovieClip mBase_mc;
		private CellNameText mName_txt;
		private BitmapFontDisplay mPrice_txt;
		private Thumbnail mThumb_mc;
		private RarityStarView mRarity_mc;
		private MovieClip mNameIcon_mc;
		private UnityTTFBitmapTextField mToTime_txt;
		private UnityTTFBitmapTextField mRestTime_txt;
		private MovieClip mTradableCount_mc;

		private MovieClip mSaleIcon_mc;
		private MovieClip mPriceLineThrough_mc;
		private BitmapFontDisplay mSalePrice_txt;
		private BitmapFontDisplay mPurchasableCount_txt;
		private MovieClip mShopTypeIcon_mc;
		private ShopItemCellClassLimit mClassLimit_mc;
		private NotificationIconView mNotificationIconView;

		private IShopItem Item { get; set; }
		
		private IEvoItem EvoItem {
			get {
				return this.Item as IEvoItem;
			}
		}

		private IShopItemCard Card {
			get {
				return this.Item as IShopItemCard;
			}
		}

		private IShopItemCoin CoinItem {
			get {
				return this.Item as IShopItemCoin;
			}
		}

		static ShopItemCell ()
		{
			// The asset is created here only to measure it. The cell rect takes the asset's size
			// but is 5 units shorter, so an asset 250 high gives a rect 245 high.
			TRADABLE_COUNT_HEIGHT = 67f * LayoutUtils.MIN_SCALE;
			var asset = CreateAsset ();
			CELL_RECT = new Rect (0f, 0f, asset.width, asset.height);
			CELL_RECT.height -= 5;
		}

		/// <summary>
		/// This constructor builds no children, so Update and Destroy need a cell made with the
		/// other constructor.
		/// </summary>
		public ShopItemCell ()
		{

		}

		/// <summary>
		/// The shop type and event coin id are stored before AddChildren runs, because AddPrice and
		/// AddShopTypeIcon read them to pick the price style and currency icon.
		/// </summary>
		public ShopItemCell(ShopType shopType, string eventCoindId, Action<ITableCell> purchaseCallback, Action<ITableCell> cardThumnailCallback = null) : base(purchaseCallback)
		{
			this.mShopType = shopType;
			this.mTargetEventCoinId = eventCoindId;
			this.mCardThumbnailCallback = cardThumnailCallback;

			this.AddChildren ();
			this.Layout ();
		}

		public static MovieClip CreateAsset ()
		{
			return LinkageSWF.CreateMovieClip (LinkageSWF.SHOP, "PurchaseItemCell");
		}

		public override Rect GetRect ()
		{
			return CELL_RECT;
		}

		/// <summary>
		/// The name text is checked for null, but both time texts are handed straight to TTFCache,
		/// so they are expected to exist. The thumbnail and notification icon are torn down before
		/// the base teardown.
		/// </summary>
		public override void Destroy ()
		{
			if (this.mName_txt != null) {
				this.mName_txt.Destroy ();
			}
			TTFCache.Cache (this.mToTime_txt);
			TTFCache.Cache (this.mRestTime_txt);
			this.RemoveThumbnail ();
			this.RemoveNotificationIcon ();
			base.Destroy ();
		}
		
		/// <summary>
		/// Order matters here. SetPricePosition must run before the strike-through width is
		/// computed, because it sets the price's x and Size. Also, UpdateBase and UpdateThumbnail
		/// rely on Item already being set.
		/// </summary>
		public void Update (IShopItem newItem, bool purchasable = true)
		{
			this.Item = newItem;

			this.UpdateBase ();

			// A RemainCount of -1 means the item has no purchase limit, so both the count label
			// and its number are hidden.
			if (this.Item.RemainCount != -1) {
				this.mTradableCount_mc.visible = true;
				this.mPurchasableCount_txt.visible = true;
				this.mPurchasableCount_txt.Num = this.Item.RemainCount;
			} else {
				this.mPurchasableCount_txt.visible = false;
				this.mTradableCount_mc.visible = false;
			}
			this.mPrice_txt.Num = this.Item.Price;

			SetPricePosition (this.mPrice_txt, this.Item.IsSaleState);

			if (this.Item.IsSaleState) {
				this.mSalePrice_txt.Num = this.Item.CurrentPrice;
				// The strike-through is the price width plus twice the gap between their x
				// positions. With the line at 310, the sale price at 320 and a price 100 wide, the
				// line is 100 + 10 * 2 = 120 wide.
				this.mPriceLineThrough_mc.width = this.mPrice_txt.width;
				this.mPriceLineThrough_mc.width += Mathf.Abs (this.mPriceLineThrough_mc.x - this.mPrice_txt.x) * 2f;
			}
			this.mSaleIcon_mc.visible = this.Item.IsSaleState;
			this.mSalePrice_txt.visible = this.Item.IsSaleState;
			this.mPriceLineThrough_mc.visible = this.Item.IsSaleState;

			this.mName_txt.Text = this.Item.Name;
			this.UpdateNameIcon();

			this.UpdateThumbnail ();

			this.UpdateNeedClassId ();

			this.UpdateNotificationIcon ();

			// The first text is a duration label built from the item's end time. The second is the
			// time left, counted from the API clock's current time to that same end time.
			this.mToTime_txt.text = DateTimeUtils.CreateDurationText (Item.CurrentToTime, "購入可能期間");
			this.mRestTime_txt.text = DateTimeUtils.RestTime (APIClock.Instance.Now, Item.CurrentToTime, false);
			// The purchasable flag only enables or disables the button. All other fields are shown
			// either way.
			this.mPurchaseButton.Enabled = purchasable;
		}

		#region 子Object操作

		private void AddChildren ()
		{
			this.AddAsset (ShopItemCell.CreateAsset ());

			// The base clip is stopped here. UpdateBase later picks its frame from the item kind.
			this.mBase_mc = this.mAsset_mc.AsMovieClip ("base_mc");
			this.mBase_mc.stop ();

			this.AddName ();
			this.AddPrice ();

			this.AddEvoItemRarity ();

			this.AddTimeTexts();

			// 購入可能枚数
			this.AddRemainCount();

			// 購入ボタン
			this.InitPurchaseButton();

			// セール
			this.AddSaleIcon ();
			this.AddSaleLineThrough ();
			this.AddSalePrice ();

			this.AddShopTypeIcon ();
		}

		private void AddName ()
		{
			// The name text is given the full cell width at a fixed height of 36.
			this.mName_txt = new CellNameText (this.width, 36);
			this.mName_txt.x = 295f;
			this.mName_txt.y = 34f;
			((DisplayObjectContainer)this.mAsset_mc).addChild ((DisplayObject)this.mName_txt);
		}

		private void AddPrice ()
		{
			// The number style follows the currency of the shop. Shop types not listed here keep
			// UNKNOWN.
			NumberStyle style = NumberStyle.UNKNOWN;
			switch (this.mShopType) {
			case ShopType.BATTLE_COIN:
				style = NumberStyle.BATTLE_COIN100;
				break;
			case ShopType.REVERSE_COIN:
				style = NumberStyle.EMERALD100;
				break;
			case ShopType.EVENT_COIN:
				style = NumberStyle.WHITEPURPLE100;
				break;
			default:
				break;
			}
			this.mPrice_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT, 1f);
			SetPricePosition (this.mPrice_txt, false);

			((DisplayObjectContainer)this.mAsset_mc).addChild((DisplayObject)this.mPrice_txt);
		}

		/// <summary>
		/// Evolution items and coins use frame 1. A card uses frame Tribe + 1 because frames start
		/// at 1, so tribe value 0 maps to frame 1. The rarity stars are right-aligned 50 units in
		/// from the base's right edge. If the item matches no kind, the frame and stars keep their
		/// previous state.
		/// </summary>
		private	void UpdateBase()
		{
			if(this.EvoItem != null) {
				this.mRarity_mc.visible = true;
				this.mRarity_mc.Update (this.EvoItem.Rarity);
				this.mRarity_mc.x = this.mBase_mc.width - this.mRarity_mc.width - 50;
				this.mBase_mc.gotoAndStop(1);
			} else if(this.Card != null) {
				this.mRarity_mc.visible = false;
				this.mBase_mc.gotoAndStop((int)this.Card.Card.Tribe + 1);
			} else if(this.CoinItem != null) {
				this.mBase_mc.gotoAndStop(1);
				this.mRarity_mc.visible = false;
			}
		}

		/// <summary>
		/// If the item matches none of the three kinds, the previous thumbnail stays in place and
		/// is only moved again.
		/// </summary>
		private void UpdateThumbnail() {
			if (this.EvoItem != null) {
				AddEvoItemThumbnail ();
			} else if (this.Card != null) {
				AddCardThumbnail ();
			} else if(this.CoinItem != null) {
				AddCoinThumbnail ();
			}

			if (this.mThumb_mc == null) {return;}
			this.mThumb_mc.x = 45f;
			this.mThumb_mc.y = 10f;
		}

		/// <summary>
		/// A coin thumbnail is always removed and rebuilt, because the coin subtype can change. An
		/// unknown item type returns after the removal and leaves the cell with no thumbnail.
		/// </summary>
		private void AddCoinThumbnail() {

			Thumbnail thumbnail = null;
			RemoveThumbnail ();

			switch (this.Item.GetItemType ()) {
			case ShopItemType.REVERSE_COIN:
				thumbnail = new ReverseCoinThumbnail ();
				thumbnail.UpdateAmount (this.CoinItem.Amount, true);
				break;
			case ShopItemType.GOLD:
				thumbnail = new GoldThumbnail ();
				break;
			case ShopItemType.BATTLE_COIN:
				thumbnail = new BattleCoinThumbnail ();
				break;
			default:
				return;
			}
			thumbnail.UpdateAmount (this.CoinItem.Amount, true);
			this.mThumb_mc = thumbnail;
			this.mAsset_mc.addChild (this.mThumb_mc);
		}

		/// <summary>
		/// An existing evolution thumbnail is reused and only refreshed. Any other kind of
		/// thumbnail is destroyed and replaced.
		/// </summary>
		private void AddEvoItemThumbnail ()
		{
			var thumbnail = this.mThumb_mc as EvolutionItemThumbnail;
			if (thumbnail == null) {
				RemoveThumbnail ();
				thumbnail = new EvolutionItemThumbnail (false);
				this.mThumb_mc = thumbnail;
				((DisplayObjectContainer)this.mAsset_mc).addChild ((DisplayObject)this.mThumb_mc);
			}

			thumbnail.Update (this.EvoItem, false);
		}

		private void AddCardThumbnail ()
		{
			var thumbnail = this.mThumb_mc as CardThumbnail;
			if (thumbnail == null) {
                RemoveThumbnail();
				// The callback is checked when the tap happens, not at creation. It receives this
				// cell rather than the thumbnail that sent the tap.
				thumbnail = CardThumbnail.Create (sender => {
					if (this.mCardThumbnailCallback != null) {
						this.mCardThumbnailCallback(this);
					}
				}, false, false);
				this.mThumb_mc = thumbnail;
				((DisplayObjectContainer)this.mAsset_mc).addChild ((DisplayObject)this.mThumb_mc);
			}

			thumbnail.Update (this.Card.Card, CardSort.GETTIME, 0f);
		}

		/// <summary>
		/// The thumbnail is destroyed and detached, and the field is cleared so the next Add call
		/// builds a new one.
		/// </summary>
		private void RemoveThumbnail ()
		{
			if (this.mThumb_mc != null) {
				this.mThumb_mc.Destroy ();
				this.mAsset_mc.removeChild (this.mThumb_mc);
				this.mThumb_mc = null;
			}
		}

		private void AddTimeTexts ()
		{
			this.mToTime_txt = this.CreateMessageText (ReversidText.COLOR_BROWN_ULTRA_LIGHT);
			this.mAsset_mc.addChild (this.mToTime_txt);

			this.mRestTime_txt = this.CreateRestTimeText ();
			this.mAsset_mc.addChild (this.mRestTime_txt);

			// Both time texts share one row at y 213.
			this.mToTime_txt.y = this.mRestTime_txt.y = 213f;
		}

		private void AddEvoItemRarity ()
		{
			this.mRarity_mc = new RarityStarView (RarityStarStyle.PLAIN);
			this.mAsset_mc.addChild(mRarity_mc);
			mRarity_mc.y = 38f;
		}

		/// <summary>
		/// The name icon is rebuilt on every update and forced to a 45 by 45 square. A coin item of
		/// an unknown type, or an item of no known kind, ends with no icon.
		/// </summary>
		private void UpdateNameIcon ()
		{
			RemoveNameIcon ();
			
			if (this.EvoItem != null) {
				mNameIcon_mc = IconFactory.EvoItem (this.EvoItem.Type, 45f);
			} else if (this.Card != null) {
				mNameIcon_mc = IconFactory.Tribe (this.Card.Card.Tribe, 45f);
			} else if (this.CoinItem != null) {
				switch (this.Item.GetItemType ()) {
				case ShopItemType.GOLD:
					mNameIcon_mc = IconFactory.Gold();
					break;
				case ShopItemType.BATTLE_COIN:
					mNameIcon_mc = IconFactory.BattleCoin_Square ();
					break;
				case ShopItemType.REVERSE_COIN:
					mNameIcon_mc = IconFactory.ReverseCoin_Square ();
					break;
				default:
					return;
				}
			}

			if (this.mNameIcon_mc == null) {
				return;
			}

			((DisplayObject)this.mNameIcon_mc).width = ((DisplayObject)this.mNameIcon_mc).height = 45f;
			this.mAsset_mc.addChild (this.mNameIcon_mc);
			((DisplayObject)this.mNameIcon_mc).x = 244f;
			((DisplayObject)this.mNameIcon_mc).y = 28f;
		}

		private void RemoveNameIcon ()
		{
			if (this.mNameIcon_mc != null) {
				this.mAsset_mc.removeChild (this.mNameIcon_mc);
				this.mNameIcon_mc = null;
			}
		}

		/// <summary>
		/// The label is right-aligned to the asset and sits 67 units below the asset's bottom edge.
		/// The count number is a child of the label, so it moves with the label.
		/// </summary>
		private void AddRemainCount()
		{
			this.mTradableCount_mc = LinkageSWF.CreateMovieClip (LinkageSWF.SHOP, "TradableCountLabel");
			this.mTradableCount_mc.x = this.mAsset_mc.width - this.mTradableCount_mc.width;
			this.mTradableCount_mc.y = this.mAsset_mc.height - this.mTradableCount_mc.height + 67f;

			this.mPurchasableCount_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100, Align.RIGHT);
			this.mPurchasableCount_txt.Size = 46f;
			this.mPurchasableCount_txt.x = 159f;
			this.mPurchasableCount_txt.y = 35f;
			this.mTradableCount_mc.addChild(mPurchasableCount_txt);

			this.mAsset_mc.addChild(this.mTradableCount_mc);
		}

		private void InitPurchaseButton()
		{
			MovieClip obj = this.mAsset_mc.AsMovieClip("purchase_btn");
            // A press on the button goes to SelectPositive on the base cell.
            this.mPurchaseButton = new UIShiftDownButton(obj, (sender) => {
                this.SelectPositive();
            });
		}

		private void AddSaleIcon ()
		{
			this.mSaleIcon_mc = LinkageSWF.CreateMovieClip (LinkageSWF.COMMON_ICON, "Icon_Sale");
			this.mSaleIcon_mc.x = 816f;
			this.mSaleIcon_mc.y = 70f;
			this.mAsset_mc.addChild (this.mSaleIcon_mc);
			this.mSaleIcon_mc.visible = false;
			this.mSaleIcon_mc.mouseEnabled = false;
		}

		private void AddSaleLineThrough ()
		{
			this.mPriceLineThrough_mc = LinkageSWF.CreateMovieClip (LinkageSWF.COMMON_ICON, "Icon_LineThrough");
			this.mPriceLineThrough_mc.x = 310f;
			this.mPriceLineThrough_mc.y = 145f;
			this.mPriceLineThrough_mc.height = 7f;
			this.mAsset_mc.addChild (this.mPriceLineThrough_mc);
			this.mPriceLineThrough_mc.visible = false;
			this.mPriceLineThrough_mc.mouseEnabled = false;
		}

		private void AddSalePrice ()
		{
			this.mSalePrice_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.PINK100, Align.RIGHT);
			this.mSalePrice_txt.Size = 60f;
			this.mSalePrice_txt.x = 675f;
			this.mSalePrice_txt.y = 118f;
			this.mAsset_mc.addChild (this.mSalePrice_txt);
			this.mSalePrice_txt.visible = false;
		}

		/// <summary>
		/// Arrange runs right after the alignment change and before the position and size are set.
		/// A sale price is left-aligned, smaller, and placed higher so the sale price can sit in
		/// the normal spot on the right.
		/// </summary>
		private void SetPricePosition (BitmapFontDisplay price, bool isSale)
		{
			if (isSale) {
				price.Align = Align.LEFT;
				price.Arrange ();
				price.x = 320;
				price.y = 124;
				price.Size = 50;
			} else {
				price.Align = Align.RIGHT;
				price.Arrange ();
				price.x = 675;
				price.y = 118;
				price.Size = 60;
			}
		}

		private void AddShopTypeIcon ()
		{
			// The icon depends only on the shop type, so it is built at most once per cell.
			if (this.mShopTypeIcon_mc != null) {return;}
			
			switch (mShopType) {
			case ShopType.REVERSE_COIN:
				mShopTypeIcon_mc = IconFactory.ReverseCoin_S (55f);
				break;
			case ShopType.BATTLE_COIN:
				mShopTypeIcon_mc = IconFactory.BattleCoin_Circle ();
				break;
			case ShopType.EVENT_COIN:
				mShopTypeIcon_mc = IconFactory.EventCoin(this.mTargetEventCoinId, 70f, 0, -5);
				break;
			default:
				break;
			}
			if (this.mShopTypeIcon_mc == null) {return;}

			this.mAsset_mc.addChild (this.mShopTypeIcon_mc);
			this.mShopTypeIcon_mc.x = 253f;
			this.mShopTypeIcon_mc.y = 116f;

		}

		/// <summary>
		/// The balloon is created on demand and removed when the item has no class restriction, so
		/// it never carries over from an earlier item.
		/// </summary>
		private void UpdateNeedClassId () {
			if (this.Item.ExistClassRestricted) {
				this.AddClassLimit ();
			} else {
				this.RemoveClassLimit ();
			}
		}

		private void AddClassLimit () {

			if (this.mClassLimit_mc == null) {
				this.mClassLimit_mc = new ShopItemCellClassLimit ();
				this.mClassLimit_mc.x = 0;
				// The balloon shares the vertical position of the remaining-count label, at the
				// cell's left edge.
				this.mClassLimit_mc.y = this.mTradableCount_mc.y;
				this.mAsset_mc.addChild (this.mClassLimit_mc);
			}

			// The required class is read through the card view of the item.
			this.mClassLimit_mc.Update (this.Card.NeedClassId);
		}

		private void RemoveClassLimit () {
			if (this.mClassLimit_mc != null) {
				this.mAsset_mc.removeChild (this.mClassLimit_mc);
				this.mClassLimit_mc.Destroy ();
				this.mClassLimit_mc = null;
			}
		}

		/// <summary>
		/// The badge sits at the top-left corner, 15 units above the asset.
		/// </summary>
		private void AddNotificationIcon () {
			this.mNotificationIconView = new NotificationIconView();
			this.mAsset_mc.addChild (this.mNotificationIconView);
			this.mNotificationIconView.x = 0;
			this.mNotificationIconView.y = -15;
		}

		private void RemoveNotificationIcon () {
			if (this.mNotificationIconView == null) {
				return;
			}
			this.mNotificationIconView.Destroy ();
			this.mNotificationIconView = null;
		}

		/// <summary>
		/// The badge is created on the first update and then reused. Only its enabled state changes
		/// per item.
		/// </summary>
		private void UpdateNotificationIcon() {
			if (this.mNotificationIconView == null) {
				this.AddNotificationIcon ();
			}

			this.mNotificationIconView.Update(this.Item.NotificationEnabled);
		}
		#endregion
	}

	/// <summary>
	/// This is a balloon asset holding a class icon scaled to a fixed width. It is shown on shop
	/// cells for class-restricted items.
	/// </summary>
	public class ShopItemCellClassLimit : AppDisplayObjectContainer
	{
		private MovieClip mFrame_mc;
		private ClassMatchIconView mIcon_mc;

		public ShopItemCellClassLimit ()
		{
			this.AddChildren ();
		}

		public override void Destroy ()
		{
			// Only the icon needs its own teardown before the base container is destroyed.
			this.mIcon_mc.Destroy ();
			base.Destroy ();
		}

		public void Update (ClassMatchId classId)
		{
			// The icon width is fixed at 90, and scaleY is copied from scaleX to keep the icon's
			// proportions.
			mIcon_mc.Show (classId, null);
			this.mIcon_mc.width = 90f;
			this.mIcon_mc.scaleY = this.mIcon_mc.scaleX;
		}

		private void AddChildren ()
		{
			AddAsset (LinkageSWF.CreateMovieClip (LinkageSWF.SHOP, "ClassLimitBalloon"));

			// The icon starts with an UNKNOWN class until Update supplies the real one.
			this.mIcon_mc = ClassMatchIconView.Create (ClassMatchId.UNKNOWN, null);
			this.mIcon_mc.x = 30f;
			this.mIcon_mc.y = 32f;
			this.mAsset_mc.addChild (this.mIcon_mc);
		}

	}
}
