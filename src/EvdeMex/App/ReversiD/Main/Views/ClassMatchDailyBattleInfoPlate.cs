/*
 * Builds the daily class-match info plate by wrapping three named clips inside the given asset
 * with child views: a board view for BoardId, an element-correction view and a deck cost limit
 * view. The constructor stores the asset and the match info before AddChildren, because each Add
 * method reads both. Destroy tears down the three children first, then removes all display
 * children and calls the base Destroy.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class ClassMatchDailyBattleInfoPlate : AppDisplayObjectContainer
    {
        private ImmutableClassMatchInfoModel mClassMatchInfo;
        MovieClip mPlate_mc;

        // 盤面
        BattleBoardView mBattleBoardView;

        // 各属性補正
        ClassMatchElementCorrectionView mClassMatchElementCorrectionView;

        // デッキコスト上限
        ClassMatchMaxCostView mClassMatchMaxCostView;

        // コンストラクタ
        public ClassMatchDailyBattleInfoPlate(MovieClip asset, ImmutableClassMatchInfoModel classMatchInfo) : base(
            asset)
        {
            // mPlate_mc is the same clip that was handed to the base constructor, and the Add
            // methods look up their named child clips through it.
            mPlate_mc = asset;
            mClassMatchInfo = classMatchInfo;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            // These fields are set only by AddChildren, so Destroy assumes the constructor ran all
            // three Add methods.
            mBattleBoardView.Destroy();
            mClassMatchElementCorrectionView.Destroy();
            mClassMatchMaxCostView.Destroy();
            base.removeAllChildren();
            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
        }

        /// <summary>
        /// 表示オブジェクトの追加を行う
        /// </summary>
        private void AddChildren()
        {
            AddBoard();
            AddDailyBattleInfo();
            AddCost();
        }

        /// <summary>
        /// ボード情報追加
        /// </summary>
        private void AddBoard()
        {
            var boardView = AsMovieClip(mPlate_mc, "Board");
            // BoardId is passed as its string form.
            mBattleBoardView = new BattleBoardView(boardView, mClassMatchInfo.BoardId.ToString(), 53, 39, 86);
            // Each child view wraps a clip found under the plate and is then added back onto the
            // plate itself.
            mPlate_mc.addChild(mBattleBoardView);
        }

        /// <summary>
        /// デイリー戦闘情報追加
        /// </summary>
        private void AddDailyBattleInfo()
        {
            var view = AsMovieClip(mPlate_mc, "ElementCorrectionView");
            mClassMatchElementCorrectionView = new ClassMatchElementCorrectionView(view, mClassMatchInfo.ElementCorrection);
            mPlate_mc.addChild(mClassMatchElementCorrectionView);
        }

        /// <summary>
        /// コスト上限追加
        /// </summary>
        private void AddCost()
        {
            var view = AsMovieClip(mPlate_mc, "MaxCostView");
            mClassMatchMaxCostView = new ClassMatchMaxCostView(view, mClassMatchInfo.DeckCost);
            mPlate_mc.addChild(mClassMatchMaxCostView);
        }
    }
}
