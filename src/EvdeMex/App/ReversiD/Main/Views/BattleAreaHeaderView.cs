/*
 * Builds the banner header for one battle area. The constructor stores the area, then AddChildren
 * creates the asset, puts a frame at the back of it and adds one battle area cell, and Layout
 * scales and centres the asset. Subclasses change the look by overriding CreateFrame, CreateCell
 * and GetClipRect. These are called from inside the base constructor, so the overrides run before
 * any subclass constructor body and cannot read fields that body sets. The view owns the cell:
 * RemoveCell destroys it, detaches it and clears the field, and AddCell calls RemoveCell first.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 戦闘エリア画面ヘッダービュー
    /// </summary>
    public class BattleAreaHeaderView : AppDisplayObjectContainer
    {
        // ナビゲーションバーのオフセットY
        public const float NAVIGATION_BAR_OFFSET_Y   = 102f;

        // セルのX位置
        public const float CELL_X                    = 198f;

        // フレームの影の高さ
        public const float FRAME_SHADOW_HEIGHT       = 28f;
        
        /// <summary>
        /// セル
        /// </summary>
        protected BattleAreaCell mCell_mc;

        /// <summary>
        /// 戦闘エリア情報
        /// </summary>
        private IBattleArea mArea;
        
        // フレーム
        private MovieClip mFrame_mc;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="area">戦闘エリア情報</param>
        public BattleAreaHeaderView(IBattleArea area)
        {
            this.mArea = area;
            // Children must exist before Layout runs, because Layout scales and moves the
            // mAsset_mc that AddAsset creates.
            this.AddChildren();
            this.Layout();
        }
        
        /// <summary>
        /// デストラクタ
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            // RemoveCell is a no-op when no cell was created, for example when a subclass's
            // CreateCell returns null.
            this.RemoveCell();
        }

        /// <summary>
        /// 影のオフセット
        /// </summary>
        public float ShadowOffset
        {
            get
            {
                // The shadow height is in unscaled asset units, so it follows the asset's current
                // scale; at scaleX 0.75 the offset is 28 * 0.75 = 21.
                return FRAME_SHADOW_HEIGHT * mAsset_mc.scaleX;
            }
        }
        
        /// <summary>
        /// 子を配置
        /// </summary>
        protected virtual void AddChildren()
        {
            // AddAsset must come first because AddFrame and AddCell both add children to
            // mAsset_mc.
            AddAsset(null);
            this.AddFrame();
            this.AddCell();
        }

        /// <summary>
        /// ビューの配置をする
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
            var rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            // The banner is drawn for a 1024-wide layout, so a 768-wide content rect gives a scale
            // of 0.75.
            var scale = rect.width / 1024f;

            this.Scale(mAsset_mc, scale);
            // Centring uses the width after scaling; a 768 stage with a 720-wide asset gives x =
            // 24.
            this.mAsset_mc.x = (LayoutUtils.STAGE_W - this.mAsset_mc.width) * 0.5f;

            // The vertical offset uses the global SCALE_X, not the header scale computed above.
            this.mAsset_mc.y = NAVIGATION_BAR_OFFSET_Y * LayoutUtils.SCALE_X;
        }
        
        /// <summary>
        /// クリップrect取得
        /// </summary>
        /// <returns>クリップrect</returns>
        protected virtual Rect GetClipRect()
        {
            // The clip rect is in the cell's own coordinates and limits what part of the cell is
            // drawn; the taller subclass returns the same width with a larger height.
            return new Rect(0, 0, 957, 285);
        }

        /// <summary>
        /// フレーム作成
        /// </summary>
        /// <returns>作る</returns>
        protected virtual MovieClip CreateFrame()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "BannerFrame");
        }

        /// <summary>
        /// 戦闘エリアセル作成
        /// </summary>
        /// <returns>インスタンス</returns>
        protected virtual BattleAreaCell CreateCell()
        {
            return BattleAreaCell.Create(this.mArea, null);
        }

        /// <summary>
        /// 戦闘エリアセル更新
        /// </summary>
        protected virtual void UpdateCell()
        {
            if (this.mCell_mc == null)
            {
                return;
            }
            
            this.mCell_mc.Update(this.mArea);
        }

        /// <summary>
        /// フレームを足す
        /// </summary>
        private void AddFrame()
        {
            this.mFrame_mc = CreateFrame();
            // Index 0 puts the frame behind the cell, which AddCell later appends with addChild.
            this.mAsset_mc.addChildAt(this.mFrame_mc, 0);
        }
        
        /// <summary>
        /// 戦闘エリアセルを足す
        /// </summary>
        private void AddCell()
        {
            // Clearing any existing cell first means a repeated AddCell replaces the cell instead
            // of stacking a second one.
            RemoveCell();

            this.mCell_mc = CreateCell();
            // A null result leaves mCell_mc null and adds nothing, so UpdateCell and RemoveCell
            // later do nothing.
            if (this.mCell_mc == null)
            {
                return;
            }
            // The cell gets the area data, starts its message rotation and is attached before the
            // header hides its flag and notification icons, sets its x offset and sets its clip.
            UpdateCell();
            this.mCell_mc.StartAutoRotateMessageIfExists();
            this.mAsset_mc.addChild(this.mCell_mc);
            this.mCell_mc.SetFlagIconVisibility(false);
            this.mCell_mc.SetNotificationIconVisibility(false);
            this.mCell_mc.x = CELL_X;
            this.mCell_mc.clipRect = this.GetClipRect();
        }

        /// <summary>
        /// 戦闘エリアセルを削除
        /// </summary>
        private void RemoveCell()
        {
            if (this.mCell_mc != null)
            {
                this.mCell_mc.Destroy();
                this.mAsset_mc.removeChild(this.mCell_mc);
                // Clearing the field makes a second RemoveCell call, such as from Destroy after
                // AddCell, a no-op.
                this.mCell_mc = null;
            }
        }
    }
}
