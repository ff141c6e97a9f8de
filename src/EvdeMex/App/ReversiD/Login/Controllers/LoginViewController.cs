/*
 * Builds the login screen. It loads the login SWF, adds the top view and an optional rotating
 * banner, then sets up Google Play sign-in. These steps run in series in one coroutine. Pressing
 * start waits for the top view, locks the stage and asks LoginHelper for a session of the ICAN
 * type. On success the chain runs SuccessChangeDevice, then LoginSuccess, an optional LinkICan
 * call and RetrieveUserData, and ends by calling the session callback. The Google Play connection
 * events, the achievements flag and a static "initialized" flag decide whether a connection
 * attempt is made and whether the achievements screen opens.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Cache;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Login.Controllers
{
    public class LoginViewController
    {
        private static bool mIsUsedUUIDLoginOnFirstTime = false;
        /// <summary>
        /// Static, so it is shared by every instance: only the first InitGooglePlay may start an
        /// automatic connection, and later instances just refresh the sign-in button.
        /// </summary>
        private static bool mIsInitedGooglePlayService = false;

        private Action mLoginCallback = null;
        private LoginHelper mLoginHelper = null;
        /// <summary>
        /// Records that the achievements UI should open once a connection exists;
        /// ShowGoogleAchievementIfRequired clears it after showing the UI.
        /// </summary>
        private bool mGoogleAchievementDisplayFlag = false;
        private List<SimpleJSON.JSONNode> mBanners = null;
        private DisplayObjectContainer mContainer_mc = null;
        private DisplayObjectContainer mView_mc = null;
        private Views.TopView mTopView_mc = null;
        private Views.RotationBanner mBanner_mc = null;
        /// <summary>
        /// The banner's resting y. AdjustBannerY offsets from this value, so repeated calls do not
        /// accumulate.
        /// </summary>
        private float mBannerY;
        /// <summary>
        /// Set when the session call reports no such ICAN id; LoginSuccess reads it, clears it and
        /// calls LinkICan before loading user data.
        /// </summary>
        private bool needLinkICAN = false;
        public LoginViewController(DisplayObjectContainer container, List<SimpleJSON.JSONNode> banners, Action sessionRetrievedCallback)
        {
            mContainer_mc = container;
            mBanners = banners;
            mLoginCallback = sessionRetrievedCallback;

            // The view must load first, because InitGooglePlay can call OnPlayerConnectionUpdated,
            // which uses mTopView_mc.
            var routine = Routine2.Serial(
               LoadView(),
               InitGooglePlay());
            UnityUtils.StartCoroutine(routine);
        }

        public virtual void Destroy()
        {
            // The Google Play events are removed first, so connection events no longer reach this
            // instance after teardown.
            RemoveGooglePlayConnectionCallback();
            mLoginCallback = null;

            // The banner and top view are removed from mView_mc before mView_mc itself leaves the
            // container, and the SWF is unloaded last.
            RemoveBanner();
            RemoveTopView();
            mContainer_mc.removeChild(mView_mc);

            mContainer_mc = null;
            mView_mc = null;

            LinkageSWF.UnloadSwfs(LinkageSWF.EMBED_LOGIN_UI);
        }

        public void Show()
        {
            mTopView_mc.ShowUI = true;
        }

        public void AdjustBannerY(float downloadPlateHeight)
        {
            // Needs a banner, which exists only when the banner list was non-empty. For example, a
            // resting y of 900 and a plate height of 80 give 820.
            mBanner_mc.y = mBannerY - downloadPlateHeight;
        }

        public void SelectStart()
        {
            UnityUtils.StartCoroutine(RetrieveSession(false));
        }

        private IEnumerator LoadView()
        {
            // Skips reloading when the view already exists.
            if (mView_mc != null)
            {
                yield break;
            }

            yield return LinkageSWF.LoadSwfs(LinkageSWF.EMBED_LOGIN_UI);

            mView_mc = new DisplayObjectContainer();
            mContainer_mc.addChild(mView_mc);

            AddTopView();
            AddBanner();
        }

        private void AddTopView()
        {
            // The four callbacks are wired, in order, to start, device change, support and Google
            // Play connect with the achievements display requested.
            mTopView_mc = new Views.TopView(
                () => SelectStart(),
                () => PresentChangeDeviceWebView(),
                () => ShowSupportAlert(),
                () => ConnectGooglePlay(true));
            mView_mc.addChild(mTopView_mc);
            mTopView_mc.Show();
            mTopView_mc.HiddenChangeDevice = !ApplicationUtils.EnabledChangeDevice;
        }

        private void AddBanner()
        {
            // With an empty list no banner is created and mBanner_mc stays null.
            if (mBanners.Count > 0)
            {
                mBanner_mc = new Views.RotationBanner(mBanners);
                mView_mc.addChild(mBanner_mc);
                // Bottom-aligns the banner to the stage, then tells the top view to make room for
                // the banner's height.
                mBannerY = mBanner_mc.y = LayoutUtils.STAGE_H - mBanner_mc.clipRect.height;
                mTopView_mc.MoveForRotationBanner(mBanner_mc.clipRect.height);
            }
        }

        private void RemoveTopView()
        {
            if (mTopView_mc != null)
            {
                mView_mc.removeChild(mTopView_mc);
                mTopView_mc.Destroy();
                mTopView_mc = null;
            }
        }

        private void RemoveBanner()
        {
            if (mBanner_mc != null)
            {
                mView_mc.removeChild(mBanner_mc);
                mBanner_mc.Destroy();
                mBanner_mc = null;
            }
        }

        private void ShowSupportAlert()
        {
            AlertsFactory.CreateSupport(mContainer_mc, (sender, index) =>
            {
                // The support alert reports the chosen row as an index, which is read as a
                // SupportAlert.Content value.
                switch ((SupportAlert.Content)index)
                {
                    case SupportAlert.Content.CONTACT:
                        OpenContact();
                        break;
                    case SupportAlert.Content.REQUEST:
                        OpenRequest();
                        break;
                    case SupportAlert.Content.RULE:
                        OpenRuleWebView();
                        break;
                    case SupportAlert.Content.CLEAR_ALL_CACHE:
                        ConfirmClearAllCache();
                        break;
                    case SupportAlert.Content.CLEAR_UNUSED_CACHE:
                        ConfirmClearUnusedCache();
                        break;
                    case SupportAlert.Content.PURCHASE_COMPLETE:
                        StartPurchaseRecoveryCheck();
                        break;
                }
            });
        }

        private void StartPurchaseRecoveryCheck()
        {
            PurchaseRecoveryCheckController controller = null;
            // The controller variable is assigned before Appear runs, so the close callback can
            // destroy its own controller.
            controller = new PurchaseRecoveryCheckController(mContainer_mc.stage, true, true, false, (isRecoveryed) =>
            {
                controller.Destroy();
                controller = null;
            });

            controller.Appear();
        }

        private void PresentChangeDeviceWebView()
        {
            SDKWrapper.Instance.SwitchAccount();
        }

        private void StartSNSLink()
        {
            LockStage();

            var helper = new LoginHelper();
            // The stage stays locked until either callback runs. On success, the change-device
            // menu web view is opened.
            helper.RetrieveSession(false,
                () =>
                {
                    UnlockStage();

                    ModalWebViewController controller = null;
                    controller = new ModalWebViewController(mContainer_mc.stage, Content.WEBVIEW_CHANGE_DEVICE_MENU, null, param =>
                    {
                        controller.Destroy();
                        controller = null;
                    });
                    controller.Appear(true);
                },
                (apiError) =>
                {
                    UnlockStage();
                    AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, null, "關閉");
                });
        }

        private void ConfirmClearUnusedCache()
        {
            UnityUtils.StartCoroutine(CacheClearController.StartClearUnusedAssets(mContainer_mc.stage));
        }

        private void ConfirmClearAllCache()
        {
            UnityUtils.StartCoroutine(CacheClearController.StartClearAll(mContainer_mc.stage));
        }

        private void CreateInputPasscodeAlert()
        {
            InputPasscodeAlert alert = null;

            // The lambda reads the alert through the captured variable, which is assigned before
            // the alert is shown.
            alert = new InputPasscodeAlert((IAlert sender, int index) =>
            {
                if (alert.IsSelectPositive)
                {
                    RegisterDeviceWithPasscode(alert.ContactId, alert.Passcode);
                }
                else
                {
                    mTopView_mc.ShowUI = true;
                }
            });
            alert.ShowAt(mContainer_mc, "sfx_sys005");
        }

        private IEnumerator RetrieveSession(bool forceCreate)
        {
            // LoadView is asynchronous, so start may be pressed before the top view exists. This
            // loop waits for it one frame at a time.
            while (mTopView_mc == null)
            {
                yield return null;
            }

            LockStage();
            if (mTopView_mc != null)
                mTopView_mc.ShowUI = false;
            mLoginHelper = new LoginHelper();
            // The session is always requested with the ICAN type and without forcing a logout.
            var snsType = SNSType.ICAN;
            var forceLogout = false;

            mLoginHelper.RetreiveSessionWithSNSType(snsType, forceLogout, SuccessChangeDevice,
            (apiError) =>
            {
                // The unlock and any alert run 200 units after the error arrives, not immediately.
                Timer.SetTimeout(200, () =>
                {
                    UnlockStage();
                    // An unknown ICAN id marks the account for linking after login. The alert's
                    // callback then asks LoginHelper to create a new user.
                    if (apiError.Status == APIStatus.ERRORS_ADDDEVICE_NOSUCHICANID)
                    {
                        needLinkICAN = true;
                        AlertsFactory.DownloadFile(mContainer_mc.stage, 
                            (alert,index)=>{
                                mLoginHelper.CreateNewUser();
                            });
                    }
                    else
                    {
                      AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (i, index) =>
                        {
                          if (mTopView_mc != null)
                            mTopView_mc.ShowUI = true;
                        }, "關閉");
                    }
                });
            });
        }

        private void RegisterDeviceWithPasscode(string contactId, string passcode)
        {
            LockStage();
            mTopView_mc.ShowUI = false;
            mLoginHelper = new LoginHelper();
            mLoginHelper.RetrieveSessionWithPasscode(contactId, passcode, SuccessChangeDevice, (apiError) =>
            {
                UnlockStage();
                AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (sender, index) =>
                {
                    mTopView_mc.ShowUI = true;
                }, "關閉");
            });
        }

        private void AddDeviceWithSNS(SNSType snsType, bool forceLogout = false)
        {
            LockStage();
            mTopView_mc.ShowUI = false;
            mLoginHelper = new LoginHelper();
            mLoginHelper.RetreiveSessionWithSNSType(snsType, forceLogout, SuccessChangeDevice,
            (apiError) =>
            {
                Timer.SetTimeout(200, () =>
                {
                    UnlockStage();
                    // When the status means an SNS login is needed, the user is asked to confirm.
                    // Confirming calls this method again with forceLogout set; declining shows the
                    // UI again.
                    if (APIStatusHelper.IsRequireSNSLogin(snsType, apiError.Status))
                    {
                        AlertsFactory.CreateConfirmSNSLink(mContainer_mc.stage, snsType, (sender, index) =>
                        {
                            if (sender.IsSelectPositive)
                            {
                                AddDeviceWithSNS(snsType, forceLogout: true);
                            }
                            else
                            {
                                mTopView_mc.ShowUI = true;
                            }
                        });
                    }
                    else
                    {
                        AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (sender, index) =>
                        {
                            mTopView_mc.ShowUI = true;
                        }, "關閉");
                    }
                });
            }
            );
        }

        private void LockStage()
        {
            ApplicationUtils.LockStage(mContainer_mc.stage, true, true);
        }

        private void UnlockStage()
        {
            ApplicationUtils.UnlockStage(mContainer_mc.stage);
        }

        /// <summary>
        /// Passed as the success callback for each session request: it unlocks the stage and then
        /// continues the login chain.
        /// </summary>
        private void SuccessChangeDevice()
        {
            UnlockStage();
            LoginSuccess();
        }

        private void LoginSuccess()
        {
            // Logs an "ican_login" event with the account field parsed from the SDK's login data.
            var data = SimpleJSON.JSONNode.Parse(SDKWrapper.Instance.GetLoginData());
            SDKWrapper.Instance.LogEvents("ican_login", data["account"], 0);
            if (needLinkICAN)
            {
                needLinkICAN = false;
                // User data is loaded after LinkICan returns, whatever its result.
                mLoginHelper.LinkICan((APIError result) =>
                {
                    RetrieveUserData();
                });
            }
            else
            {
                RetrieveUserData();
            }
        }

        private void RetrieveUserData()
        {
            LockStage();

            // On error, closing the alert calls this method again, so the loop repeats until the
            // data loads.
            UserManager.Instance.RetrieveUserData((apiError) =>
            {
                UnlockStage();

                if (apiError == null)
                {
                    Complete();
                }
                else
                {
                    AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (alert, index) =>
                    {
                        RetrieveUserData();
                    }, "關閉");
                }
            }, false);
        }

        private void Complete()
        {
            // Destroy nulls the callback, so it is checked before being called.
            if (mLoginCallback != null)
            {
                mLoginCallback();
            }
        }
        private void LoginFailure(APIError apiError)
        {
            UnlockStage();
            mTopView_mc.ShowUI = true;

            // Another active session leads to a choice: retry the session or quit the app. A
            // mismatched player id only shows an alert. Any other error retries the session once
            // the alert closes.
            if (APIStatusHelper.IsOtherSession(apiError.Status))
            {
                AlertsFactory.CreateSessionExistOther(mContainer_mc.stage, apiError, (alert, index) =>
                {
                    if (alert.IsSelectPositive)
                    {
                        UnityUtils.StartCoroutine(RetrieveSession(true));
                    }
                    else
                    {
                        ApplicationMain.Instance.Quit();
                    }
                });
            }
            else if (APIStatusHelper.IsMismatchPlayerId(apiError.Status))
            {
                AlertsFactory.CreateMismatchPlayerId(mContainer_mc.stage, apiError);
            }
            else
            {
                AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (alert, index) =>
                {
                    UnityUtils.StartCoroutine(RetrieveSession(false));
                }, "關閉");
            }
        }

        private void AddChangeDeviceNotes()
        {
            ModalWebViewController modal = null;
            // Closing this modal destroys it and then opens the account switch.
            modal = new ModalWebViewController(mContainer_mc.stage, Content.WEBVIEW_CHANGE_DEVICE_ALERT_NO_BACK_BUTTON, null, param =>
                {
                    modal.Destroy();
                    modal = null;

                    PresentChangeDeviceWebView();
                });
            modal.Appear(true);
        }

        private IEnumerator InitGooglePlay()
        {
            AddGooglePlayConnectionCallback();

            var isConnected = GooglePlayService.IsConnected;
            // Connects automatically only on the first initialization, when not already connected
            // and the sign-in or auto sign-in flag is set. In every other case the button is just
            // updated to the current state.
            if (mIsInitedGooglePlayService == false && GooglePlayService.CheckSigninFlag() && !isConnected)
            {
                ConnectGooglePlay(false);
            }
            else if (mIsInitedGooglePlayService == false && GooglePlayService.CheckAutoSigninFlag() && !isConnected)
            {
                ConnectGooglePlay(false);
            }
            else
            {
                OnPlayerConnectionUpdated(isConnected);
            }

            mIsInitedGooglePlayService = true;
            yield break;
        }

        private void AddGooglePlayConnectionCallback()
        {
            GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
            GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
            GooglePlayConnection.ActionConnectionResultReceived += OnConnectionResultReceived;
        }

        private void RemoveGooglePlayConnectionCallback()
        {
            // Handlers are removed only while the connection object still exists.
            if (GooglePlayConnection.IsDestroyed == false)
            {
                GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
                GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
                GooglePlayConnection.ActionConnectionResultReceived -= OnConnectionResultReceived;
            }
        }

        private void ConnectGooglePlay(bool requiresAchievementDisplay)
        {
            mGoogleAchievementDisplayFlag = requiresAchievementDisplay;

            var isConnected = GooglePlayService.IsConnected;
            // Connected with the flag set: the achievements open at once. Not connected: a
            // connection starts and the flag is kept for later. Connected without the flag:
            // nothing happens.
            if (isConnected && mGoogleAchievementDisplayFlag)
            {
                ShowGoogleAchievementIfRequired();
            }
            else if (isConnected == false)
            {
                GooglePlayConnection.instance.connect();
            }
        }

        private void OnConnectionResultReceived(GooglePlayConnectionResult result)
        {
            // A failed connection result is handled the same way as a disconnect, so the button
            // and the stored sign-in flag show the signed-out state.
            if (result.IsSuccess)
            {
                ShowGoogleAchievementIfRequired();
            }
            else
            {
                OnPlayerDisconnected();
            }
        }

        private void OnPlayerConnected()
        {
            OnPlayerConnectionUpdated(true);
        }

        private void OnPlayerDisconnected()
        {
            OnPlayerConnectionUpdated(false);
        }

        private void OnPlayerConnectionUpdated(bool connected)
        {
            mTopView_mc.UpdateSigninServiceBtn(connected);
            // Saves the connection state as the sign-in flag, which InitGooglePlay reads on the
            // next first-time setup.
            GooglePlayService.UpdateSigninFlag(connected);

            if (connected && mGoogleAchievementDisplayFlag)
            {
                ShowGoogleAchievementIfRequired();
            }
        }

        private void ShowGoogleAchievementIfRequired()
        {
            if (!mGoogleAchievementDisplayFlag)
            {
                return;
            }
            
            // If the connection has dropped, the method reconnects with the flag still set, and
            // the achievements open from a later connection event.
            if (GooglePlayService.IsConnected == false)
            {
                ConnectGooglePlay(true);
                return;
            }

            GooglePlayManager.instance.ShowAchievementsUI();
            // Clearing the flag after showing makes each request open the achievements UI once.
            mGoogleAchievementDisplayFlag = false;
        }

        private void OpenContact()
        {
            var URL_POST = "https://m.support-portal.example/member/site/sitelogin?rurl=//m.support-portal.example/kf/question/";
            UnityEngine.Application.OpenURL(URL_POST);
        }

        private void OpenRequest()
        {
            // The mail app opens only if the user confirms; the request mail is built from the
            // stored user id.
            AlertsFactory.CreateConfirmMailApp(mContainer_mc.stage, (alert, index) =>
                                               {
                                                   if (alert.IsSelectPositive)
                                                   {
                                                       ApplicationUtils.OpenMailAppForRequest(UserPrefs.UserId, "title");
                                                   }
                                               });
        }

        private void OpenRuleWebView(Action<object> closeCallback = null)
        {
            ModalWebViewController controller = null;
            // The optional closeCallback receives the web view's close parameter after the
            // controller has been destroyed.
            controller = new ModalWebViewController(mContainer_mc.stage, Content.WEBVIEW_RULE, null, param =>
            {
                controller.Destroy();
                controller = null;

                if (closeCallback != null) closeCallback(param);
            });
            controller.Appear(true);
        }
    }
}
