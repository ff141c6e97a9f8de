/*
 * Shows a card's tribe header and body stats in a cell with a notification-register button. The
 * constructor builds the asset, body, button and header. Update fills them from one card, and
 * UpdateButton sets the button's frames and tint from whether notifications are on and whether a
 * limit has been reached.
 */
using System;

using UnityEngine;

using pumpkin.display;
using pumpkin.geom;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class EventNotificationCell : AbstractCardTribeCell
    {
        private CardTribeCellHeader mHeader_mc;

        public EventNotificationCell(
            Action<ITableCell, bool> cardCallback,
            Action<ITableCell> selectCallback
        ) : base(cardCallback, selectCallback) {
            AddChildren();
        }

        public EventNotificationCell() : this(null, null) { }

        public enum NotificationButtonTypes
        {
            NONE,
            REGISTER,
            UNREGISTER,
            REGISTER_DISABLE
        }

        public override Rect GetRect()
        {
            // Height is measured to the bottom of the body base in asset coordinates and replaces
            // the base class's height; the width stays as the base computed it.
            var rect = base.GetRect();
            var bounds = mBodyBase_mc.getBounds(mAsset_mc);
            rect.height = bounds.y + bounds.height;
            return rect;
        }

        public override void Destroy()
        {
            mHeader_mc.Destroy();
            mHeader_mc = null;
            base.Destroy();
        }

        public void Update(ImmutableCardModel card)
        {
            mHeader_mc.Update(card.Tribe, card);
            SetBodyColor(card.Tribe, false);
            SetBodyParamaters(card);
        }

        public void UpdateButton(bool notificationEnabled, bool isLimit)
        {
            // On: button frame 5 with base frame 2. Off: button frame 4 with base frame 1.
            if (notificationEnabled)
            {
                (mButton.Asset as MovieClip).gotoAndStop(5);
                AppDisplayObjectContainer.AsMovieClip(mButton.Asset, "base_mc").gotoAndStop(2);
            }
            else
            {
                (mButton.Asset as MovieClip).gotoAndStop(4);
                AppDisplayObjectContainer.AsMovieClip(mButton.Asset, "base_mc").gotoAndStop(1);
            }

            // The button is greyed only when notifications are off and the limit is reached; an
            // enabled notification stays white even at the limit.
            if (!notificationEnabled && isLimit)
            {
                mButton.DefaultColor = UIButton.DISABLED_COLOR;
            }
            else
            {
                mButton.DefaultColor = Color.white;
            }
            // The tint is applied straight away, not only on the button's next state change.
            mButton.Asset.colorTransform = mButton.DefaultColor;
        }

        private void AddChildren()
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_TRIBE_CELL, "CardTribeCellWithName");
            asset.stopAll();
            AddAsset(asset);

            AddBody();

            AddButton(ButtonType.REGISTER_NOTIFICATION);

            mHeader_mc = new CardTribeCellHeader(AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "name_mc"));
            // Inserted at index 0 so the header draws beneath everything else in the asset.
            mAsset_mc.addChildAt(mHeader_mc, 0);
        }
    }
}
