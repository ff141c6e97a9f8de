using System.Collections.Generic;
using EvdeMex.App.ReversiD.Chat;

namespace EvdeMex.App.ReversiD.Models
{
    /// <summary>
    /// The setting of one wave of a battle: the stage asset, the board, and the stamps the
    /// enemy deck brings for the NPC chat.
    /// </summary>
    public class BattleEnvVO
    {
        public string StageAssetId { get; set; }
        public string BoardId { get; set; }
        public List<EnemyStampVO> EnemyStampList { get; set; }

        public BattleEnvVO()
        {
            EnemyStampList = new List<EnemyStampVO>();
        }

        public BattleEnvVO(string stageAssetId, string boardId, List<EnemyStampVO> enemyStampList = null)
        {
            StageAssetId = stageAssetId;
            BoardId = boardId;
            EnemyStampList = enemyStampList ?? new List<EnemyStampVO>();
        }
    }
}
