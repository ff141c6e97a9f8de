/*
 * Shows a web page inside the app with a footer holding close and reload buttons, and acts on
 * commands the page sends back. The page sends messages as strings like a URL path with a query.
 * OnCallFromJS splits each one into a name and a key/value map, and ExecuteJSCallback dispatches
 * on the name: sharing, mail, clipboard, navigation, session refresh, or a subclass hook for
 * unknown names. ShowIndicator and HideIndicator are paired: loading disables the reload button
 * and finishing enables it. The web view is hidden whenever any alert appears and shown again by
 * the handler that closes that alert. After an expired session, a fresh session is fetched and
 * either the page is reloaded or the new session is pushed into the page.
 */
using pumpkin.display;

using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Logger;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Helpers;

using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public abstract class AbstractWebViewController : AppViewController
    {
        private WebView mWebView_mc;

        private UIShiftDownButton mCloseButton;
        private UIShiftDownButton mReloadButton;

        private System.Action<object> mCloseCallback;

        private ActivityIndicator mIndicator_mc;
 
        public AbstractWebViewController(DisplayObjectContainer container, string url, Action<object> closeCallback) : base(container)
        {
            WebViewURL = url;
            mCloseCallback = closeCallback;
            // Subscribes to a static event. Destroy is the only place that unsubscribes, so the
            // controller stays referenced until it is destroyed.
            AbstractAlert.AlertEvent += OnAlertEvent;
        }

        public string WebViewURL { get; set; }
        public string Hash { get; set; }

        public SimpleJSON.JSONNode Context { get; set; }

        protected bool IsDestroy { get; private set; }

        #region AppViewController
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // Only the footer is added here. The web view itself appears only when Show or
            // AddWebView is called.
            AddFooter();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            RemoveWebView();
        }

        public override void Destroy()
        {
            // Set first, so subclasses can check IsDestroy from callbacks that arrive during or
            // after teardown.
            IsDestroy = true;

            AbstractAlert.AlertEvent -= OnAlertEvent;

            RemoveWebView();

            // AddFooter creates both buttons together, so checking the close button also covers
            // the reload button.
            if(mCloseButton != null)
            {
                mCloseButton.Destroy();
                mCloseButton = null;

                mReloadButton.Destroy();
                mReloadButton = null;
            }

            base.Destroy();
        }
        #endregion AppViewController

        protected bool WebViewHidden
        {
            set
            {
                // No-op when no web view exists, so callers can toggle visibility without checking
                // first.
                if (mWebView_mc == null)
                {
                    return;
                }
                mWebView_mc.Hidden = value;
            }
        }

        protected void LockStage()
        {
            ApplicationUtils.LockStage(mContainer_mc.stage, true, true);
        }

        protected void UnlockStage()
        {
            ApplicationUtils.UnlockStage(mContainer_mc.stage);
        }

        protected bool LockedStage
        {
            get
            {
                return ApplicationUtils.LockedStage(mContainer_mc.stage);
            }
        }

        protected virtual void Show()
        {
            AddWebView();
        }

        protected void AddWebView()
        {
            // Disables reload until the page reports it has loaded through hideIndicator.
            ShowIndicator();
            // Destroys any earlier web view, so only one is ever attached.
            RemoveWebView();

            mWebView_mc = new WebView(OnCallFromJS, OnWebViewError);
            mView_mc.addChild(mWebView_mc);

            // The user session goes to the page only for URLs that UrlUtils says need it; other
            // pages get null.
            string session = UrlUtils.IsRequiredSession(WebViewURL) ? UserManager.Instance.Session.Session : null;
            mWebView_mc.Show(WebViewURL, Hash, 0f, LayoutUtils.WEBVIEW_FOOTER_H_WEBVIEW, session);
        }

        protected void ShowIndicator()
        {
            // Returns early when the view is not loaded, and then also leaves the reload button
            // untouched.
            if (mView_mc == null)
            {
                return;
            }

            ApplicationUtils.ShowIndicator();
            ReloadButtonEnabled = false;
        }

        protected void Close(object param = null)
        {
            // Clears the loading indicator before handing control to the owner, which may tear
            // this controller down.
            HideIndicator();

            if (mCloseCallback != null)
            {
                mCloseCallback(param);
            }
        }

        /// <summary>
        /// Hook for message names the base switch does not handle. The returned string is passed to
        /// WebPageViewLogger as the value to log for callFrom.
        /// </summary>
        protected virtual string DelegateJSCallback(string callFrom, string message, Dictionary<string, string> messageParams) { return null; }

        #region Local

        protected void Reload()
        {
            ShowIndicator();
            // Stays hidden until the reloaded page sends hideIndicator again.
            WebViewHidden = true;
            mWebView_mc.EvaluateJS("reload()");
        }

        private void RemoveWebView()
        {
            if(mWebView_mc != null)
            {
                mWebView_mc.Destroy();
                // Destroyed before being detached and cleared, so later calls see null and do
                // nothing.
                mView_mc.removeChild(mWebView_mc);
                mWebView_mc = null;
            }
        }

        private void AddFooter()
        {
            MovieClip footer_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WebViewFooter");
            mView_mc.addChild(footer_mc);

            LayoutUtils.FitToStageWidth(footer_mc);

            // Pins the footer to the bottom of the stage. For example, with a stage height of 1136
            // and a footer 96 high, y becomes 1040.
            footer_mc.y = LayoutUtils.STAGE_H - footer_mc.height;

            MovieClip closeBtn_mc = footer_mc.AsMovieClip("close_btn");
            mCloseButton = new UIShiftDownButton(closeBtn_mc, (sender) =>
            {
                Close();
            });

            MovieClip reloadBtn_mc = footer_mc.AsMovieClip("reload_btn");
            mReloadButton = new UIShiftDownButton(reloadBtn_mc, (sender) =>
            {
                Reload();
            });
            // Reload stays off until the first page load finishes and HideIndicator enables it.
            ReloadButtonEnabled = false;
        }

       
        private void OnCallFromJS(string message)
        {
            Dictionary<string, string> messageParams = null;
            
            // Always a map, empty when the message has no query. ExecuteJSCallback can therefore
            // call ContainsKey on it without a null check.
            messageParams = new Dictionary<string, string>();
            if (message.IndexOf("?") != -1)
            {
                var components = message.Split('?');
                message = components[0];
                string array = components[1];
                // Any further '?' belongs to the query and is put back. For "m?a=1?2" the name is
                // "m" and the query is "a=1?2".
                for(int i = 2; i < components.Length; i++)
                {
                    array = array + "?" + components[i];
                }

                var params_ = array.Split('&');

                for (int i = 0; i < params_.Length; ++i)
                {
                    // For "url=a%3Db" the key is "url" and the value unescapes to "a=b". The
                    // placeholder tokens below then turn into '?', '&' and '='. Each pair needs an
                    // '=' because index 1 is read.
                    var components_ = params_[i].Split('=');
                    string key = System.Uri.UnescapeDataString(components_[0]);
                    string val = System.Uri.UnescapeDataString(components_[1]);

                    key = key.Replace("____hatena____", "?");
                    key = key.Replace("____andand____", "&");
                    key = key.Replace("_____eq_____", "=");

                    val = val.Replace("____hatena____", "?");
                    val = val.Replace("____andand____", "&");
                    val = val.Replace("_____eq_____", "=");

                    // Extra '=' pieces are added back raw, after unescaping. "k=x=y" gives the
                    // value "x=y".
                    for (int j = 2; j < components_.Length; j++)
                    {
                        val = val + "=" + components_[j];
                    }

                    // Add is used, so each key may appear only once in a message.
                    messageParams.Add(key, val);
                }
            }

            ExecuteJSCallback(message, messageParams);
        }

        private bool ReloadButtonEnabled
        {
            get
            {
                if(mReloadButton != null)
                {
                    return mReloadButton.Enabled;
                }
                else
                {
                    // Reports disabled when the footer has not been built yet.
                    return false;
                }
            }

            set
            {
                if(mReloadButton != null)
                {
                    mReloadButton.Enabled = value;
                }
            }
        }

        private string BuildEvaluateJSFunc(string funcName, JSONNode json)
        {
            if (string.IsNullOrEmpty(funcName))
            {
                return null;
            }

            string func = "(";
            if(json != null)
            {
                // Re-parses the JSON, so removing "key" works on a separate tree and Context keeps
                // its key.
                json = JSONNode.Parse(json.ToString());
                string key = json["key"].Value;
                json.Remove("key");

                func += "'" + key + "', ";
                // Context {"key":"k","n":1} with callback "cb" gives cb('k', '{"n":1}'), in
                // SimpleJSON's string form. A null Context gives cb().
                func += "'" + json.ToString() + "'";
            }
            func += ")";
            return funcName + func;
        }

        private void ExecuteJSCallback(string message, Dictionary<string, string> messageParams)
        {
            // Share logging by "type" runs before and apart from the command switch below.
            if (messageParams.ContainsKey("type"))
            {
                switch (messageParams["type"])
                {
                    case "friendIntroduce":
                        WebPageViewLogger.SendFriendInviteLog(message);
                        break;
                    case "customBattle":
                        WebPageViewLogger.SendCustomBattleShareLog(message);
                        break;
                    default:
                        break;
                }
            }
            
            string url = null;
            string callFrom = null;

            // callFrom is optional and stays null when absent. It only selects what
            // WebPageViewLogger records.
            if (messageParams != null && messageParams.ContainsKey("callFrom"))
            {
                callFrom = messageParams["callFrom"];
            }

            switch (message)
            {
                // The page signals it has loaded. The web view is shown unless an alert is up, and
                // the current host and session are then pushed into the page.
                case "hideIndicator":
                    HideIndicator();

                    if(!Alerts.Alert.IsActive)
                    {
                        WebViewHidden = false;
                    }
                    
                    CallSetSessionJS();
                    break;
                case "close":
                    Close();
                    break;
                case "getContext":
                    // Nothing is sent back when the page gives no callback name.
                    if(messageParams.ContainsKey("callback"))
                    {
                        string func = BuildEvaluateJSFunc(messageParams["callback"], Context);
                        mWebView_mc.EvaluateJS(func);
                    }
                    break;
                // Only logs the share. Unlike the other share cases, it opens nothing.
                case "facebook":
                    // From here on, cases read their keys directly, so the page must send every
                    // key a case reads: url, msg, title, status, callbackurl or page.
                    url = messageParams["url"];

                    WebPageViewLogger.SendIfPossible(callFrom, url);
                    break;
                case "twitter":
                    url = messageParams["url"];
                    WebPageViewLogger.SendIfPossible(callFrom, url);

                    // The share text is the message, two spaces, then the URL, escaped as a whole
                    // into the intent's text parameter.
                    string twMessage = messageParams["msg"] + "  " + url;
                    string twUrl = "http://twitter.com/intent/tweet?text=" + System.Uri.EscapeDataString(twMessage);

                    Application.OpenURL(twUrl);
                    break;
                case "line":
                    url = messageParams["url"];
                    WebPageViewLogger.SendIfPossible(callFrom, url);

                    string lineMessage = messageParams["msg"] + "  " + url;
                    Application.OpenURL("http://line.me/R/msg/text/?" + System.Uri.EscapeDataString(lineMessage));
                    break;
                case "mail":
                    ApplicationUtils.OpenMail(messageParams["title"], messageParams["msg"]);
                    break;
                case "extbrowser":
                    url = messageParams["url"];
                    WebPageViewLogger.SendIfPossible(callFrom, url);
                    // The page's URL is escaped with EscapeUriString before being opened outside
                    // the app.
                    Application.OpenURL(System.Uri.EscapeUriString(url));
                    break;
                case "copy":
                    CopyToClipboard(messageParams["msg"]);
                    break;
                case "session":
                    // session reloads the page at callbackurl after a session refresh.
                    // updateSession keeps the page and passes it the new session.
                    OnSessionFromJS(messageParams["status"], messageParams["callbackurl"]);
                    break;
                case "updateSession":
                    OnUpdateSessionFromJS(messageParams["status"], messageParams["callbackurl"]);
                    break;
                case "moveTo":
                    string page = messageParams["page"];
                    WebPageViewLogger.SendIfPossible(callFrom, page);
                    MoveTo(page);
                    break;
                case "retriveData":
                    UserManager.Instance.RetrieveUserData();
                    break;
                case "contact":
                    ApplicationUtils.OpenMailAppForContact(UserManager.Instance.User.UserId, callFrom);
                    break;

                case "changeDeviceAlert":
                    // Opens a second web view on top of this one through the navigation
                    // controller. Nothing happens without one.
                    PushWebViewController(Content.WEBVIEW_CHANGE_DEVICE_ALERT);
                    break;

                default:
                    string retString = DelegateJSCallback(callFrom, message, messageParams);
                    WebPageViewLogger.SendIfPossible(callFrom, retString);
                    break;
            }
        }

        private void CallSetSessionJS()
        {
            // Host and session are passed as two double-quoted JS string arguments.
            string func = "setSession(\"" + ApplicationSettings.APIMode.Host + "\",\"" + UserManager.Instance.Session.Session + "\")";
            mWebView_mc.EvaluateJS(func);
        }

        private void CallUpdateSessionJS(string url)
        {
            if (mWebView_mc != null)
            {
                WebViewHidden = false;
                string func = "updateSession(\"" + ApplicationSettings.APIMode.Host + "\",\"" + UserManager.Instance.Session.Session + "\",\"" + url + "\")";
                mWebView_mc.EvaluateJS(func);
            }
            else
            {
                // The web view may be gone by the time the session arrives. In that case the
                // controller closes instead of calling into the page.
                Close();
            }
        }

        private void OnWebViewError(string message)
        {
            HideIndicator();
            // Applied after HideIndicator, which would otherwise turn reload back on for a page
            // that failed.
            ReloadButtonEnabled = false;

            WebViewHidden = true;
            AlertsFactory.CreateNotFoundWebPage(mContainer_mc.stage, Title, (alert, index) =>
            {
                Close();
            });
        }

        private void OnSessionFromJS(string statusStr, string newUrl)
        {
            // The page is dropped at once. On expiry a new web view is built for newUrl; otherwise
            // only the error alert remains.
            RemoveWebView();

            APIStatus status = APIStatusHelper.ConvertStatus(statusStr);
            
            if(APIStatusHelper.IsSessionExpire(status))
            {
                RetrieveNewSession(()=>
                {
                    WebViewURL = newUrl;
                    AddWebView();
                });
            }
            else
            {
                OnWebPageStatusErrorFromJS(statusStr);
            }
        }

        private void OnUpdateSessionFromJS(string statusStr, string url)
        {
            HideIndicator();
            // The web view stays hidden until CallUpdateSessionJS shows it again with the new
            // session.
            WebViewHidden = true;

            APIStatus status = APIStatusHelper.ConvertStatus(statusStr);

            if (APIStatusHelper.IsSessionExpire(status))
            {
                RetrieveNewSession(()=>
                {
                    CallUpdateSessionJS(url);
                });
            }
            else
            {
                OnWebPageStatusErrorFromJS(statusStr);
            }
        }

        private void OnWebPageStatusErrorFromJS(string status)
        {
            // Unlocks first, because this path can follow a session request that locked the stage.
            UnlockStage();
            RemoveWebView();
            HideIndicator();

            Alerts.Alert.Create(mContainer_mc.stage,
                "錯誤",
                "無法顯示頁面。\n\n[" + status + "]",
                (alert, index) =>
                {
                    Close();
                },
                "關閉",
                "sfx_sys005");
        }

        private void RetrieveNewSession(Action callback)
        {
            // The stage stays locked during the request. callback runs from the completion action
            // passed as the second argument, after unlocking.
            LockStage();
            UserManager.Instance.RetrieveNewSession(null, ()=>
            {
                UnlockStage();

                if(callback != null)
                {
                    callback();
                }
            });
        }

        private void MoveTo(string page)
        {
            // Any page name that contains "charaDetail" goes to the card detail screen; every
            // other name jumps to content.
            if(page.IndexOf("charaDetail") != -1)
            {
                PresentCharaDetail(page);
            }
            else
            {
                MoveToContent(page);
            }
        }

        private void MoveToContent(string page)
        {
            // The stage is read before Close, so the jump still has a stage even if the close
            // callback tears the view down.
            Stage stage = mView_mc.stage;

            // For "twitter" the web view stays open while the jump happens.
            if (page != "twitter")
            {
                Close();
            }

            MainSceneHelper.JumpToContent(stage, page);
        }

        #region ChangeTopWebViewController
        private void ChangeTopWebViewController(Content content, string url = null)
        {
            if (NavigationController == null)
            {
                Close();
                return;
            }

            ModalWebViewController modalWebViewController_ = NavigationController as ModalWebViewController;
            modalWebViewController_.PresentTopWebViewController(content, url);
        }

        private void PushWebViewController(Content content, Action<object> closeCallback = null)
        {
            if(NavigationController == null)
            {
                return;
            }
            
            WebViewController control = WebViewFactory.Create(mContainer_mc, content, (param)=>
            {
                // The caller's action runs first, and then the pushed controller is popped.
                if(closeCallback != null)
                {
                    closeCallback(param);
                }
                NavigationController.PopViewController();
            });
            NavigationController.PushViewController(control);
        }
        #endregion ChangeTopWebViewController

        protected void CopyToClipboard(string message)
        {
            ClipboardPlugin.Copy(message);

            // Hidden while the copy alert is up and shown again when it closes.
            WebViewHidden = true;
            AlertsFactory.CreateClipboardCopy(mContainer_mc.stage, (alert, index) =>
            {
                WebViewHidden = false;
            });
        }

        protected void HideIndicator()
        {
            ApplicationUtils.HideIndicator();
            // Re-enables reload. ShowIndicator is the matching call that disables it.
            ReloadButtonEnabled = true;
        }


        #region AlertSwitching
        private void OnAlertEvent(object sender, AlertEventArgs args)
        {
            // Only an alert appearing is handled. The web view becomes visible again through the
            // handler that closes each alert.
            if (args.IsAppear)
            {
                HideIndicator();
                WebViewHidden = true;
            }
        }
        #endregion AlertSwitching

        #region SpecificScreen
        private void PresentCharaDetail(string page)
        {
            string[] components = page.Split('/');
            // "charaDetail/123" splits into two parts and gives the card id "123". "charaDetail"
            // alone or "charaDetail/a/b" leads to the error alert.
            string referenceCardId = (components.Length == 2) ? components[1] : null;

            if (components.Length != 2 || string.IsNullOrEmpty(referenceCardId))
            {
                Alerts.Alert.Create(CameraHelper.AlertLayer, "錯誤", @"無法前往指定的畫面" + "\n" + page, (sender, index) =>
                {
                    // The page stays usable after the error, so only visibility is restored.
                    WebViewHidden = false;
                }, "關閉", "sfx_sys005");

                return;
            }

            // Hidden while the card detail is presented and shown again when it closes.
            WebViewHidden = true;
            PresentReferenceCardDetail(referenceCardId, ()=>
            {
                WebViewHidden = false;
            });
        }
        #endregion SpecificScreen
        #endregion Local
    }
}
