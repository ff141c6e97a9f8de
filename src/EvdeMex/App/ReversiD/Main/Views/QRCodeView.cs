/*
 * Shows a QR code image built from the model's decoded bytes, the current user's display ID and a
 * blinking expiration time, all inside an asset from the FRIEND library that is centered on
 * screen. The constructor builds the children and then lays them out. Each Update call shows or
 * hides the refresh label and button according to the expired flag, lays the view out again,
 * rebuilds the QR image and centers it in its base clip, rewrites both texts and restarts the
 * per-frame blink. The refresh button only forwards taps to the callback given at construction,
 * which Destroy clears.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class QRCodeView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Edge length in pixels that a generated QR image is scaled to, unless the requested
        /// length already equals it.
        /// </summary>
        private const float QRCODE_MAX_LENGTH = 348;       // 348px QRCODE
        private Action mRefreshCallback;

        private MovieClip mQRCode_mc;
        private MovieClip mQRCodeBase_mc;

        private MovieClip mRefreshLabel_mc;
        private UIShiftDownButton mRefreshButton;
        private UnityTTFBitmapTextField mPlayerIdText;

        private UnityTTFBitmapTextField mExpirationDateText;

        public QRCodeView(Action refreshCallback)
        {
            mRefreshCallback = refreshCallback;
            // Children must exist before Layout, because Layout reads the refresh button and the
            // base clip.
            AddChildren();
            Layout();
        }

        public void Update(IPlayerIdQRCode qrCodeModel, bool isExpired)
        {
            mRefreshLabel_mc.visible = isExpired;
            mRefreshButton.Visible = isExpired;

            // The image clip is still null until the first Update.
            if (mQRCode_mc != null) {
                mQRCode_mc.graphics.clear();
            }

            Layout();

            UpdateQRCodeImage(StaticData.Instance.QRCodeSize, qrCodeModel.DecodeQRCodeBytes);
            UpdatePlayerID();
            UpdateExpirationDate(qrCodeModel.ExpireTime);
        }

        public override void Destroy()
        {
            mRefreshCallback = null;
            mRefreshButton.Destroy();
            mRefreshButton = null;

            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();

            // The button is stretched to the base width while the view is centered, and afterwards
            // its x is restored and its scale reset to 1.
            float shiftX = mRefreshButton.Asset.x;
            mRefreshButton.Asset.width = mQRCodeBase_mc.width;

            // center align
            LayoutUtils.SetCenterOfRectExcludeTabNavBar(this.mAsset_mc);

            // - revert shiftX
            mRefreshButton.Asset.x = shiftX;
            mRefreshButton.Asset.scaleX = 1;
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "QRCodeView"));

            var refresh_btn = AsMovieClip(mAsset_mc, "reissue_btn");
            // The lambda reads mRefreshCallback when the button is tapped, not when the button is
            // built.
            mRefreshButton = new UIShiftDownButton(refresh_btn, (sender) => { mRefreshCallback.Invoke(); }, null);
            // The button and its label stay hidden until Update reports that the code has expired.
            mRefreshButton.Visible = false;

            mRefreshLabel_mc = AsMovieClip(mAsset_mc, "reissue_label");
            mRefreshLabel_mc.visible = false;

            mQRCodeBase_mc = AsMovieClip(mAsset_mc, "qrcode_base_mc");

            AddPlayerId();
            AddExpirationDate();
        }

        private MovieClip ConvertFromBytesToQRCodeImage(int length, byte[] decodedBytesFromBase64)
        {
            // LoadImage resizes the texture to the decoded image, so length only sizes the initial
            // texture, and the drawn rectangle uses the loaded width and height.
            var texture = new Texture2D(length, length, TextureFormat.ARGB32, false);
            texture.LoadImage(decodedBytesFromBase64);

            var image_mc = new MovieClip();
            image_mc.graphics.drawRectUV(texture, new Rect(0, 0, 1, 1), new Rect(0, 0, texture.width, texture.height));

            // For example, a 174 px image gives a factor of 348 / 174 = 2, which scales it to 348
            // px.
            if (length < QRCODE_MAX_LENGTH || length > QRCODE_MAX_LENGTH) {
                Scale(image_mc, QRCODE_MAX_LENGTH / image_mc.width);
            }

            return image_mc;
        }

        /// <summary>
        /// プレイヤーIDの追加
        /// - 絶対座標
        /// </summary>
        private void AddPlayerId()
        {
			// The text sits at fixed coordinates inside the root asset.
			mPlayerIdText = ReversidText.CreateTF(FontFace.MODEMIN, 38, ReversidColor.QRCODE_BLACK, TextFieldAlign.LEFT, 1.2f, 2);
			this.mAsset_mc.addChild(mPlayerIdText);
			mPlayerIdText.width = 480;
			mPlayerIdText.height = 60;
            mPlayerIdText.x = 420;
            mPlayerIdText.y = 438;
        }

        /// <summary>
        /// 有効期限の追加
        /// - 絶対座標
        /// </summary>
        private void AddExpirationDate()
        {
            // Unlike the player ID, this text is placed inside input_mc, so its coordinates are
            // relative to that clip.
            var input_mc = AsMovieClip(mAsset_mc, "input_mc");
            mExpirationDateText = ReversidText.CreateTF(FontFace.MODEMIN, 40, ReversidColor.QRCODE_EXPIRATIONDATE, TextFieldAlign.LEFT, 1.2f, 2);
            input_mc.addChild(mExpirationDateText);
            mExpirationDateText.width = 550;
            mExpirationDateText.height = 60;
            mExpirationDateText.x = 230;
            mExpirationDateText.y = 42;
        }

        private void UpdateQRCodeImage(int length, byte[] DecodeQRCodeBytes)
        {
            // remove old
            if (mQRCode_mc != null) {
                mQRCodeBase_mc.removeChild(mQRCode_mc);
            }

            mQRCode_mc = ConvertFromBytesToQRCodeImage(length, DecodeQRCodeBytes);

            // Any space left over is split evenly on both sides; a 400 px base with a 348 px image
            // gives an x of 26.
            var x = mQRCodeBase_mc.width - mQRCode_mc.width;
            var y = mQRCodeBase_mc.height - mQRCode_mc.height;

            mQRCode_mc.x = x * 0.5f;
            mQRCode_mc.y = y * 0.5f;
            mQRCodeBase_mc.addChild(mQRCode_mc);
        }

        private void UpdatePlayerID()
        {
            var playerId = UserManager.Instance.User.DisplayUserUqId;
            // Each pair of spaces becomes one, so "AB  CD" is shown as "AB CD".
            mPlayerIdText.text = playerId.Replace("  ", " ");
        }

        private void UpdateExpirationDate(double unixTime)
        {
            var timeString = DateTimeUtils.Format24LongFromUnixTime(unixTime, true);
            mExpirationDateText.text = timeString;

            StartBlinkExpirationDate();
        }

        private void StartBlinkExpirationDate()
        {
            // Clearing first keeps repeated Update calls from stacking one blink listener per
            // call.
            StopBlink();

            addEventListener(CEvent.ENTER_FRAME, e => {
                // The alpha is recomputed on every frame while the listener stays attached.
                mExpirationDateText.alpha = BlinkView.GetBlinkValue(2f, 0f, 1f);
            });
        }

        private void StopBlink()
        {
            // This removes every ENTER_FRAME listener on this view, not only the blink listener.
            removeAllEventListeners(CEvent.ENTER_FRAME);
        }
    }
}
