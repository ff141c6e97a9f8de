/*
 * Builds the event notification list: a header, one row per notification event or a single
 * empty-state row, and a footer under the last row. Each row is a new ListBody clip whose icon and
 * button frames come from the event type through two mapping switches. Its text sits in a field
 * taken from TTFCache, and pressing its button passes the row index to the select callback. Rows
 * are stacked by adding each returned height to a running y. The cached text fields are kept in
 * mTexts and handed back to the cache on Destroy.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views {

    public class NotificationEventListView : AbstractNotificationListView {

        private INotificationDetail mNotificationDetail;
        /// <summary>
        /// Receives the zero-based index of the pressed row within mNotificationDetail.Events.
        /// </summary>
        private Action<int> mSelectListEventCallbabck;

        /// <summary>
        /// Every text field taken from TTFCache; Destroy returns each one through TTFCache.Cache
        /// and then clears the list.
        /// </summary>
        private List<UnityTTFBitmapTextField> mTexts = new List<UnityTTFBitmapTextField>();

        /// <summary>
        /// Values are cast to MovieClip frame numbers: NONE = 1 is frame 1 and each later member is
        /// the next frame, up to EVENT_COIN = 12, so inserting or reordering members changes which
        /// frame is shown.
        /// </summary>
        private enum IconTypes : int {
            NONE = 1,
            BATTLE_COIN,
            BATTLE,
            CLASSMATCH,
            COLOSSEUM,
            CUP,
            STORE,
            MISSION,
            QUEST,
            TOWER,
            BMMATCH,
            EVENT_COIN
        }

        /// <summary>
        /// Same frame scheme for btn_mc: NONE is frame 1 and EVENT_COIN is frame 5.
        /// </summary>
        private enum ButtonTypes : int {
            NONE = 1,
            CHALENGE,
            BATTLE_COIN,
            STORE,
            EVENT_COIN
        }

        public NotificationEventListView(MovieClip asset, INotificationDetail eventNotificationDetail, Action<int> selectListEventCallback) : base(asset) {
            mNotificationDetail = eventNotificationDetail;
            mSelectListEventCallbabck = selectListEventCallback;

            AddChildren();
        }

        public override void Destroy() {
            for (int i = 0; i < mTexts.Count; i++) {
                TTFCache.Cache(mTexts[i]);
            }
            mTexts.Clear();

            base.Destroy();
        }

        #region Private Method

        private void AddChildren() {
            MovieClip headerView = mAsset_mc.AsMovieClip("header_mc");
            headerView.gotoAndStop(2);

            // The body_mc template is taken off the asset so that only the generated rows appear.
            MovieClip bodyView = mAsset_mc.AsMovieClip("body_mc");
            mAsset_mc.removeChild(bodyView);

            // Rows start directly under the header; each AddLine or AddEmpty call returns its
            // height, so _y ends at the bottom of the last row, where the footer is placed.
            float _x = headerView.x;
            float _y = headerView.y + headerView.height;

            if (mNotificationDetail.Events.Count == 0) {

                _y += AddEmpty(mAsset_mc, _x, _y);

            } else {

                // Built once and shared by every row's text field.
                TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_LIGHT_GRAY, 32, TextFieldAlign.LEFT, false, 1.2f);
                format.charClip = true;

                for (int i = 0; i < mNotificationDetail.Events.Count; i++) {
                    _y += AddLine(i, mNotificationDetail.Events[i], mAsset_mc, _x, _y, format);
                }
            
            }

            MovieClip footerView = mAsset_mc.AsMovieClip("footer_mc");
            footerView.y = _y;
        }

        /// <summary>
        /// 行を追加
        /// </summary>
        private float AddLine(int index, INotificationEvent eventData, DisplayObjectContainer container, float _x, float _y, TextFormat format) {
            
            // Each row is a new ListBody clip; its height is returned so the caller can stack the
            // next row below it.
            MovieClip bodyView = LinkageSWF.CreateMovieClip(LinkageSWF.EVENT_NOTIFICATION, "ListBody");


            // アイコン
            MovieClip icon_mc = bodyView.AsMovieClip("icon_mc");

            // Event types with no mapping fall back to NONE, which is frame 1.
            IconTypes iconType = EventTypeToIconType(eventData.NotificationEventType);
            icon_mc.gotoAndStop((int)iconType);

            // Offset of the icon's size target inside icon_mc, used to start the text just right
            // of the icon.
            float iconX = icon_mc.AsMovieClip("icon_size_target").x;

            if(iconType == IconTypes.EVENT_COIN) {
                AddEventCoinIcon(icon_mc, eventData.EventCoin, 66, 3, 2);
            }

            // テキスト
            UnityTTFBitmapTextField textField = TTFCache.Get(TTFCacheKey.COMMON, format);
            bodyView.addChild(textField);

            // Text starts 5 units past the icon and stops 200 units short of the row's right edge,
            // leaving room for the button; HTML text that is too long is cut off with "...".
            textField.x = icon_mc.x + iconX + 5f;
            textField.y = 15f;
            textField.width = bodyView.width - textField.x - 200f;
            HtmlUtils.SetHtmlText(textField, eventData.Text, 0, "...");
            mTexts.Add(textField);

            // ボタン
            MovieClip btn_mc = bodyView.AsMovieClip("btn_mc");

            ButtonTypes btnType = EventTypeToButtonType(eventData.NotificationEventType);
            btn_mc.gotoAndStop((int)btnType);

            // index is captured per call, so each row's button reports its own position in Events.
            UIShiftDownButton.Create(btn_mc, delegate (UIButton sender) {
                mSelectListEventCallbabck(index);
            }, null);

            // Height is read before the button's event-coin icon is added, so that icon is not
            // counted in the returned row height.
            float height = bodyView.height;

            if (btnType == ButtonTypes.EVENT_COIN) {
                AddEventCoinIcon(btn_mc, eventData.EventCoin, 63, 5, -2);
            }

            container.addChild(bodyView);
            bodyView.x = _x;
            bodyView.y = _y;

           
            return height;
        }

        /// <summary>
        /// 空白行
        /// </summary>
        private float AddEmpty(DisplayObjectContainer container, float _x, float _y) {

            // Same layout as AddLine, with blank icon and button frames, the fixed empty message
            // and no button handler.
            MovieClip bodyView = LinkageSWF.CreateMovieClip(LinkageSWF.EVENT_NOTIFICATION, "ListBody");

            // アイコン
            {
                MovieClip icon_mc = bodyView.AsMovieClip("icon_mc");
                icon_mc.gotoAndStop((int)IconTypes.NONE);
            }

            // テキスト
            {
                AddEmptyText(bodyView, 0, 15, "現在沒有可入手的活動。");
            }

            // ボタン
            {
                MovieClip btn_mc = bodyView.AsMovieClip("btn_mc");
                btn_mc.gotoAndStop((int)ButtonTypes.NONE);
            }

            container.addChild(bodyView);
            bodyView.x = _x;
            bodyView.y = _y;

            return bodyView.height;
        }

        private void AddEventCoinIcon(DisplayObjectContainer target_mc, EventCoinModel eventCoin, float size, float offsetX, float offsetY) {
            // Event-coin rows without coin data keep the event-coin frame but get no coin icon.
            if(eventCoin == null) {
                return;
            }

            // The caller supplies size and offset: 66 at (3, 2) over the row icon and 63 at (5,
            // -2) over the button.
            MovieClip eventCoinIcon = IconFactory.EventCoin(eventCoin.EventCoinId, size);
            eventCoinIcon.x = offsetX;
            eventCoinIcon.y = offsetY;

            // 小サイズ
            target_mc.addChild(eventCoinIcon);
        }

        /// <summary>
        /// TERM, TIME and WEEK share the BATTLE icon, and CUP and CUP_COLOSSEUM share the CUP icon;
        /// any other type yields NONE.
        /// </summary>
        private IconTypes EventTypeToIconType(NotificationEventTypes eventType) {
            IconTypes rtn = IconTypes.NONE;

            switch (eventType) {

                case NotificationEventTypes.BATTLECOIN:
                    rtn = IconTypes.BATTLE_COIN;
                    break;

                case NotificationEventTypes.BWMATCH:
                    rtn = IconTypes.BMMATCH;
                    break;

                case NotificationEventTypes.CLASS_MATCH:
                    rtn = IconTypes.CLASSMATCH;
                    break;

                case NotificationEventTypes.COLOSSEUM:
                    rtn = IconTypes.COLOSSEUM;
                    break;

                case NotificationEventTypes.CUP_COLOSSEUM:
                case NotificationEventTypes.CUP:
                    rtn = IconTypes.CUP;
                    break;

                case NotificationEventTypes.MISSION:
                    rtn = IconTypes.MISSION;
                    break;

                case NotificationEventTypes.QUEST:
                    rtn = IconTypes.QUEST;
                    break;

                case NotificationEventTypes.STORE:
                    rtn = IconTypes.STORE;
                    break;

                case NotificationEventTypes.TERM:
                case NotificationEventTypes.TIME:
                case NotificationEventTypes.WEEK:
                    rtn = IconTypes.BATTLE;
                    break;

                case NotificationEventTypes.TOWER:
                    rtn = IconTypes.TOWER;
                    break;

                case NotificationEventTypes.EVENTCOIN:
                    rtn = IconTypes.EVENT_COIN;
                    break;

                default:
                    break;
            }

            return rtn;
        }

        /// <summary>
        /// Match, quest, tower and mission types all map to the challenge button; BATTLECOIN,
        /// EVENTCOIN and STORE get their own buttons, and any other type gets NONE (frame 1).
        /// </summary>
        private ButtonTypes EventTypeToButtonType(NotificationEventTypes eventType) {
            ButtonTypes rtn = ButtonTypes.NONE;

            switch (eventType) {
                case NotificationEventTypes.TERM:
                case NotificationEventTypes.TIME:
                case NotificationEventTypes.WEEK:
                case NotificationEventTypes.QUEST:
                case NotificationEventTypes.TOWER:
                    rtn = ButtonTypes.CHALENGE;
                    break;

                case NotificationEventTypes.COLOSSEUM:
                case NotificationEventTypes.CLASS_MATCH:
                case NotificationEventTypes.CUP_COLOSSEUM:
                case NotificationEventTypes.CUP:
                case NotificationEventTypes.BWMATCH:
                    rtn = ButtonTypes.CHALENGE;
                    break;

                case NotificationEventTypes.MISSION:
                    rtn = ButtonTypes.CHALENGE;
                    break;

                case NotificationEventTypes.BATTLECOIN:
                    rtn = ButtonTypes.BATTLE_COIN;
                    break;

                case NotificationEventTypes.EVENTCOIN:
                    rtn = ButtonTypes.EVENT_COIN;
                    break;

                case NotificationEventTypes.STORE:
                    rtn = ButtonTypes.STORE;
                    break;

                default:
                    break;
            }

            return rtn;
        }
        #endregion
    }
}
