/*
 * Stacks the notification event list above the required card list inside one asset. It exposes the
 * width and height that the parent uses to centre the pair and to size the frame around it.
 * Destroy tears down both child lists before the base view.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

using View = pumpkin.display.MovieClip;
using I = pumpkin.display.DisplayObject;
using O = pumpkin.display.DisplayObjectContainer;
using F = pumpkin.text.TextField;


using Const = EvdeMex.App.ReversiD.Common.Views.ReversidText;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class EventNotificationDetailListView : AppDisplayObjectContainer
    {
        private const float SPACING = -10f;
        private NotificationEventListView mNotificationEventListView;
        private NotificationCardListView mNotificationCardListView;
        public EventNotificationDetailListView(View asset, INotificationDetail eventNotificationDetail, Action<int> selectListEventCallbabck, Action<int> selectListCardCallback)
            : base(asset)
        {
            // The width is read from the asset before any child list is added, so GuideWidth
            // reflects the asset alone.
            GuideWidth = width;

            mNotificationEventListView = new NotificationEventListView(AsMovieClip(asset, "event_list"), eventNotificationDetail, selectListEventCallbabck);
            mAsset_mc.addChild(mNotificationEventListView);

            mNotificationCardListView = new NotificationCardListView(AsMovieClip(asset, "card_list_container"), eventNotificationDetail, selectListCardCallback);
            mAsset_mc.addChild(mNotificationCardListView);
            // A negative SPACING makes the card list overlap the bottom of the event list by 10
            // pixels.
            mNotificationCardListView.y = mNotificationEventListView.height + SPACING;
        }

        public float GuideWidth { get; private set; }
        /// <summary>
        /// Measures from the asset's top to the bottom of the card list, which is the lowest child.
        /// </summary>
        public float GuideHeight
        {
            get { return mNotificationCardListView.y + mNotificationCardListView.height; }
        }

        override public void Destroy()
        {
            mNotificationCardListView.Destroy();
            mNotificationCardListView = null;

            mNotificationEventListView.Destroy();
            mNotificationEventListView = null;

            base.Destroy();
        }
    }
}
