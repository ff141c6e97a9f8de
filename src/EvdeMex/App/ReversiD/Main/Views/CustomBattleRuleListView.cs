/*
 * Builds the rule list of a custom battle area. It fills up to three board slots with board icons,
 * then stacks rule cells under the header: the deck-cost cell first, then one cell per required
 * preset deck type in a fixed order. The footer is placed under the last cell, and the separator
 * guide is positioned from the resulting content height. Each cell's height is returned to
 * AddChildren, which accumulates it into the running y. Board views are kept in a list so Destroy
 * can release them.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Views {
    using ReversiD.Common.Essentials;
    using ReversiD.Common.Models;
    using ReversiD.Common.Views;
    using ReversiD.Common.Essentials;
    using Interfaces;

    public class CustomBattleRuleListView : AbstractCustomBattleComponentView {
        //============================================================
        // declaration area.
        //============================================================
        private MovieClip mContent_mc;
        /// <summary>
        /// Holds only the board views actually created; hidden slots add nothing, so the list has
        /// between 0 and 3 entries.
        /// </summary>
        private List<BattleBoardView> mBoardIconViews = new List<BattleBoardView>();

        //============================================================
        // setup.
        //============================================================
        public CustomBattleRuleListView(MovieClip mc, ICustomBattleArea area) : base(mc) {
            mContent_mc = AsMovieClip(mAsset_mc, "content_mc");
            AddChildren(area);
        }

        //============================================================
        // destroy.
        //============================================================
        public override void Destroy() {
            // Each board view is destroyed and the list cleared before the base teardown.
            foreach (BattleBoardView view in mBoardIconViews) {
                view.Destroy();
            }
            mBoardIconViews.Clear();
            base.Destroy();
        }

        //============================================================
        // private method.
        //============================================================
        // stitchedframeのheightより
        // 区切り線との段差を20pt空ける
        static readonly float STITCHED_FRAME_PADDING = 75; // 55 + 20

        // 使用できるボード枠は3枠
        static readonly int MAX_BOARD_NUM = 3;

        private void AddChildren(ICustomBattleArea area) {
            // header.
            MovieClip header = AsMovieClip(mContent_mc, "header_mc");

            // ボードアクセス情報の枠.
            int boardCnt = area.BoardIdList.Count;
            // All three slots are always visited so that unused ones get hidden. Entries in
            // BoardIdList past the third are ignored, and slot numbers run from 1 to 3 to match
            // the clip names board_mc_1 to board_mc_3.
            for (int i=0; i<MAX_BOARD_NUM; i++) {
                string boardId = (boardCnt > i) ? area.BoardIdList[i] : null;
                AddBoard(i + 1, boardId);
            }

            // Cells start at the header's bottom edge and toY grows by each cell's height, so
            // every cell sits directly below the previous one.
            float toX = header.x;
            float toY = header.y + header.height;

            // Cost.
            toY += AddDeckCostCell(toX, toY, area.DeckRule.DeckCost);

            // プリセットデッキ.
            if (area.DeckRule.IsNeedDeckMaster(DeckMaster.COMBINATION)) {
                toY += AddDeckMasterCell(toX, toY, DeckMaster.COMBINATION);
            }
            if (area.DeckRule.IsNeedDeckMaster(DeckMaster.CONTROL)) {
                toY += AddDeckMasterCell(toX, toY, DeckMaster.CONTROL);
            }
            if (area.DeckRule.IsNeedDeckMaster(DeckMaster.BEATDOWN)) {
                toY += AddDeckMasterCell(toX, toY, DeckMaster.BEATDOWN);
            }
            if (area.DeckRule.IsNeedDeckMaster(DeckMaster.DECK)) {
                toY += AddDeckMasterCell(toX, toY, DeckMaster.DECK);
            }

            // footer.
            MovieClip footer = AsMovieClip(mContent_mc, "footer_mc");
            // The footer moves to wherever the last cell ended, so its position depends on how
            // many cells were added above.
            footer.y = toY;

            // 区切りグラフィック.
            MovieClip guideframe = AsMovieClip(mAsset_mc, "guideframe_mc");
            // This must come after all cells and the footer are placed, because it reads the final
            // content height; for example, a content height of 400 gives y = (400 + 75) * 0.5 =
            // 237.5.
            guideframe.y = (mContent_mc.height + STITCHED_FRAME_PADDING ) * 0.5f;
            StitchedFrameView.AddStitchedFrameViewWithGuide("guideframe_mc", mAsset_mc, ReversiD.Common.Views.ColorUtils.HexToColor(0x222222), StitchedFrameView.WidthType.FULL, false);
        }

        private void AddBoard(int no, string boardId) {
            MovieClip board_mc = AsMovieClip(mContent_mc, string.Format("board_mc_{0}", no));

            // A null or empty boardId hides the slot's clip and creates no board view.
            if (string.IsNullOrEmpty(boardId)) {
                board_mc.visible = false;
                return;
            }
            board_mc.visible = true;

            // The board view lives in a fresh MovieClip inside the slot clip and is recorded in
            // mBoardIconViews so Destroy can release it.
            BattleBoardView view = new BattleBoardView(new MovieClip(), boardId, 47, 5, 5);
            board_mc.addChild(view);
            mContent_mc.addChild(board_mc);

            mBoardIconViews.Add(view);
        }

        //
        // ルール表示要素作成.
        //
        private MovieClip CreateCellBody(float toX, float toY) {
            // Each rule cell is a new ListBody instance from the custom battle detail SWF, placed
            // at the running position given by the caller.
            MovieClip cell_mc = EvdeMex.App.ReversiD.Assets.LinkageSWF.CreateMovieClip(EvdeMex.App.ReversiD.Assets.LinkageSWF.CUSTOM_BATTLE_DETAIL, "ListBody");
            cell_mc.x = toX;
            cell_mc.y = toY;

            return cell_mc;
        }

        private float AddDeckCostCell(float toX, float toY, int deckCost) {
            MovieClip cell_mc = CreateCellBody(toX, toY);
            mContent_mc.addChild(cell_mc);

            // A positive deck cost selects an icon for that cost value; zero or a negative value
            // selects the generic cost icon.
            DisplayObject icon_mc = (deckCost > 0) ? SelectMenuIconFactory.CostBy(deckCost) : SelectMenuIconFactory.Cost();
            AddIconToCell(cell_mc, icon_mc);

            // For example, a deckCost of 30 produces the label "最大cost30", while zero or a
            // negative value gets the fixed unlimited-cost label.
            string label = (deckCost > 0) ? string.Format("最大cost{0}", deckCost) : "無限制cost";
            AddLabelToCell(cell_mc, label);

            // The returned height is what the caller adds to toY to place the next cell.
            return cell_mc.height;
        }

        private float AddDeckMasterCell(float toX, float toY, DeckMaster deckMaster) {
            // ALL creates no cell and returns 0 height, so the running y does not change.
            if (deckMaster == DeckMaster.ALL) {
                return 0;
            }

            MovieClip cell_mc = CreateCellBody(toX, toY);
            mContent_mc.addChild(cell_mc);

            DisplayObject icon_mc = SelectMenuIconFactory.DeckMasterAt(deckMaster);
            AddIconToCell(cell_mc, icon_mc);

            // Any deck master without a case here keeps an empty label but still gets its icon and
            // cell.
            string label = string.Empty;
            switch (deckMaster) {
                case DeckMaster.COMBINATION: label = "官方神編組"; break;
                case DeckMaster.CONTROL: label = "官方魔編組"; break;
                case DeckMaster.BEATDOWN: label = "官方龍編組"; break;
                case DeckMaster.DECK: label = "官方混和編組"; break;
            }
            AddLabelToCell(cell_mc, label);

            return cell_mc.height;
        }

        private void AddIconToCell(MovieClip cell_mc, DisplayObject icon_mc) {
            icon_mc.x = 21;
            icon_mc.y = 2;
            // The icon is set to 54 units wide, and scaleY copies scaleX so its aspect ratio
            // survives the resize.
            icon_mc.width = 54;
            icon_mc.scaleY = icon_mc.scaleX;
            cell_mc.addChild(icon_mc);
        }

        private void AddLabelToCell(MovieClip cell_mc, string value) {
            pumpkin.swf.UnityTTFBitmapTextField txt_mc = CreateTTFText(400, TextFieldAlign.LEFT, ReversidText.COLOR_LIGHT_GRAY);
            txt_mc.text = value;
            txt_mc.x = 88;
            txt_mc.y = 10;
            cell_mc.addChild(txt_mc);
        }
    }
}
