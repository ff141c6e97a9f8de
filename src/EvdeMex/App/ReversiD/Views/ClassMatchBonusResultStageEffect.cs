using System.Collections;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// Result-screen breakdown for class matches, on the cup layout: win/loss points, then the
    /// streak points on a win or the first-loss offset on a loss (they share one row), and the
    /// total. The opponent-rank row of the cup is hidden and the labels below it move up.
    /// </summary>
    public class ClassMatchBonusResultStageEffect : BonusResultStageEffect
    {
        protected BitmapFontDisplay firstLoseNumberDisplay;
        protected DisplayObjectContainer firstLoseContainer;

        public ClassMatchBonusResultStageEffect(BattleResult result) : base(result)
        {
        }

        /// <summary>
        /// Build runs first so detailView and Asset exist; the containers are then added in
        /// display order, the total last.
        /// </summary>
        public virtual DetailView BuildResult(BattleResult result)
        {
            Build(result);

            Asset.getChildByName<MovieClip>("diffBonus").visible = false;
            Asset.getChildByName<MovieClip>("opponentLabel").visible = false;
            var getPointLabel = Asset.getChildByName<MovieClip>("getPointLabel");
            getPointLabel.y -= 140;
            var underbar = Asset.getChildByName<MovieClip>("underbar");
            underbar.y -= 140;

            CreateWinBonusContainer();
            if (result == BattleResult.WIN)
            {
                CreateContinuousWinBonusContainer();
            }
            else
            {
                Asset.getChildByName<MovieClip>("streakChara").visible = false;
                CreateFirstLoseContainer();
            }
            CreateTotalBonusContainer();

            return detailView;
        }

        /// <summary>
        /// The first-loss offset row fades in while its points count up to the value given.
        /// </summary>
        public IEnumerator ShowFirstLoseContainer(int offset)
        {
            if (firstLoseContainer == null)
            {
                return Routine2.Empty();
            }
            return Routine2.Parallel(Tween.Create(0, 1, 0.3f, 0, Easing.easeOutBack)
                    .OnStart(() =>
                    {
                        firstLoseContainer.visible = true;
                    })
                    .OnUpdate((v) =>
                    {
                        firstLoseContainer.alpha = v;
                    }).ToRoutine(),
                    UpdatePoint(firstLoseNumberDisplay, offset));
        }

        /// <summary>
        /// 勝ち負けポイント
        /// </summary>
        protected void CreateWinBonusContainer()
        {
            winContainer = new DisplayObjectContainer();
            winContainer.alpha = 0;
            var container = BuildRank(out winBonusNumberDisplay, Align.RIGHT, 0.6f, 1f);
            winContainer.addChild(container);
            container.x = 320;
            container.y = 20;

            var resultChar = Asset.getChildByName<MovieClip>("resultChar");
            resultChar.gotoAndStop(Result == BattleResult.WIN ? 1 : 2);
            winContainer.addChild(resultChar);
            detailView.addChild(winContainer);
        }

        /// <summary>
        /// 連続勝利中ボーナスポイント
        /// </summary>
        protected void CreateContinuousWinBonusContainer()
        {
            continuousWinContainer = new DisplayObjectContainer();
            continuousWinContainer.alpha = 0;
            var container = BuildRank(out continuousWinBonusNumberDisplay, Align.RIGHT, 0.6f, 1f);
            continuousWinContainer.addChild(container);
            container.x = 320;
            container.y = 160;

            var continuousWinChar = Asset.getChildByName<MovieClip>("streakChara");
            if (continuousWinChar != null)
            {
                ContinuousWin(PvP.Instance.ClassMatchRegistProxy.ClassMatch.ClassMatchRegistAfter.ContinuousWinCount, continuousWinContainer, continuousWinChar, 0.5f, 1f);
            }
            detailView.addChild(continuousWinContainer);
        }

        /// <summary>
        /// 初回敗北のポイント補正
        /// </summary>
        protected void CreateFirstLoseContainer()
        {
            firstLoseContainer = new DisplayObjectContainer();
            firstLoseContainer.alpha = 0;
            var container = BuildRank(out firstLoseNumberDisplay, Align.RIGHT, 0.6f, 1f);
            firstLoseContainer.addChild(container);
            container.x = 320;
            container.y = 160;
            detailView.addChild(firstLoseContainer);
        }

        protected void CreateTotalBonusContainer()
        {
            totalBonusContainer = new DisplayObjectContainer();
            totalBonusContainer.alpha = 0;
            var container = BuildRank(out totalBonusNumberDisplay, Align.RIGHT, 0.8f, 1f);
            totalBonusContainer.addChild(container);
            container.x = 300;
            // 140 higher than the cup total, to match the shifted labels.
            container.y = 360;
            detailView.addChild(totalBonusContainer);
        }
    }
}
