/*
 * Lists the basic battle particle kinds, with NONE as the default value zero.
 */
namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public enum BattleBasicParticle
	{
		NONE,
		DMG,
		STAR,
		STAR2,
		FIREBALL_SUB,
		SMOKE,
		HPBAR_POISON, // 背景が紫になる
		HPBAR_HEAL,	// 背景が緑になる
	}
}
