/*
 * Draws a miniature board from the first BattleBoardJSON entry whose "id" matches the given board
 * id. Each cell in its "board" array becomes up to two stacked icons: an owner marker and then a
 * cell icon, both frames of one icon clip. Cells are placed six per row on a 55-unit grid starting
 * at the given offsets. Layout then scales the whole view by iconSize / 53. An unknown id or a
 * missing "board" leaves the view empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BattleBoardView : AppDisplayObjectContainer {
        /// <summary>
        /// 53 is also the divisor in Layout, so passing the default size gives a scale of exactly
        /// 1.
        /// </summary>
        const int DEFAULT_ICON_SIZE = 53;
        const int DEFAULT_START_OFFSET_X = 39;
        const int DEFAULT_START_OFFSET_Y = 86;
        String mBoardId;
        List<pumpkin.display.MovieClip> mIcons;
        pumpkin.display.MovieClip mBoardBase_mc;
        Int32 mIconSize;
        Int32 mStartOffsetX;
        Int32 mStartOffsetY;

        public String BoardId {
            get { return mBoardId; }
        }

        /// <summary>
        /// The offsets are applied before Layout scales the view, so they shrink or grow along with
        /// the icons.
        /// </summary>
        public BattleBoardView(pumpkin.display.MovieClip asset, String boardId, Int32 iconSize = DEFAULT_ICON_SIZE, Int32 startOffsetX = DEFAULT_START_OFFSET_X, Int32 startOffsetY = DEFAULT_START_OFFSET_Y) : base(asset) {
            mBoardId = boardId;
            mIcons = new List<pumpkin.display.MovieClip>();
            mIconSize = iconSize;
            mStartOffsetX = startOffsetX;
            mStartOffsetY = startOffsetY;
            AddChildren();
            Layout();
        }

        public override void Destroy() {
            // Icons tracked in mIcons are removed one by one and the list is dropped;
            // removeAllChildren then clears anything that remains.
            if(mIcons != null) {
                var len = mIcons.Count;
                for (var i = 0; i < len; ++i) {
                    removeChild(mIcons[i]);
                }
                mIcons = null;
            }
            removeAllChildren();
            base.Destroy();
        }

        protected override void Layout() {
            base.Layout();
            // 1.0f forces float division, so 47 gives 47 / 53 ≈ 0.887 instead of the integer
            // result 0.
            Scale(this, mIconSize * 1.0f / DEFAULT_ICON_SIZE);
        }

        void AddChildren() {
            // Only the first matching entry is used, and an id with no match returns null, so no
            // icons are added.
            var boardJson = BattleBoardJSON.BoardJSONList.FirstOrDefault(x => x["id"].Value == mBoardId);
            if(boardJson == null || boardJson["board"] == null) {
                return;
            }
            var totalCell = boardJson["board"].Count;
            const Int32 posOffset = 55;

            for (var i = 0; i < totalCell; ++i) {
                // i % 6 is the column and floor(i / 6) the row. For example, i = 7 gives column 1
                // and row 1, which with the default offsets is x = 39 + 55 = 94 and y = 86 + 55 =
                // 141.
                var posX = mStartOffsetX + (posOffset * (i % 6));
                var posY = mStartOffsetY + (posOffset * (Int32)(Math.Floor(i / 6.0)));
                var boardData = boardJson["board"][i];
                var targetFrame = GetTargetFrame(boardData);
                // The owner marker is added first, so the cell icon at the same position draws
                // over it.
                if(targetFrame != 0) {
                    AddIcon(targetFrame, posX, posY);
                }
                var iconFrame = GetIconFrame(boardData);
                if(iconFrame != 0) {
                    AddIcon(iconFrame, posX, posY);
                }
            }
        }

        Int32 GetTargetFrame(SimpleJSON.JSONNode cell) {
            // Any owner other than "black" or "white", including a missing one, gives 0, which
            // means no marker is drawn.
            var targetFrame = cell["owner"].Value == "black" ? 12 : cell["owner"].Value == "white" ? 13 : 0;
            return targetFrame;
        }

        Int32 GetIconFrame(SimpleJSON.JSONNode cell) {
            var iconFrame = 0;
            // The first match wins, so a cell with a "B" or "W" value shows that piece even if it
            // also has a type. A "power" cell whose target is not g, e, d or a falls through to 0
            // and shows nothing.
            if (cell["value"].Value == "B") {
                iconFrame = 1;
            } else if (cell["value"].Value == "W") {
                iconFrame = 2;
            } else if (cell["type"].Value  == "hole") {
                iconFrame = 3;
            } else if (cell["type"].Value == "heal") {
                iconFrame = 7;
            } else if (cell["type"].Value == "thorn") {
                iconFrame = 8;
            } else if (cell["type"].Value == "damage") {
                iconFrame = 9;
            } else if (cell["type"].Value == "s_avoid") {
                iconFrame = 14;
            } else if (cell["type"].Value == "power" && cell["target"].Value == "g") {
                iconFrame = 4;
            } else if (cell["type"].Value == "power" && cell["target"].Value == "e") {
                iconFrame = 5;
            } else if (cell["type"].Value == "power" && cell["target"].Value == "d") {
                iconFrame = 6;
            } else if (cell["type"].Value == "power" && cell["target"].Value == "a") {
                iconFrame = 11;
            } else if (cell["type"].Value == "orange_q") {
                iconFrame = 10;
            }
            return iconFrame;
        }

        /// <summary>
        /// Every icon is a new clip stopped on its frame and recorded in mIcons, so Destroy can
        /// remove it.
        /// </summary>
        void AddIcon(Int32 frame, Int32 x, Int32 y) {
            var icon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY, "BoardInfoIcon");
            icon_mc.x = x;
            icon_mc.y = y;
            icon_mc.gotoAndStop(frame);
            addChild(icon_mc);
            mIcons.Add(icon_mc);
        }
    }
}
