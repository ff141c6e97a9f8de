namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public enum SkillDisplayType
	{
		/// <summary>
		/// ダメージー自勢力
		/// </summary>
		DMG_COUNT_SELF,

		/// <summary>
		/// ダメージー他勢力
		/// </summary>
		DMG_COUNT_ENEMY,

		/// <summary>
		/// ダメージーCountドレイン
		/// </summary>
		DMG_COUNT_BOTH,

		/// <summary>
		/// ダメージーFlip
		/// </summary>
		DMG_FLIP,

		/// <summary>
		/// Heal kinds mirror the damage kinds: own side, enemy side, both, flip.
		/// </summary>
		HEAL_COUNT_SELF,
		HEAL_COUNT_ENEMY,
		HEAL_COUNT_BOTH,
		HEAL_FLIP,

		PROTECTION_PIECE,

		/// <summary>
		/// 吸収
		/// 数値を伴わない
		/// </summary>
		DRAIN,

		/// <summary>
		/// NO_VALUE shows no number, SINGLE shows one value.
		/// </summary>
		NO_VALUE,
		SINGLE,

		/// <summary>
		/// BACKSTAGE_NO_VALUE is the backstage display without a number.
		/// </summary>
		BACKSTAGE,
		BACKSTAGE_NO_VALUE,
		COUNTER_ATK,
		COUNTER_SKILLDMG,
		NO_SKILL,
		UNKNOWN,
		// The names the views and presentations use as well.
		COUNTER_BOTH,
	}
}
