/*
 * Shows the cards listed in RequiredEvolutionCards as a grid of thumbnails, or an empty-state
 * panel when there are none. The asset frame, header frame and list clip are chosen from whether
 * the list is empty. The background grows one body row per six cards, and the footer is moved
 * below the last row. Tapping a thumbnail reports its index in the card list to the callback given
 * at construction.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;

using View = pumpkin.display.MovieClip;
using I = pumpkin.display.DisplayObject;
using O = pumpkin.display.DisplayObjectContainer;
using E = pumpkin.events.Event;
using M = pumpkin.display.MovieClip;
using F = pumpkin.text.TextField;
using B = pumpkin.display.SimpleButton;
using R = pumpkin.swf.BitmapTextField;
using S = pumpkin.swf.SWFLib;

using Const = EvdeMex.App.ReversiD.Common.Views.ReversidText;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class NotificationCardListView : AbstractNotificationListView
    {
        /// <summary>
        /// Frame numbers of the asset: the empty layout is frame 1 and the card grid is frame 2.
        /// </summary>
        private enum CardListTypes
        {
            CARD_LIST_EMPTY = 1,
            CARD_LIST = 2
        }

        /// <summary>
        /// Thumbnail grid metrics relative to the list clip: first cell origin, column and row
        /// pitch, and six columns per row.
        /// </summary>
        private static readonly float THUMB_BASE_X = 25f;
        private static readonly float THUMB_BASE_Y = 80f;
        private static readonly float THUMB_SPACING_W = 156f;
        private static readonly float THUMB_SPACING_H = 141f;
        private static readonly int MAX_COLUMN = 6;

        private INotificationDetail mNotificationDetail;
        private Action<int> mSelectListCardCallback;
        private List<CardThumbnail> mThumbs = new List<CardThumbnail>();

        public NotificationCardListView(View asset, INotificationDetail eventNotificationDetail, Action<int> selectListCardCallback)
            : base(asset)
        {
            mNotificationDetail = eventNotificationDetail;
            mSelectListCardCallback = selectListCardCallback;

            AddChildren();
        }

        /// <summary>
        /// The thumbnails are destroyed here. The containing clips are left to the base teardown.
        /// </summary>
        override public void Destroy()
        {
            foreach (CardThumbnail thumb in mThumbs)
            {
                thumb.Destroy();
            }
            mThumbs = null;

            base.Destroy();
        }

        private void AddChildren()
        {
            // An empty card list selects the empty frame, the empty child clip and the
            // empty-message panel instead of the grid.
            int totalCards = mNotificationDetail.RequiredEvolutionCards.Count;
            bool isEmpty = totalCards == 0;

            // 資料がカラの場合は空白のアセットを開く
            (mAsset_mc as M).gotoAndStop(isEmpty ? (int)CardListTypes.CARD_LIST_EMPTY : (int)CardListTypes.CARD_LIST);
            M list_mc = AsMovieClip(mAsset_mc, isEmpty ? "card_list_empty" : "card_list");

            M header_mc = AsMovieClip(list_mc, "header_mc");
            header_mc.gotoAndStop((int)HeaderTextTypes.CARD);

            M body_mc = AsMovieClip(list_mc, "body_mc");

            float x = header_mc.x;
            float y = header_mc.y + header_mc.height;

            if (isEmpty)
            {
                // The asset's own body clip is removed, and the empty panel placed under the
                // header takes its place.
                list_mc.removeChild(body_mc);
                y += AddEmpty(list_mc, x, y);
            }
            else
            {
                // 行数を求める
                int totalRows = Mathf.CeilToInt((1f * totalCards) / MAX_COLUMN);

                // 最初の行
                y = body_mc.y + body_mc.height;

                // ２行目以降
                for (int i = 1; i < totalRows; i++)
                {
                    // Each added row returns its height, so y ends at the bottom of the last row
                    // and becomes the footer position.
                    y += AddLineBody(list_mc, x, y);
                }

                // ノーティフィケーションのカードを追加
                int row = 0;
                int col = 0;
                for (int i = 0; i < totalCards; i++)
                {
                    IMetaCard eventNotificationCard = mNotificationDetail.RequiredEvolutionCards[i];
                    // The index passed here is what the tap callback reports. Rows and columns
                    // wrap every six cards, so card 7 lands at row 1, column 1, which is (181,
                    // 221).
                    AddThumbnail(list_mc, i, row, col, eventNotificationCard);

                    if (++col >= MAX_COLUMN)
                    {
                        col = 0;
                        row++;
                    }
                }
            }

            // フッターを最後へ配置
            var footer_mc = AsMovieClip(list_mc, "footer_mc");
            // Runs in both branches, so the footer always ends up below whichever content was
            // added.
            footer_mc.y = y;
        }

        private float AddLineBody(O container, float lineX, float lineY)
        {
            M line_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EVENT_NOTIFICATION, "ListBodyCard");
            // Inserting at index 0 keeps the new row behind the header, thumbnails and footer
            // already in the container.
            container.addChildAt(line_mc, 0);

            line_mc.x = lineX;
            line_mc.y = lineY;
            return line_mc.height;
        }

        private void AddThumbnail(O container, int index, int row, int col, IMetaCard card)
        {
            // The lambda captures this card's index, so each thumbnail reports its own position in
            // the list.
            CardThumbnail thumb_mc = CardThumbnail.Create((sender) => { mSelectListCardCallback(index); }, false, false);
            container.addChild(thumb_mc);
            thumb_mc.StatusLabelHidden = true;
            
            // Thumbnails are shrunk to 0.75 to fit the 156 by 141 grid pitch.
            Scale(thumb_mc, 0.75f);

            thumb_mc.x = THUMB_BASE_X + THUMB_SPACING_W * col;
            thumb_mc.y = THUMB_BASE_Y + THUMB_SPACING_H * row;

            thumb_mc.Update(card as ImmutableCardModel, CardSort.GETTIME, 0f);

            mThumbs.Add(thumb_mc);
        }

        /// <summary>
        /// Builds the empty-state panel with its icon and button clips on frame 1 and the message
        /// text 15 pixels down. It returns the panel's height so the caller can place the footer
        /// below it.
        /// </summary>
        private float AddEmpty(O container, float emptyX, float emptyY)
        {
            M empty_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EVENT_NOTIFICATION, "ListBody");
            AsMovieClip(empty_mc, "icon_mc").gotoAndStop(1);
            AddEmptyText(empty_mc, 0, 15, "沒有能夠成為這個棋子的鬥化素材。");
            AsMovieClip(empty_mc, "btn_mc").gotoAndStop(1);
            container.addChild(empty_mc);

            empty_mc.x = emptyX;
            empty_mc.y = emptyY;
            return empty_mc.height;
        }
    }
}
