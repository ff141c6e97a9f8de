using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	public interface IPlaceCommand
	{
		bool HasCommand { get; }
		/// <summary>
		/// 操作指定の時間リソースを使い切っていたならtrue
		/// </summary>
		bool IsTimeout { get; set; }
		/// <summary>
		/// 操作情報くん
		/// </summary>
		/// <value>The place info.</value>
		JSONClass PlaceInfo { get; }
		int Col { get; }
		int Row { get; }
		string UqId { get; }

		/// <summary>
		/// Records a move by cell and card unique id; HasCommand tells whether one is held.
		/// </summary>
		void Place (int col, int row, string uqid);
	}
}
