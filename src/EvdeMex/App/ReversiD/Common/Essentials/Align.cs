namespace EvdeMex.App.ReversiD.Common.Essentials
{
	/// <summary>
	/// 水平方向の定義
	/// </summary>
	public enum Align
	{
		LEFT,
		CENTER,
		RIGHT
	}
}
