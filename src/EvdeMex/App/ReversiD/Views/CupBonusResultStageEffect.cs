/*
 * Builds the cup-battle result panel on top of BonusResultStageEffect. BuildResult runs the base
 * Build, then adds the win/lose, streak, opponent-rank and total rows to detailView in that order
 * and returns it. Each row is a container that starts at alpha 0 and holds a right-aligned number
 * from BuildRank at a fixed position. ShowDiffContainer later fades the opponent-rank row in while
 * UpdatePoint sets its number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views
{
    public class CupBonusResultStageEffect : BonusResultStageEffect
    {
        /// <summary>
        /// These are kept as fields so ShowDiffContainer can animate the opponent-rank row after
        /// BuildResult has built it.
        /// </summary>
        protected BitmapFontDisplay rankDiffNumberDisplay;
        protected DisplayObjectContainer rankDiffContainer;

        public CupBonusResultStageEffect(BattleResult result) : base(result)
        {
        }

        public DetailView BuildResult(BattleResult result)
        {
            Build(result);

            CreateWinBonusContainer();
            CreateContinuousWinBonusContainer();
            CreateDiffBonusContainer();
            CreateTotalBonusContainer();

            return detailView;
        }

        /// <summary>
        /// カップ対戦用勝ち負けポイント
        /// </summary>
        protected virtual void CreateWinBonusContainer()
        {
            winContainer = new DisplayObjectContainer();
            winContainer.alpha = 0;
            // ポイント
            var container = BuildRank(out winBonusNumberDisplay, Align.RIGHT, 0.6f, 1f);
            winContainer.addChild(container);
            container.x = 320;
            container.y = 20;

            // キャラクター勝ち、負け
            var resultChar = Asset.getChildByName<MovieClip>("resultChar");
            // Frame 1 is used for WIN and frame 2 for any other BattleResult. The asset clip is
            // moved into this row.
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
            // ポイント
            var container = BuildRank(out continuousWinBonusNumberDisplay, Align.RIGHT, 0.6f, 1f);
            continuousWinContainer.addChild(container);
            container.x = 320;
            container.y = 160;

            var continuousWinChar = Asset.getChildByName<MovieClip>("streakChara");
            // The streak display is filled only when the asset has a streakChara clip. The row and
            // its point number are added either way.
            if (continuousWinChar != null)
            {
                ContinuousWin(MainBattleBridge.ContinuousWinCount(), continuousWinContainer, continuousWinChar, 0.5f, 1f);
            }
            detailView.addChild(continuousWinContainer);
        }

        /// <summary>
        /// Uses a larger number scale (0.8) and sits at (300, 500).
        /// </summary>
        protected void CreateTotalBonusContainer()
        {
            totalBonusContainer = new DisplayObjectContainer();
            totalBonusContainer.alpha = 0;
            var container = BuildRank(out totalBonusNumberDisplay, Align.RIGHT, 0.8f, 1f);
            totalBonusContainer.addChild(container);
            container.x = 300;
            container.y = 500;
            detailView.addChild(totalBonusContainer);
        }

        /// <summary>
        /// Moves the asset's opponentLabel into this row, puts the rank-difference number at (320,
        /// 300) and puts the opponent's ranking text at y 339.
        /// </summary>
        protected void CreateDiffBonusContainer()
        {
            // ランクの差分
            rankDiffContainer = new DisplayObjectContainer();
            rankDiffContainer.alpha = 0;

            // 対戦相手からの
            var opponentLabel = Asset.getChildByName<MovieClip>("opponentLabel");
            rankDiffContainer.addChild(opponentLabel);

            var diffContainer = BuildRank(out rankDiffNumberDisplay, Align.RIGHT, 0.6f, 1f);
            diffContainer.x = 320;
            diffContainer.y = 300;
            rankDiffContainer.addChild(diffContainer);

            var opponentRankBonus = OpponentRankBonus(MainBattleBridge.OpponentRanking(), Align.RIGHT, 0.5f, 1f);
            rankDiffContainer.addChild(opponentRankBonus);
            opponentRankBonus.y = 339;
            detailView.addChild(rankDiffContainer);
        }

        /// <summary>
        /// Fades the row in over 0.3 s with easeOutBack while UpdatePoint runs on its number at the
        /// same time. The caller must run the returned routine.
        /// </summary>
        public IEnumerator ShowDiffContainer(int bonus)
        {
            return Routine2.Parallel(
                Tween
                    .Create(0, 1, 0.3f, 0, Easing.easeOutBack)
                    .OnStart(() => { rankDiffContainer.visible = true; })
                    .OnUpdate(v => { rankDiffContainer.alpha = v; })
                    .ToRoutine(),
                UpdatePoint(rankDiffNumberDisplay, bonus)
            );
        }

        /// <summary>
        /// Shows "-" for a ranking of 0, otherwise the number, followed by a "ranking" label made
        /// from the lowercased enum name. x starts at -160 and adds 30 per digit; if GetDigit
        /// returns 3 for 125, x is -70. letterSpace applies to the number only, since the label
        /// uses defaults.
        /// </summary>
        protected DisplayObject OpponentRankBonus(int value,
            Align align = Align.LEFT,
            float scale = 1,
            float letterSpace = 1)
        {
            var container = BitmapFontDisplay.Create(
                LinkageSWF.MAIN_NUMBERS,
                NumberStyle.ORANGE100i,
                align,
                letterSpace
            );
            container.String = value == 0 ? "-" : value.ToString();

            var label = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.ORANGE100i, Align.LEFT);
            label.String = NumberDisplayLabel.RANKING.ToString().ToLowerInvariant();

            container.AddLabel(label);
            label.x = 10;
            label.y = label.y + 2;

            container.scaleX = container.scaleY = scale;

            var numofDigit = MathUtils.GetDigit(value);
            container.x = -160 + numofDigit * 30;

            return container;
        }
    }
}
