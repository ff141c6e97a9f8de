namespace EvdeMex.App.ReversiD.Battles.Views
{
	public enum BattleEmbededResource
	{
		/// <summary>
		/// NONE, the default value, names no resource.
		/// </summary>
		NONE,
		AvoidFX,
		GameChara,
		GamePiece,
		CharaThumb,
		WorldScene,
		GameBoardView,
		GameBoardCellView,
		combined,
		block_base_mesh,
		block_corner_mesh,
		AreaBlock1,
		AreaBlock2,
		AreaBlock3,
		Aura_mini,
		Aura,
		PiecePopup,
		AvoidMark,
		effect_decrease,
		effect_increase,
		promotion_lose,
		/// <summary>
		/// The WithOwner form of a cell modifier shows which side owns the cell.
		/// </summary>
		Cell_Modify_CharaBUFF,
		Cell_Modify_GOD,
		Cell_Modify_DEMON,
		Cell_Modify_DRAGON,
		Cell_Modify_HEAL,
		Cell_Modify_DMG,
		Cell_Modify_SAVOID,
		Cell_Modify_QUESTION,
		Cell_Modify_EMPTY,
		/// <summary>
		/// No WithOwner form exists for QUESTION or EMPTY.
		/// </summary>
		Cell_Modify_CharaBUFF_WithOwner,
		Cell_Modify_GOD_WithOwner,
		Cell_Modify_DEMON_WithOwner,
		Cell_Modify_DRAGON_WithOwner,
		Cell_Modify_HEAL_WithOwner,
		Cell_Modify_DMG_WithOwner,
		Cell_Modify_SAVOID_WithOwner,
		Flash_CharaBUFF,
		Flash_GOD,
		Flash_DEMON,
		Flash_DRAGON,
		Flash_DmgA,
		Flash_DmgB,
		Flash_HEAL,
		Flash_SAVOID,
		TribeGod,
		TribeEvil,
		TribeDragon,
		question,
		void_mini,
		void_effect,
		PieceAtlas,
		puttableCell_slight,
		puttableCell,
		puttableCell_skill,
		puttableCell_combo,
		selectedCell,
		fbsub,
		FireBall,
		Dmg,
		Star,
		ComboLine,
		ComboLineFire,
		Clear,
		PieceStar,
		Smoke,
		Win
	}
}
