/*
 * Carries what a PvP battle needs before it starts, with one class per mode. Each mode's
 * constructor fills only the properties that mode uses, and every other property stays null.
 * Battle-area modes copy the bonus list from their area, while class match receives it as an
 * argument.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// Setters are protected so that only the mode classes fill them; there is no shared parsing.
    /// </summary>
    public abstract class AbstractPvPReadyInfoModel : IPvPReadyInfoModel
    {
        protected AbstractPvPReadyInfoModel()
        { }

        public BattleAreaModel TargetBattleArea
        {
            get;
            protected set;
        }

        public ImmutableBonusListModel BonusList
        {
            get;
            protected set;
        }

        public IElementCorrection ElementCorrection
        {
            get;
            protected set;
        }

        public string TargetSeason
        {
            get;
            protected set;
        }

        public string TargetDate
        {
            get;
            protected set;
        }

        public string BoardId
        {
            get;
            protected set;
        }

        public BWMatchTeam BWMatchTeam
        {
            get;
            protected set;
        }

        public string PvPGroup
        {
            get;
            protected set;
        }

        public List<string> BoardIdList
        {
            get;
            protected set;
        }
    }

    /// <summary>
    /// 通常対戦
    /// </summary>
    public class PvPReadyInfoModel : AbstractPvPReadyInfoModel
    {
        public PvPReadyInfoModel()
        { }
    }

    /// <summary>
    /// フレンドポイント獲得近くランダム
    /// </summary>
    public class PvPFriendNearReadyInfoModel : AbstractPvPReadyInfoModel
    {
        /// <summary>
        /// Only PvPGroup is set; the area, bonuses and board data stay null.
        /// </summary>
        public PvPFriendNearReadyInfoModel(string pvpGroup)
        {
            PvPGroup = pvpGroup;
        }
    }

    /// <summary>
    /// 闘技場
    /// </summary>
    public class ColosseumReadyInfoModel : AbstractPvPReadyInfoModel
    {
        /// <summary>
        /// battleArea must not be null, since its bonus list is read right away. The same holds for
        /// the cup, BW match and custom battle constructors.
        /// </summary>
        public ColosseumReadyInfoModel(BattleAreaModel battleArea)
        {
            TargetBattleArea = battleArea;
            BonusList = TargetBattleArea.BonusList;
        }
    }

    /// <summary>
    /// 戦王祭
    /// </summary>
    public class CupReadyInfoModel : AbstractPvPReadyInfoModel
    {
        public CupReadyInfoModel(BattleAreaModel battleArea)
        {
            TargetBattleArea = battleArea;
            BonusList = TargetBattleArea.BonusList;
        }
    }

    /// <summary>
    /// クラス戦
    /// </summary>
    public class ClassMatchReadyInfoModel : AbstractPvPReadyInfoModel
    {
        /// <summary>
        /// Takes the season, element correction, date and board ID from the class match info. The
        /// season is reached through Status.SeasonReport, so each of those must be present. BoardId
        /// is stored as text.
        /// </summary>
        public ClassMatchReadyInfoModel(ImmutableClassMatchInfoModel info, ImmutableBonusListModel activeBonus)
        {
            TargetSeason = info.Status.SeasonReport.Season;
            ElementCorrection = info.ElementCorrection;
            TargetDate = info.Date;
            BoardId = info.BoardId.ToString();
            BonusList = activeBonus;
        }
    }

    /// <summary>
    /// 師弟戦
    /// </summary>
    public class BWMatchReadyInfoModel : AbstractPvPReadyInfoModel
    {
        /// <summary>
        /// The only mode that sets BWMatchTeam.
        /// </summary>
        public BWMatchReadyInfoModel(BWMatchTeam team, BattleAreaModel battleArea)
        {
            BWMatchTeam = team;
            TargetBattleArea = battleArea;
            BonusList = TargetBattleArea.BonusList;
        }
    }

    /// <summary>
    /// カスタム対戦
    /// </summary>
    public class CustomBattleReadyInfoModel : AbstractPvPReadyInfoModel
    {
        /// <summary>
        /// The custom area is stored as the general TargetBattleArea and also supplies BoardIdList,
        /// which no other mode sets.
        /// </summary>
        public CustomBattleReadyInfoModel(CustomBattleAreaModel battleArea)
        {
            TargetBattleArea = battleArea;
            BonusList = TargetBattleArea.BonusList;
            BoardIdList = battleArea.BoardIdList;
        }
    }
}
