/*
 * Gives an area cell an end time and a banner identifier.
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
	// クエスト・ミッション以外のエリア情報
	public interface IOtherAreaCellInfo
	{
		double ToTime{ get; }
		string BannerId{ get; }
	}
}
