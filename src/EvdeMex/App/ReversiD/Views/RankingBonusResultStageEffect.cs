using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// Result-screen breakdown for ranking class matches: only the win/loss points and the total;
    /// the streak, first-loss and opponent-rank rows of the layout are hidden.
    /// </summary>
    public class RankingBonusResultStageEffect : ClassMatchBonusResultStageEffect
    {
        public RankingBonusResultStageEffect(BattleResult result) : base(result)
        {
        }

        public override DetailView BuildResult(BattleResult result)
        {
            Build(result);

            Asset.getChildByName<MovieClip>("diffBonus").visible = false;
            Asset.getChildByName<MovieClip>("opponentLabel").visible = false;
            Asset.getChildByName<MovieClip>("continuousWinBonus").visible = false;
            Asset.getChildByName<MovieClip>("streakChara").visible = false;
            var getPointLabel = Asset.getChildByName<MovieClip>("getPointLabel");
            getPointLabel.y -= 140;
            var underbar = Asset.getChildByName<MovieClip>("underbar");
            underbar.y -= 140;

            CreateWinBonusContainer();
            CreateTotalBonusContainer();

            return detailView;
        }
    }
}
