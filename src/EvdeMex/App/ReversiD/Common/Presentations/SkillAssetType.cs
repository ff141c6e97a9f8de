namespace EvdeMex.App.ReversiD.Common.Presentations
{
	/// <summary>
	/// The kinds of asset a skill's preset names in the particle mapper.
	/// </summary>
	public enum SkillAssetType
	{
		INVOKE_EFFECT,
		ICON,
		STATUS_ICON,
		TEXT,
		BOARD_EFFECT
	}
}
