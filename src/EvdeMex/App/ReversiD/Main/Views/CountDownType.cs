/*
 * Picks a countdown style. The values start at 1, so a zero value matches neither member.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	public enum CountDownType
	{
		NORMAL = 1, // ノーマルのカウントダウン
		YELLOW = 2, // 黄色いカウントダウン
	}
}
