/*
 * Root screen of the menu tab, which routes every entry to a destination. Appear, and taps on the
 * top view, go through ReadyToContent. That stores the destination and runs StartAppearTask, which
 * performs a one-time sequence of asset, login bonus and news checks and bundle loading with the
 * scene locked. After that sequence, ConnectPvP runs and MoveToContent dispatches on the stored
 * destination. MoveToContent pushes a screen, opens a modal or web page, or builds the scrolling
 * top view. The top view's scroll offset is saved in Disappear and restored in AddTopView, and
 * modals that close through OnCloseModalWebView rebuild the top view when it is absent.
 */
using System;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Logger;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class MenuTopViewController : AppViewController
    {
        /// <summary>
        /// Scroll offset captured on Disappear; before any capture it stays float.MaxValue, which
        /// AddTopView passes to ScrollTo unchanged.
        /// </summary>
        private float mScrollY = float.MaxValue;
        /// <summary>
        /// Set once the appear sequence finishes; from then on StartAppearTask calls its callback
        /// directly.
        /// </summary>
        private bool mIsCompletedAppearTask = false;
        private ImmutableMenuTopBannerModel mCurrentDisplayBanner;
        private MenuTopView mTopView_mc;

        public MenuTopViewController(DisplayObjectContainer container)
            : base(container)
        {
            Content = Content.MENU_TOP;
            Title = "選單";

            // The banner is picked once, from the user's join time and the current API time, and
            // kept for this controller's lifetime; PresentMenuBannerController opens its Link.
            mCurrentDisplayBanner = StaticData.Instance.MenuTopBannerList.GetCurrentBanner(UserManager.Instance.User.JoinTime, APIClock.Instance.Now);

            UserManager.Instance.UpdateUserDataEvent += new System.EventHandler<UserDataUpdateEventArgs>(OnUpdateUserData);
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // The handler was already added in the constructor, so removing before adding keeps
            // exactly one subscription however many times Appear runs.
            UserManager.Instance.UpdateUserDataEvent -= new System.EventHandler<UserDataUpdateEventArgs>(OnUpdateUserData);
            UserManager.Instance.UpdateUserDataEvent += new System.EventHandler<UserDataUpdateEventArgs>(OnUpdateUserData);

            NavigationController.NavigationBar.Hidden = false;

            // UNKNOWN means this screen's own content, MENU_TOP, which builds the top view.
            ReadyToContent(destinationContent == Content.UNKNOWN ? Content : destinationContent);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            NavigationController.NavigationBar.y = 0;

            if (mTopView_mc != null)
            {
                // Saved before RemoveTopView destroys the view, so the next AddTopView returns to
                // the same offset.
                mScrollY = mTopView_mc.ScrollY;
            }

            RemoveTopView();

            UserManager.Instance.UpdateUserDataEvent -= new System.EventHandler<UserDataUpdateEventArgs>(OnUpdateUserData);
        }

        public override void Destroy()
        {
            UserManager.Instance.UpdateUserDataEvent -= new System.EventHandler<UserDataUpdateEventArgs>(OnUpdateUserData);

            RemoveTopView();

            NavigationController.NavigationBar.y = 0;

            base.Destroy();
        }

        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.MENU;
        }

        private void ReadyToContent(Content content)
        {
            // Stored in a field because MoveToContent reads it only after the appear sequence,
            // which may complete later.
            mDestinationContent = content;

            // The bar stays hidden until the first appear sequence completes, and is visible for
            // every entry after that.
            NavigationController.NavigationBar.Hidden = !mIsCompletedAppearTask;

            StartAppearTask(delegate()
            {
                ConnectPvP();
                MoveToContent();
            });
        }

        private void StartAppearTask(System.Action completeCallback)
        {
            if (mIsCompletedAppearTask)
            {
                completeCallback();
                return;
            }

            MainScene.Instance.Lock(true);

            StopAppearTask();

            // Steps run in order, and the scene is unlocked only in the last one, so input stays
            // blocked through all loading. CheckNews receives true only when the destination is
            // this screen's own content.
            RunAppearTask(
                CheckAssetLastModified(),
                CheckLoginBonus(),
                CheckNews(mDestinationContent == Content),
                LoadSwfBundles(LinkageSWF.MENU),
                Routine.Func(delegate()
                {
                    MainScene.Instance.Unlock();
                    mIsCompletedAppearTask = true;
                    completeCallback();
                }));
        }

        private void MoveToContent()
        {
            // Destinations not listed do nothing. Only MENU_TOP builds the top view; entering at
            // another destination, for example FRIEND_LIST, pushes that screen with no top view
            // behind it.
            switch (mDestinationContent)
            {
                case Content.MENU_TOP:
                    AddTopView();
                    break;

                case Content.WEBVIEW_MENU_BANNER:
                    PresentMenuBannerController();
                    break;

                case Content.USER_INFO:
                    PushUserInfoViewController();
                    break;

                case Content.MESSAGES:
                    PushMessagesViewController();
                    break;

                case Content.WEBVIEW_HELP:
                    PresentHelpViewController();
                    break;

                case Content.CONTACT:
                    OpenContact();
                    break;

                case Content.REQUEST:
                    OpenRequest();
                    break;

                case Content.WEBVIEW_CHANGE_DEVICE_MENU:
                    PresentChangeDeviceViewController();
                    break;

                case Content.WEBVIEW_LAW:
                    PresentLawViewController();
                    break;

                case Content.WEBVIEW_PRIVACY_POLICY:
                    PresentPrivacyPolicyViewController();
                    break;

                case Content.WEBVIEW_RULE:
                    PresentRuleViewController();
                    break;

                case Content.WEB_SITE:
                    OpenWebSite();
                    break;

                case Content.TWITTER:
                    OpenTwitter();
                    break;

                case Content.LINE:
                    OpenLine();
                    break;

                case Content.WIKI:
                    OpenWiki();
                    break;

                case Content.MIRRATIV:
                    OpenMirrativ();
                    break;

                case Content.WEBVIEW_COPYRIGHTS:
                    PresentCopyrightsViewController();
                    break;

                case Content.FRIEND_LIST:
                    PushFriendListViewController();
                    break;

                case Content.WEBVIEW_INTRODUCE_CAMPAIGN:
                    PresentIntroduceWebViewController();
                    break;

                case Content.FRIEND_REQUEST_LIST:
                    PushRequestListViewController();
                    break;

                case Content.FRIEND_SEARCH:
                case Content.FRIEND_APPLY:
                    PushSearchViewController();
                    break;

                case Content.PURCHASE_STAR_PIECE:
                    PresentModalPurchaseController(false, true, null, Content.UNKNOWN, null);
                    break;

                case Content.ADD_MAX_BOX_SLOT:
                    // ConnectPvP runs again once the item use finishes, whether or not it
                    // succeeded.
                    UseAddMaxBoxSlot(null, delegate (bool success)
                    {
                        ConnectPvP();
                    });
                    break;

                case Content.RECOVERY_STAMINA:
                    UseStaminaRecovery(null, StaminaRecoveryReason.UNKNOWN, delegate (bool success)
                    {
                        ConnectPvP();
                    });
                    break;

                case Content.TITLE:
                    MainScene.Instance.BackToTitle(TabContent.MENU, false);
                    break;

                case Content.WEBVIEW_NEWS:
                    PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_NEWS, null, null);
                    break;

                case Content.WEBVIEW_REVERSI_CHANNEL:
                    PresentReversiChannel(null);
                    break;

                case Content.GIFTBOX:
                    PresentGiftBoxModalViewController();
                    break;

                case Content.MISSION:
                    PresentMissionModalViewController();
                    break;

                case Content.OTHELLOTO_TOP:
                    // The Othelloto screen is pushed with only its view controller, unlike the
                    // Push helpers below that pass UNKNOWN and null.
                    NavigationController.PushViewController(new OthellotoTopViewController(NavigationController.ContentView));
                    break;

                case Content.REFERENCE:
                    PushReferenceViewController();
                    break;

                case Content.FAVORITE:
                    PresentFavoriteCardBoxViewController();
                    break;

                case Content.QR_CODE:
                    PushQRCodeViewController();
                    break;

                case Content.FACEBOOK:
                    // ソーシャル
                    PresentModalWebViewController(
                        CameraHelper.ModalLayer,
                        Content.WEBVIEW,
                        StaticData.Instance.FacebookURL,
                        null
                    );
                    break;

                case Content.ICAN_PACK:
                    PresentModalWebViewController(
                        CameraHelper.ModalLayer,
                        Content.WEBVIEW,
                        StaticData.Instance.ICanPackURL,
                        null
                    );
                    break;

                case Content.ICAN_BIND_PHONE:
                    // 電話番号バインド
                    SDKWrapper.Instance.ShowMobileBindingStoryBoardWithViewController();
                    break;

                case Content.ICAN_BIND_ACCOUNT:
                    // アカウントバインド
                    var loginData = JSONNode.Parse(SDKWrapper.Instance.GetLoginData());
                    if (loginData["loginType"].Value == "4") // 4: Guest
                    {
                        SDKWrapper.Instance.ShowAccountBindingStoryBoardWithViewController();
                    }
                    else
                    {
                        // Non-guest users get a single-button alert whose callback does nothing,
                        // so closing it only dismisses it.
                        var alert = new Alert(null, "僅遊客需要綁定帳號", (IAlert sender, int index) =>
                        {
                        }, "關閉");
                        alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
                    }
                    break;
            }
        }

        private void AddTopView()
        {
            // The top view is the root of the tab, so the bar is shown without a back button.
            if (NavigationController != null)
            {
                NavigationController.NavigationBar.Hidden = false;
                NavigationController.NavigationBar.IsBackable = false;
            }

            // Clearing first keeps at most one top view attached.
            RemoveTopView();

            Rect rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            // Parallax rate scales with the available width against 1024; a 768-wide rect gives
            // 0.75.
            float parallaxInterlockScrollRate = rect.width / 1024f;
            mTopView_mc = new MenuTopView(rect, parallaxInterlockScrollRate, mCurrentDisplayBanner,
                delegate(Content content)
                {
                    // Taps on the top view re-enter ReadyToContent; the appear sequence is already
                    // done, so they dispatch at once.
                    ReadyToContent(content);
                });
            mView_mc.addChild(mTopView_mc);

            mTopView_mc.ScrollTo(mScrollY);
        }

        private void RemoveTopView()
        {
            if (mTopView_mc != null)
            {
                // The view is destroyed, detached and nulled, so RemoveTopView is harmless to call
                // again, as Disappear and Destroy both do.
                mTopView_mc.Destroy();
                mView_mc.removeChild(mTopView_mc);
                mTopView_mc = null;
            }
        }

        private void PushUserInfoViewController()
        {
            var viewController = new UserInfoViewController(NavigationController.ContentView);
            NavigationController.PushViewController(viewController, Content.UNKNOWN, null);
        }

        private void PushMessagesViewController()
        {
            var viewController = new MessageListViewController(NavigationController.ContentView);
            NavigationController.PushViewController(viewController, Content.UNKNOWN, null);
        }

        private void PresentChangeDeviceViewController()
        {
            PresentModalWebViewController(
                CameraHelper.ModalLayer,
                Content.WEBVIEW_CHANGE_DEVICE_MENU,
                null,
                OnCloseModalWebView
            );
        }

        private void PresentIntroduceWebViewController()
        {
            PresentModalWebViewController(
                CameraHelper.ModalLayer,
                Content.WEBVIEW_INTRODUCE_CAMPAIGN,
                null,
                OnCloseModalWebView
            );
        }

        private void OnCloseModalWebView(object param)
        {
            // Only when no top view exists, as after entering straight at a modal destination, is
            // the screen rebuilt at its own content; this also calls ConnectPvP again.
            if (mTopView_mc == null)
            {
                ReadyToContent(Content);
            }
        }

        private void PushFriendListViewController()
        {
            var viewController = new FriendListViewController(NavigationController.ContentView);
            NavigationController.PushViewController(viewController, Content.UNKNOWN, null);
        }

        private void PushRequestListViewController()
        {
            var viewController = new FriendRequestListViewController(NavigationController.ContentView);
            NavigationController.PushViewController(viewController, Content.UNKNOWN, null);
        }

        private void PushSearchViewController()
        {
            var viewController = new FriendSearchViewController(NavigationController.ContentView);
            NavigationController.PushViewController(viewController, Content.UNKNOWN, null);
        }

        private void PushReferenceViewController()
        {
            var viewController = new ReferenceViewController(NavigationController.ContentView);
            NavigationController.PushViewController(viewController, Content.UNKNOWN, null);
        }

        private void PresentFavoriteCardBoxViewController()
        {
            FavoriteModalNavigationController.Create(delegate (bool isUpdated)
            {
                // When the modal reports a change, string.Empty is saved as the favorite card uq
                // id.
                if (isUpdated == true)
                {
                    UserPrefs.SaveFavoriteCardUqId(string.Empty);
                }
            });
        }

        private void PushQRCodeViewController()
        {
            var viewController = new QRCodeViewController(NavigationController.ContentView);
            NavigationController.PushViewController(viewController, Content.UNKNOWN, null);
        }

        private void PresentMenuBannerController()
        {
            PresentModalWebViewController(
                CameraHelper.ModalLayer,
                Content.WEBVIEW,
                mCurrentDisplayBanner.Link,
                OnCloseModalWebView
            );
        }

        private void PresentHelpViewController()
        {
            PresentModalWebViewController(
                CameraHelper.ModalLayer,
                Content.WEBVIEW_HELP,
                null,
                OnCloseModalWebView
            );
        }

        private void PresentLawViewController()
        {
            PresentModalWebViewController(
                CameraHelper.ModalLayer,
                Content.WEBVIEW_LAW,
                null,
                OnCloseModalWebView
            );
        }

        private void PresentPrivacyPolicyViewController()
        {
            PresentModalWebViewController(
                CameraHelper.ModalLayer,
                Content.WEBVIEW_PRIVACY_POLICY,
                null,
                OnCloseModalWebView
            );
        }

        private void PresentRuleViewController()
        {
            PresentModalWebViewController(
                CameraHelper.ModalLayer,
                Content.WEBVIEW_RULE,
                null,
                OnCloseModalWebView
            );
        }

        private void PresentCopyrightsViewController()
        {
            PresentModalWebViewController(
                CameraHelper.ModalLayer,
                Content.WEBVIEW_COPYRIGHTS,
                null,
                OnCloseModalWebView
            );
        }

        private void PresentGiftBoxModalViewController()
        {
            // The badge count is ignored; closing is treated like a closed web view.
            GiftBoxModalNavigationController.Create((newBadgeCount) => OnCloseModalWebView(null));
        }

        private void PresentMissionModalViewController()
        {
            // Opened through a link (Lilia's panel, a notice); the tab named by the options first.
            MissionModalNavigationController.Create(false, CurrentNavigationOptions.MissionTabName, (selectedMission, newBadgeCount) => OnCloseModalWebView(null));
        }

        private void OpenWiki()
        {
            OpenURL(StaticData.Instance.WikiURL);
        }

        private void OpenMirrativ()
        {
            OpenURL(StaticData.Instance.MirrativURL);
        }

        private void OpenContact()
        {
            string url = "https://m.support-portal.example/member/site/login?rurl=//m.support-portal.example/kf/question/";
            // The contact page is opened directly, without the page-view logging that OpenURL
            // adds.
            Application.OpenURL(url);
        }

        private void OpenRequest()
        {
            AlertsFactory.CreateConfirmMailApp(CameraHelper.AlertLayer, (IAlert alert, int index) =>
            {
                // The mail app opens only on the positive choice, with the user's id and the
                // "menuBtn" source.
                if (alert.IsSelectPositive)
                {
                    ApplicationUtils.OpenMailAppForRequest(UserManager.Instance.User.UserId, "menuBtn");
                }
            });
        }

        private void OpenWebSite()
        {
            OpenURL(StaticData.Instance.WebsiteURL);
        }

        private void OpenTwitter()
        {
            OpenURL(StaticData.Instance.TwitterURL);
        }

        private void OpenLine()
        {
            OpenURL(StaticData.Instance.LineURL);
        }

        private void OpenURL(string url)
        {
            // Each link opened through here is first logged with the "menuBtn" source, then opened
            // outside the app.
            WebPageViewLogger.SendIfPossible("menuBtn", url);
            Application.OpenURL(url);
        }

        private void OnUpdateUserData(object sender, UserDataUpdateEventArgs args)
        {
            // User data updates refresh only an existing top view; a view built later by
            // AddTopView is created from scratch anyway.
            if (mTopView_mc != null)
            {
                mTopView_mc.Update();
            }
        }
    }
}
