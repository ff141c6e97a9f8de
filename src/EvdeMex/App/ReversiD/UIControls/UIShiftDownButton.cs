/*
 * Makes a button that sinks while pressed. A press moves its asset down by ShiftDistance from a
 * remembered resting y, and a click, long touch, drag or cancel puts it back at that resting y.
 */
using System;

using UnityEngine;
using TouchScript;
using pumpkin.display;
using pumpkin.utils;
using pumpkin.events;

namespace EvdeMex.App.ReversiD.UIControls
{
    public class UIShiftDownButton : UIButton
    {
        public const float SHIFT_DOWN_DISTANCE = 6f;
        public float UpY;
        public float ShiftDistance = SHIFT_DOWN_DISTANCE;

        public UIShiftDownButton(DisplayObjectContainer asset, Action<UIButton> selectedCallback = null, Action<UIButton,ButtonStateFrame> stateChangeCallback = null) : base(asset, selectedCallback, stateChangeCallback)
        {
            // Records the resting position that the press offset is measured from.
            UpY = asset.y;
        }

        public static UIShiftDownButton Create(DisplayObjectContainer asset, Action<UIButton> selectedCallback = null, Action<UIButton, ButtonStateFrame> stateChangeCallback = null)
        {
            return new UIShiftDownButton(asset, selectedCallback, stateChangeCallback);
        }

        public void SetY(float y)
        {
            Asset.y = y;
            Update(SHIFT_DOWN_DISTANCE);
        }

        /// <summary>
        /// Call this after moving the asset by hand so UpY follows the new position; otherwise Up
        /// snaps it back to the old y. SetY does this and resets the distance to 6.
        /// </summary>
        public void Update(float shiftDistance = SHIFT_DOWN_DISTANCE)
        {
            ShiftDistance = shiftDistance;
            UpY = Asset.y;
        }

        protected override void OnMouseDown(CEvent e)
        {
            base.OnMouseDown(e);

            // The base handling always runs first; a disabled button just does not sink.
            if (!Enabled)
            {
                return;
            }

            Down();
        }

        protected override void OnCancelOrDrag(CEvent e = null)
        {
            base.OnCancelOrDrag(null);
            Up();
        }

        protected override void OnLongTouch()
        {
            base.OnLongTouch();
            Up();
        }

        protected override void OnMouseClick(CEvent e = null)
        {
            base.OnMouseClick();
            Up();
        }

        void Down()
        {
            if (Asset == null)
            {
                return;
            }
            // For example, UpY 100 and ShiftDistance 6 put the asset at y 106 while it is held.
            Asset.y = UpY + ShiftDistance;
        }

        void Up()
        {
            if (Asset == null)
            {
                return;
            }
            Asset.y = UpY;
        }
    }
}
