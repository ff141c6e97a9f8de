namespace EvdeMex.App.ReversiD.Common.Essentials
{
	/// <summary>
	/// 垂直方向の定義
	/// </summary>
	public enum VAlign
	{
		/// <summary>
		/// TOP is the first member, so a default value is top.
		/// </summary>
		TOP,
		MIDDLE,
		BOTTOM
	}
}
