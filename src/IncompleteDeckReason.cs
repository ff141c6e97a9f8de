/// <summary>
/// OK is 0. Each other member names why the deck is incomplete.
/// </summary>
public enum IncompleteDeckReason
{
	OK,         //完成しております。
	EMPTY,      //デッキがまだ空です。
	SHORT_CARD, //リーダーを含む計16枚以上のカードで
	COST_OVER,  //総コスト30以下のデッキで
	RULE_VIOLATION, //タイルに同名カードを2枚置けません
	LEADER_CARD, //リーダーとして選択されたカードの中にリーダーカードが存在します
}
