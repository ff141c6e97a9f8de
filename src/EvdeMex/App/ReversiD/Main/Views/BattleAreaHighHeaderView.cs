/*
 * Makes a taller variant of the battle area header. It swaps in the "BannerHighFrame" frame, a
 * clip height of 503 instead of 285, and a BattleAreaEventHighCell in place of the area cell. The
 * rest of construction, layout and cleanup comes from the base header.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 戦闘エリア画面上ヘッダービュー
    /// </summary>
    public class BattleAreaHighHeaderView : BattleAreaHeaderView
    {
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="area">戦闘エリア情報</param>
        public BattleAreaHighHeaderView(IBattleArea area) : base(area)
        {
            
        }
        
        /// <summary>
        /// クリップrect取得
        /// </summary>
        /// <returns>クリップrect</returns>
        protected override Rect GetClipRect()
        {
            return new Rect(0, 0, 957, 503);
        }
        
        /// <summary>
        /// フレーム作成
        /// </summary>
        /// <returns>作る</returns>
        protected override MovieClip CreateFrame()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "BannerHighFrame");
        }

        /// <summary>
        /// 戦闘エリアセル作成
        /// </summary>
        /// <returns>インスタンス</returns>
        protected override BattleAreaCell CreateCell()
        {
            // The cell is built without the area; the base AddCell then calls UpdateCell, which
            // passes mArea to the cell's Update.
            return new BattleAreaEventHighCell(null);
        }
    }
}
