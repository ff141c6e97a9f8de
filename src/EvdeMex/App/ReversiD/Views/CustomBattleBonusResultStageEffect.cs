/*
 * Builds the custom-battle result panel. After the base Build it hides the difference assets,
 * raises getPointLabel and underbar by 140, and adds the win/lose row, the streak row only on a
 * win, and the total row. The total sits at y 360, which is 140 above the cup layout's 500, the
 * same amount the labels move. Each row starts at alpha 0 and goes into detailView.
 */
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views
{
    public class CustomBattleBonusResultStageEffect : BonusResultStageEffect
    {
        public CustomBattleBonusResultStageEffect(BattleResult result) : base(result)
        {
        }

        public DetailView BuildResult(BattleResult result)
        {
            Build(result);

            // 勝ち、負けボーナス以外のものを削除
            Asset.getChildByName<MovieClip>("diffBonus").visible = false;
            Asset.getChildByName<MovieClip>("opponentLabel").visible = false;
            // Moves up by 140, the same amount by which the total row sits higher than in the cup
            // layout.
            var getPointLabel = Asset.getChildByName<MovieClip>("getPointLabel");
            getPointLabel.y -= 140;
            var underbar = Asset.getChildByName<MovieClip>("underbar");
            underbar.y -= 140;

            CreateWinBonusContainer();
            // For any result other than WIN, no streak row is built and the streak asset clips are
            // hidden instead.
            if (result == BattleResult.WIN)
            {
                CreateContinuousWinBonusContainer();
            }
            else
            {
                Asset.getChildByName<MovieClip>("continuousWinBonus").visible = false;
                Asset.getChildByName<MovieClip>("streakChara").visible = false;
            }
            CreateTotalBonusContainer();

            return detailView;
        }

        /// <summary>
        /// 勝ち負けポイント
        /// </summary>
        private void CreateWinBonusContainer()
        {
            winContainer = new DisplayObjectContainer();
            winContainer.alpha = 0;
            // ポイント
            var container = BuildRank(out winBonusNumberDisplay, Align.RIGHT, 0.6f, 1f);
            winContainer.addChild(container);
            container.x = 320;
            container.y = 20;

            // 勝ち、負けキャラクター
            var resultChar = Asset.getChildByName<MovieClip>("resultChar");
            // Frame 1 is used for WIN and frame 2 for any other result. The asset clip is moved
            // into this row.
            resultChar.gotoAndStop(Result == BattleResult.WIN ? 1 : 2);
            winContainer.addChild(resultChar);
            detailView.addChild(winContainer);
        }

        private void CreateContinuousWinBonusContainer()
        {
            continuousWinContainer = new DisplayObjectContainer();
            continuousWinContainer.alpha = 0;
            // ポイント
            var container = BuildRank(out continuousWinBonusNumberDisplay, Align.RIGHT, 0.6f, 1f);
            continuousWinContainer.addChild(container);
            container.x = 320;
            container.y = 160;

            var continuousWinChar = Asset.getChildByName<MovieClip>("streakChara");
            // The streak display is filled only when streakChara exists. The row is added
            // regardless.
            if (continuousWinChar != null)
            {
                ContinuousWin(MainBattleBridge.ContinuousWinCount(), continuousWinContainer, continuousWinChar, 0.5f, 1f);
            }
            detailView.addChild(continuousWinContainer);
        }

        /// <summary>
        /// Matches the cup layout's total row except that y is 360.
        /// </summary>
        private void CreateTotalBonusContainer()
        {
            totalBonusContainer = new DisplayObjectContainer();
            totalBonusContainer.alpha = 0;
            var container = BuildRank(out totalBonusNumberDisplay, Align.RIGHT, 0.8f, 1f);
            totalBonusContainer.addChild(container);
            container.x = 300;
            container.y = 360;
            detailView.addChild(totalBonusContainer);
        }
    }
}
