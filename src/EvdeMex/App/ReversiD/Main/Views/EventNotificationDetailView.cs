/*
 * Assembles the event notification detail screen in a 1024-wide design space and shows it inside a
 * scroll view that fits the given content rect. From top to bottom it holds the description text,
 * the notification cell for the base card, and the stitched event and card lists. Each element's y
 * depends on the one above it, so the build order matters. Layout then centres each piece
 * horizontally and scales the whole asset by the rect's width over 1024. Update refreshes the cell
 * and the remaining-capacity text from new card and status data.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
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
using F = pumpkin.text.TextField;


using Const = EvdeMex.App.ReversiD.Common.Views.ReversidText;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class EventNotificationDetailView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Extra height added to the list's guide height before halving it to place the frame's
        /// guide clip.
        /// </summary>
        private readonly float STITCHED_FRAME_PADDING = 60f;

        private INotificationDetail mNotificationDetail;
        private Action<bool> mSelectCardCallback;
        private Action mSelectNotificationCallback;
        private Action<int> mSelectListEventCallback;
        private Action<int> mSelectListCardCallback;

        private Rect mContentRect;
        private float mResizedScale;

        private ScrollView mScrollView_mc;
        private EventNotificationDetailDescriptionView mDescription_mc;
        private EventNotificationCell mCell_mc;
        private EventNotificationDetailListView mListView_mc;

        public EventNotificationDetailView(Rect contentRect, INotificationDetail eventNotificationDetail, Action<bool> selectBaseCardCallback, Action selectNotificationCallback, Action<int> selectListEventCallbabck, Action<int> selectListCardCallback)
        {
            this.mContentRect = contentRect;
            // The scale maps the 1024-wide design onto the real width. For example, a 768-wide
            // rect gives 0.75.
            this.mResizedScale = mContentRect.width / 1024f;

            this.mNotificationDetail = eventNotificationDetail;
            this.mSelectCardCallback = selectBaseCardCallback;
            this.mSelectNotificationCallback = selectNotificationCallback;
            this.mSelectListEventCallback = selectListEventCallbabck;
            this.mSelectListCardCallback = selectListCardCallback;

            AddChildren();
        }

        override public void Destroy()
        {
            mDescription_mc.Destroy();
            mCell_mc.Destroy();
            mListView_mc.Destroy();
            mScrollView_mc.Destroy();
            base.Destroy();
        }

        /// <summary>
        /// The card is cast to ImmutableCardModel for the cell. Its registered flag and the status
        /// limit set the cell's button state, and RestCount feeds the capacity line.
        /// </summary>
        public void Update(INotificationCard card, INotificationStatus status)
        {
            mCell_mc.Update(card as ImmutableCardModel);
            mCell_mc.UpdateButton(card.IsNotificationRegistered, status.IsLimit);

            mDescription_mc.Update(status.RestCount);
        }

        protected override void Layout()
        {
            base.Layout();
            // The thumbnail is hidden while the cell's width is read, so the centring uses the
            // cell's width without its thumbnail.
            mCell_mc.SetVisibleThumb(false);
            mDescription_mc.x = 512f;
            mCell_mc.x = (1024f - mCell_mc.width) * 0.5f;
            mListView_mc.x = (1024f - mListView_mc.GuideWidth) * 0.5f;
            mCell_mc.SetVisibleThumb(true);

            // Scaling happens after centring, so all positions above stay in 1024-wide units.
            Scale(mAsset_mc, mResizedScale);
        }

        /// <summary>
        /// Each step positions itself from the previous one: the list sits under the cell, and the
        /// scroll view measures the finished asset. Layout runs last, after every child exists.
        /// </summary>
        private void AddChildren()
        {
            AddAsset();
            AddDescription();
            AddCell();
            AddStitchedListView();
            AddScrollView();
            Layout();
        }

        private void AddDescription()
        {
            mDescription_mc = new EventNotificationDetailDescriptionView();
            mAsset_mc.addChild(mDescription_mc);
            mDescription_mc.y = 40;
        }

        private void AddCell()
        {
            // Both callbacks ignore the sender. The first passes on only whether the touch was
            // long.
            mCell_mc = new EventNotificationCell((sender, isLongTouch) => 
            {
                mSelectCardCallback(isLongTouch);
            },
            (sender) =>
            {
                mSelectNotificationCallback();
            });

            mAsset_mc.addChild(mCell_mc);
            mCell_mc.y = 200;
        }

        private void AddStitchedListView()
        {
            mListView_mc = new EventNotificationDetailListView(LinkageSWF.CreateMovieClip(LinkageSWF.EVENT_NOTIFICATION, "NotificationListView"), mNotificationDetail, mSelectListEventCallback, mSelectListCardCallback);
            mAsset_mc.addChild(mListView_mc);
            mListView_mc.y = mCell_mc.y + mCell_mc.height;

            View normal_body_mc = AsMovieClip(mListView_mc.Asset, "guideframe_mc");
            // The guide clip is centred vertically on the padded list height. For example, a
            // GuideHeight of 500 puts it at (500 + 60) / 2 = 280.
            normal_body_mc.y = (mListView_mc.GuideHeight + STITCHED_FRAME_PADDING) * 0.5f;

            StitchedFrameView.AddStitchedFrameViewWithGuide("guideframe_mc", mListView_mc.Asset, ColorUtils.HexToColor(0xc2c2c2), StitchedFrameView.WidthType.FULL, false);
        }

        private void AddScrollView()
        {
            mScrollView_mc = new ScrollView(mContentRect.width, mContentRect.height, 0, 0, 0);
            mScrollView_mc.AddItem(mAsset_mc);
            // The asset height is still unscaled at this point, because Layout runs afterwards.
            // Adding 179 and multiplying by the scale gives the scrollable height: a height of
            // 1200 at 0.75 gives 1034.25.
            float boundHeight = (mAsset_mc.height + 179) * mResizedScale;
            mScrollView_mc.ContentSize = new Vector2(mContentRect.width, boundHeight);
            mScrollView_mc.ScrollBarHidden = true;
            base.addChild(mScrollView_mc);

            mScrollView_mc.x = mContentRect.x;
            mScrollView_mc.y = mContentRect.y;
        }
    }
}
