/*
 * Builds the select-menu footer for one footer type. Both the asset's frame and the buttons
 * created follow the type, and any button the type doesn't show stays null. Taps go through Call,
 * which reads the public callback properties at tap time, so owners may set or replace the
 * callbacks after construction. Destroy copes with the null buttons and clears the callbacks.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// Footer of the select menus. Its buttons follow the footer type: close alone, complete
    /// alone, or reset and complete.
    /// </summary>
    public class SelectMenuFooter : AppDisplayObjectContainer
    {
        private SelectMenuFooterType mType;
        private UIShiftDownButton mCloseButton;
        private UIShiftDownButton mResetButton;
        private UIShiftDownButton mCompleteButton;

        public SelectMenuFooter(SelectMenuFooterType type)
        {
            mType = type;
            AddChildren();
            Layout();
        }

        public Action CloseCallback { get; set; }
        public Action ResetCallback { get; set; }
        public Action CompleteCallback { get; set; }

        public override void Destroy()
        {
            DestroyButton(ref mCloseButton);
            DestroyButton(ref mResetButton);
            DestroyButton(ref mCompleteButton);
            CloseCallback = null;
            ResetCallback = null;
            CompleteCallback = null;
            base.Destroy();
        }

        private void AddChildren()
        {
            // The footer's frames are its types: 1 close, 2 complete, 3 reset and complete.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "SelectMenuFooter"));
            // The enum value plus one picks the frame, so the frames listed above line up with
            // types counted from zero.
            AssetAsMovieClip.gotoAndStop((int)mType + 1);

            // A type not listed here creates no buttons.
            switch (mType)
            {
                case SelectMenuFooterType.CLOSE:
                    mCloseButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "close_btn"), sender => Call(CloseCallback));
                    break;
                case SelectMenuFooterType.COMPLETE:
                    mCompleteButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "complete_btn"), sender => Call(CompleteCallback));
                    break;
                case SelectMenuFooterType.RESET_COMPLETE:
                    mResetButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "reset_btn"), sender => Call(ResetCallback));
                    mCompleteButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "complete_btn"), sender => Call(CompleteCallback));
                    break;
            }
        }

        /// <summary>
        /// A null callback makes the tap do nothing.
        /// </summary>
        private static void Call(Action callback)
        {
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Null buttons, the ones the footer type never made, are skipped, and the field is cleared
        /// through ref so the button is never destroyed twice.
        /// </summary>
        private static void DestroyButton(ref UIShiftDownButton button)
        {
            if (button != null)
            {
                button.Destroy();
                button = null;
            }
        }
    }
}
