/*
 * Shows the player's ID as a QR code that can expire. Each appearance locks the scene, loads the
 * friend SWF bundle, requests a QR code at the configured size, then unlocks and draws it. Once
 * drawn, a coroutine checks once per second until the code expires and then redraws it as expired.
 * The view's callback restarts the whole load to fetch a new code. Disappear stops the check and
 * removes the view.
 */
using System;
using System.Collections;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class QRCodeViewController : AppViewController
    {
        private ImmutablePlayerIdQRCodeModel mPlayerIdQRCode;
        private QRCodeView mQRCodeView_mc;
        /// <summary>
        /// Handle of the running expiry coroutine, kept so it can be stopped before a restart or
        /// when the screen disappears.
        /// </summary>
        private Routine mCheckExpireTask;

        public QRCodeViewController(DisplayObjectContainer container) : base(container)
        {
            Content = Content.QR_CODE;
            Title = "活動用條碼";
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
			StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
			base.Disappear(animated);
            StopExpireTask();
            RemoveQRCodeView();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

		private void StartAppearTask()
        {
            // The scene stays locked until the last step of the sequence, or until the error path
            // in RetrivePlayerIdQRCode, unlocks it.
            MainScene.Instance.Lock(true);
            StopAppearTask();
			// The steps are passed in order: bundles, then the QR request, then unlock and draw.
			RunAppearTask(
                LoadSwfBundles(LinkageSWF.FRIEND),
				RetrivePlayerIdQRCode(),
				Routine.Func(() =>
				{
                    MainScene.Instance.Unlock();
                    UpdateDisplay();
				})
			);
        }

        private IEnumerator RetrivePlayerIdQRCode()
        {
            // The coroutine yields every frame until the success callback clears this flag, which
            // holds back the drawing step until data has arrived.
            var waiting = true;
            var api = new PlayerIdQRCodeAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, playerIdQRCode) =>
            {
                waiting = false;
                mPlayerIdQRCode = playerIdQRCode;
            }, (sender, apiError) =>
            {
                // On failure waiting stays true, so the final unlocking step is not reached. The
                // unlock therefore happens here.
                MainScene.Instance.Unlock();
                Alerts.AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
            });
            api.Send(StaticData.Instance.QRCodeSize);
			while (waiting) yield return null;
        }

        private void CheckExpireTask()
        {
            // Stopping first keeps only one expiry check running when the display is refreshed.
            StopExpireTask();
			mCheckExpireTask = Routine.Serial(
				CheckExpire()
			);
            UnityUtils.StartCoroutine(mCheckExpireTask);
        }

        private void StopExpireTask()
        {
            if (null != mCheckExpireTask)
            {
                UnityUtils.StopCoroutine(mCheckExpireTask);
                mCheckExpireTask = null;
            }
        }

        private IEnumerator CheckExpire()
        {
            // Polls once per second against the API clock. A code already expired when the check
            // starts redraws on the first pass.
            while (!mPlayerIdQRCode.IsExpireTime(APIClock.Instance.Now))
            {
                yield return new UnityEngine.WaitForSeconds(1.0f);
            }
            // Redraws the same code marked as expired; no new code is fetched until the refresh
            // callback fires.
            mQRCodeView_mc.Update(mPlayerIdQRCode, true);
        }

        private void AddQRCodeView()
        {
            mQRCodeView_mc = new QRCodeView(() =>
            {
                // The view's refresh action reruns the full appear sequence, including a new lock
                // and a new QR request.
                StartAppearTask();
            });
            mView_mc.addChild(mQRCodeView_mc);
        }

        private void RemoveQRCodeView()
        {
            if (null != mQRCodeView_mc)
            {
                mQRCodeView_mc.Destroy();
                mView_mc.removeChild(mQRCodeView_mc);
                mQRCodeView_mc = null;
            }
        }

        private void UpdateDisplay()
        {
            // The view is created on the first draw and reused when a refreshed code arrives.
            if (null == mQRCodeView_mc) AddQRCodeView();
            
            var expired = mPlayerIdQRCode.IsExpireTime(APIClock.Instance.Now);
            mQRCodeView_mc.Update(mPlayerIdQRCode, expired);
            CheckExpireTask();
        }
    }
}
