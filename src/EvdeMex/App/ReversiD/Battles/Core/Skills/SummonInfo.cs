using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// 召喚情報
    /// One summon of a traversal: the skill that summoned and where it stood, the card that came
    /// and the cell it came to, and the skill made from the summoned card's primary skill.
    /// </summary>
    public class SummonInfo
    {
        public SummonInfo(ISkill summonerSkill, IBattleCard summoned, ICell targetCell)
        {
            SummonerSkill = summonerSkill;
            SummonerLocation = summonerSkill == null ? null : summonerSkill.Location;
            Summoned = summoned;
            TargetCell = targetCell;
        }

        public ISkill SummonerSkill { get; private set; }
        public ILocation SummonerLocation { get; private set; }
        public IBattleCard Summoned { get; private set; }
        public ICell TargetCell { get; private set; }
        public ISkill CreatedSkill_Primary { get; set; }
    }

    /// <summary>
    /// 召喚キャッシュ
    /// A card that summons and the card it summons. Each summon makes a new copy of the summoned
    /// card, with its own uqid, so that its skills are its own.
    /// </summary>
    public class SummonCache
    {
        private int _count;

        public SummonCache(IBattleCard summoner, IBattleCard summoned)
        {
            Summoner = summoner;
            Summoned = summoned;
        }

        public IBattleCard Summoner { get; private set; }
        public IBattleCard Summoned { get; private set; }

        public SummonInfo CreateSummonInfo(ICell cell, ISkill summonerSkill)
        {
            _count++;
            var card = Summoned.CloneWithNewUqid(Summoned.UqId + "_summoned_" + (summonerSkill == null ? string.Empty : summonerSkill.UqId) + "_" + _count);
            return new SummonInfo(summonerSkill, card, cell);
        }
    }
}
