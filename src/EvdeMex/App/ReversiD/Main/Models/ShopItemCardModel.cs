/*
 * Builds a card shop item from one JSON node: shared shop fields first, then the card itself, then
 * the class requirements for buying it.
 */
using SimpleJSON;


using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

using Parse = EvdeMex.App.ReversiD.Common.Models.AppModel;


namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ShopItemCardModel : AbstractShopItemModel, IShopItemCard
	{
		public ShopItemCardModel(JSONNode node)
		{
			Parse (node);
		}
		
		/** auto property反映済み */
		public ImmutableCardModel Card { get; private set; }
		
		// 継承と上書き
		public override ShopItemType GetItemType()
		{
			return ShopItemType.CARD;
		}
		
		protected virtual void Parse(JSONNode node)
		{
			/* >>  INTERFACE.json > info の下 */
			ParseShopItem (node);
			Card = new ImmutableCardModel (node);
			// Replaces whatever name ParseShopItem set with Card.Name_JP.
			Name = Card.Name_JP;
			NeedClassPoint = AppModel.ParseJSONValue<int>(node, "need_class_point", 0);
			// Missing values fall back to 0, UNKNOWN and null respectively.
			NeedClassId = AppModel.ParseEnum(node, "need_class_id", ClassMatchId.UNKNOWN);
			NeedClassName = AppModel.ParseJSONValue<string>(node, "need_class_name", null);
		}
	}
}
