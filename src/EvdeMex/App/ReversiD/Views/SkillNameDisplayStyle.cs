namespace EvdeMex.App.ReversiD.Views
{
	public enum SkillNameDisplayStyle
	{
		/// <summary>
		/// Context in which a skill name is displayed.
		/// </summary>
		CUTIN,  // 技カットイン
		BOARD,  // スキル名リスト表示（リスト背景が黒）
		LIST,   // スキル説明表示（リスト背景が白）
	}
}
