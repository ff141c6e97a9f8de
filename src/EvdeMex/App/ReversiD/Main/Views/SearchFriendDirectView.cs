/*
 * Lets the player type an opponent's player ID and search for it, cancel, or copy their own ID.
 * The input view raises a change event on each edit, and OnTextChanged keeps the search button's
 * enabled state in step with the input's validity. Setting FriendId from code updates the button
 * directly in the same way. Each button passes its action to a callback given at construction.
 * Destroy unhooks the change event and destroys the buttons and the input.
 */
using System;

using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

using UnityEngine;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 対戦相手をIDで直接指定する画面: the opponent's player ID input, the search button (enabled
    /// only while the ID is valid), the cancel button and the button copying one's own ID.
    /// </summary>
    public class SearchFriendDirectView : AppDisplayObjectContainer
    {
        private Action<string> mSearchCallback;
        private Action mCancelCallback;
        private Action mCopyCallback;

        private UIButton mSearchButton;
        private UIButton mCancelButton;
        private UIButton mCopyButton;
        private InputUserIdView mInput_mc;

        public SearchFriendDirectView(Action<string> searchCallback, Action cancelCallback, Action copyCallback)
        {
            mSearchCallback = searchCallback;
            mCancelCallback = cancelCallback;
            mCopyCallback = copyCallback;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            mSearchCallback = null;
            mCancelCallback = null;
            mCopyCallback = null;

            mSearchButton.Destroy();
            mSearchButton = null;
            mCancelButton.Destroy();
            mCancelButton = null;
            mCopyButton.Destroy();
            mCopyButton = null;

            // Unhooked before the input is destroyed, so no change event reaches OnTextChanged
            // after the buttons are gone.
            mInput_mc.InputTextChangeEvent -= OnTextChanged;
            mInput_mc.Destroy();
            mInput_mc = null;

            base.Destroy();
        }

        /// <summary>
        /// Reads and writes the input's raw text; the search itself sends the input's Id instead.
        /// </summary>
        public string FriendId
        {
            get
            {
                return mInput_mc.Text;
            }

            set
            {
                mInput_mc.Text = value;
                // The button is checked here as well as on change events, so a prefilled ID
                // enables searching at once.
                mSearchButton.Enabled = mInput_mc.Valid;
            }
        }

        protected override void Layout()
        {
            base.Layout();
            LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY, "SearchFriendDirectView"));
            InitButtons();
            AddInputField();
        }

        private void InitButtons()
        {
            mSearchButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "search_btn"), sender =>
            {
                // The keyboard is closed before the search callback runs.
                mInput_mc.CloseKeyboard();
                if (mSearchCallback != null)
                {
                    mSearchCallback(mInput_mc.Id);
                }
            });
            // Starts disabled because searching needs a valid ID first.
            mSearchButton.EnabledFrame = true;
            mSearchButton.DisabledColor = Color.white;
            mSearchButton.Enabled = false;

            mCancelButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "cancel_btn"), sender =>
            {
                if (mCancelCallback != null)
                {
                    mCancelCallback();
                }
            });

            mCopyButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "copy_btn"), sender =>
            {
                if (mCopyCallback != null)
                {
                    mCopyCallback();
                }
            });
        }

        private void AddInputField()
        {
            var inputMC = AsMovieClip(mAsset_mc, "input_mc");
            mInput_mc = new InputUserIdView(inputMC);
            mAsset_mc.addChild(mInput_mc);

            // The format is read, recoloured and assigned back so the new colour reaches the
            // field.
            TextFormat format = mInput_mc.InputField.textFormat;
            format.color = ReversidText.COLOR_BROWN_ULTRA_LIGHT;
            mInput_mc.InputField.textFormat = format;

            mInput_mc.InputTextChangeEvent += OnTextChanged;
        }

        private void OnTextChanged(object sender, InputTextChangeEventArg args)
        {
            mSearchButton.Enabled = mInput_mc.Valid;
        }
    }
}
