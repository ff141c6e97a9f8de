/// <summary>
/// 進化アイテムの種別
/// </summary>
public enum EvolutionItemType
{
	/// <summary>
	/// Starts at 1, so zero matches none of these kinds.
	/// </summary>
	MATERIAL = 1, //素材
	JEWEL = 2,    //宝石
	METAL = 3,    //金属
	CARD = 4,     //げぼく券
	OTHER = 5,    //その他
}
