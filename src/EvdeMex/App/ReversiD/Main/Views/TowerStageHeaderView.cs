/*
 * Makes a tower stage header from the battle area banner, showing a TowerStageCell in place of the
 * area cell. It passes a null area, and CreateCell returns null, so the base adds no area cell and
 * UpdateCell does nothing. The constructor then adds the stage cell to the asset the base has
 * already built and laid out. CreateFrame moves the shared banner frame up 80 units and clips it
 * to match.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 戦闘エリア画面ヘッダービュー
    /// </summary>
    public class TowerStageHeaderView : BattleAreaHeaderView
    {
        // ステージセル
        private TowerStageCell mStageCell;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="battleStage">戦闘ステージ情報</param>
        /// <param name="cardCallback">カードボタン選択コールバック</param>
        /// <param name="frinedCallback">助っ人ボタン選択コールバック</param>
        public TowerStageHeaderView(IBattleStage battleStage, Action<TowerStageCell> cardCallback, Action<TowerStageCell> frinedCallback)
        : base(null)
        {
            // The base constructor has already run AddChildren and Layout, so the stage cell goes
            // into an asset that is already scaled and centred.
            this.AddStageCell(battleStage, cardCallback, frinedCallback);
        }

        /// <summary>
        /// 戦闘エリアセル作成
        /// </summary>
        /// <returns>インスタンス</returns>
        protected override BattleAreaCell CreateCell()
        {
            // A null cell makes the base AddCell stop early, so no area cell is added.
            return null;
        }

        /// <summary>
        /// フレーム作成
        /// </summary>
        /// <returns>作る</returns>
        protected override MovieClip CreateFrame()
        {
            var frame = base.CreateFrame();
            frame.y = -80;
            // The clip rect begins 80 units down in frame coordinates, matching the upward shift,
            // so the band moved above the asset's origin is cut away.
            frame.clipRect = new Rect(0, frame.y * -1, frame.width, frame.height);
            return frame;
        }

        /// <summary>
        /// ステージセルを足す
        /// </summary>
        /// <param name="battleStage">戦闘ステージ情報</param>
        /// <param name="cardCallback">カードボタン選択コールバック</param>
        /// <param name="frinedCallback">助っ人ボタン選択コールバック</param>
        private void AddStageCell(IBattleStage battleStage, Action<TowerStageCell> cardCallback, Action<TowerStageCell> frinedCallback)
        {
            this.mStageCell = new TowerStageCell(cardCallback, null, frinedCallback);
            this.mStageCell.Update(battleStage);
            this.mAsset_mc.addChild(this.mStageCell);
            
            // The stage cell uses the same horizontal offset as the base area cell, 30 units down,
            // with its own clip rect.
            this.mStageCell.x = CELL_X;
            this.mStageCell.y = 30f;

            this.mStageCell.clipRect = new Rect(0, -50, 966f, 217);
        }
    }
}
