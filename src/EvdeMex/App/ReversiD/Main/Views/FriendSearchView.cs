/*
 * Search screen for finding a friend by user ID: a user-ID input field and a search button that
 * stays disabled until the input reports a valid ID. Text changes toggle the button. Focus moves
 * the panel to the top and losing focus recenters it. Tapping anywhere on the view clears stage
 * focus. The search handler closes the keyboard and passes the input's Id, not its raw Text, to
 * the callback.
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
    /// 共同編成検索画面
    /// </summary>
    public class FriendSearchView : AppDisplayObjectContainer
    {
        private Action<string> mSearchCallback;

        private UIButton mSearchButton;
        private InputUserIdView mInput_mc;

        public FriendSearchView(Action<string> searchCallback)
        {
            mSearchCallback = searchCallback;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            // Drops the callback first, then destroys the button, and detaches the text-change
            // handler before the input itself is destroyed.
            mSearchCallback = null;

            mSearchButton.Destroy();
            mSearchButton = null;

            mInput_mc.InputTextChangeEvent -= OnTextChanged;

            mInput_mc.Destroy();
            mInput_mc = null;

            base.Destroy();
        }

        public string FriendId
        {
            get
            {
                // Returns the raw input text; the search callback receives the input's Id instead.
                return mInput_mc.Text;
            }

            set
            {
                mInput_mc.Text = value;
            }
        }

        protected override void Layout()
        {
            base.Layout();
            LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "FriendSearchView"));
            InitSearchButton();
            AddInputField();
        }

        private void InitSearchButton()
        {
            var buttonMC = AsMovieClip(mAsset_mc, "search_btn");

            mSearchButton = new UIShiftDownButton(buttonMC, sender =>
            {
                mInput_mc.CloseKeyboard();
                mSearchCallback(mInput_mc.Id);
            });
            mSearchButton.EnabledFrame = true;
            mSearchButton.DisabledColor = Color.white;
            // Starts disabled; OnTextChanged enables it once the input is valid.
            mSearchButton.Enabled = false;
        }

        private void AddInputField()
        {
            var inputMC = AsMovieClip(mAsset_mc, "input_mc");
            mInput_mc = new InputUserIdView(inputMC);

            mAsset_mc.addChild(mInput_mc);

            TextFormat format = mInput_mc.InputField.textFormat;
            format.color = ReversidText.COLOR_BROWN_ULTRA_LIGHT;
            mInput_mc.InputField.textFormat = format;

            mInput_mc.InputTextChangeEvent += OnTextChanged;
            mInput_mc.InputTextFocusEvent += OnTextFocus;

            // Any click on this container clears stage focus.
            addEventListener(MouseEvent.CLICK, e =>
            {
                stage.focus = null;
            } );
        }

        private void OnTextChanged(object sender, InputTextChangeEventArg args)
        {
            mSearchButton.Enabled = mInput_mc.Valid;

        }

        private void OnTextFocus(object sender, InputTextFocusEventArg args)
        {
            if (args.IsFocus)
            {
                // While the input has focus the asset sits at y 0; when focus is lost, Layout
                // recenters it.
                mAsset_mc.y = 0;
            }
            else
            {
                Layout();
            }
        }
    }
}
