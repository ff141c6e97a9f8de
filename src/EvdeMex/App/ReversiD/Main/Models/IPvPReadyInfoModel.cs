/*
 * Exposes the battle area, bonus list and element correction documented below. Alongside them it
 * carries season, date, board and group strings, a BWMatchTeam value, and a list of board IDs that
 * sits next to the single BoardId.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// PvP対戦準備用データ
	/// </summary>
	public interface IPvPReadyInfoModel
	{
	    /// <summary>
	    /// 対戦用バトルエリア
	    /// </summary>
	    BattleAreaModel TargetBattleArea { get; }
		
	    /// <summary>
	    /// ボーナス・キャンペーン情報
	    /// </summary>
	    ImmutableBonusListModel BonusList { get; }

	    /// <summary>
	    /// 属性補正
	    /// </summary>
	    IElementCorrection ElementCorrection { get; }

	    string TargetSeason { get; }
	    string TargetDate { get; }

	    string BoardId { get; }

	    BWMatchTeam BWMatchTeam { get; }

	    string PvPGroup { get; }
	    List<string> BoardIdList { get; }
	}
}
