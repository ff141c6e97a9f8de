/*
 * Builds every modal dialog the game shows, so callers get a ready alert from a single static call
 * and never assemble titles, messages or button labels themselves. Most methods turn
 * AlertDefinition enum keys into text through the private ToTitle, ToMessage and ToLabel wrappers,
 * fill placeholders with string.Format, and pass the result to Alert.Create or LawAlert.Create.
 * Dialogs with their own layout or input fields are built as dedicated alert classes, then placed
 * with ShowAt on the given container and returned. API errors take their own path:
 * CreateSakashoError wraps the error, CreateAPIError picks a normal or debug layout, and every
 * close passes through OnAPIErrorAlertClosed. That handler may wipe preferences or quit the app.
 * The shared state these methods read includes StaticData's debug flag, UserManager's session and
 * user, and APIClock.
 */
using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Logger;

namespace EvdeMex.App.ReversiD.Alerts
{
    /// <summary>
    /// Stateless factory of alert dialogs. Each public method takes the display container the alert
    /// attaches to, plus an optional callback that receives the alert and the index of the chosen
    /// button. Calls with a callback and then one label build single-button alerts; calls with two
    /// labels and then the callback build two-button alerts.
    /// </summary>
    public static class AlertsFactory
    {
        private static Action<IAlert, int> fnm;

        /// <summary>
        /// Shows an exception dialog with a debug-mail button and a close button. The message is
        /// inserted into the DEBUG_CONFIRM template. The built-in handler opens a debug mail
        /// containing mailBody only when the positive button was chosen.
        /// </summary>
        public static Alert CreateErrorReport(pumpkin.display.DisplayObjectContainer parent_mc, string message, string mailBody, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, AlertDefinition.EnumToTitle(AlertDefinition.Title.EXCEPTION), string.Format(AlertDefinition.EnumToMessage(AlertDefinition.Message.DEBUG_CONFIRM), message), AlertDefinition.EnumToLabel(AlertDefinition.Label.DEBUG_MAIL), AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE), (sender, res) =>
            {
                // IsSelectPositive is read from the alert itself, not from the index, so the check
                // does not depend on button order.
                if (sender.IsSelectPositive)
                    ApplicationUtils.OpenDebugMail(mailBody);
            });
        }

        /// <summary>
        /// Quit confirmation under a caller-supplied title. Only the callback is named, so
        /// Alert.Create's default labels apply.
        /// </summary>
        public static Alert CreateConfirmAppQuit(pumpkin.display.DisplayObjectContainer parent_mc, string title, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, title, ToMessage(AlertDefinition.Message.CONFIRM_APP_QUIT), callback: callback);
        }

        /// <summary>
        /// Error dialog for a failed initialisation. The raw errorMessage is shown as given, with a
        /// single quit-labelled button that reports to the callback.
        /// </summary>
        public static Alert CreateDeALInitializeError(pumpkin.display.DisplayObjectContainer parent_mc, string errorMessage, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.ERROR), errorMessage, callback, ToLabel(AlertDefinition.Label.QUIT));
        }

        /// <summary>
        /// Star-piece shortage dialog. Its form depends on whether purchasing is enabled. When
        /// enabled, the dialog offers a buy button alongside the defaults. Otherwise it shows the
        /// disabled-variant message with only the literal close label, so the user has no way to
        /// buy.
        /// </summary>
        public static Alert CreateShortStarPiece(pumpkin.display.DisplayObjectContainer parent_mc, int shortCount, Action<IAlert, int> callback = null)
        {
            // Read once, so both the message and the button set come from the same flag value.
            bool enabled = ApplicationUtils.EnanbledPurchaseStarPiece;
            // shortCount fills placeholder {0} of whichever template is chosen. A value of 5 is
            // formatted into the text the same way in both branches.
            if (enabled)
                return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STAR_PIECE), string.Format(ToMessage(AlertDefinition.Message.SHORT_STAR_PIECE), shortCount), ToLabel(AlertDefinition.Label.BUY), callback: callback);
            else
                return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STAR_PIECE), string.Format(ToMessage(AlertDefinition.Message.SHORT_STAR_PIECE_DISABLED), shortCount), callback, "關閉");
        }

        /// <summary>
        /// Informs that stamina is already full. Single button, literal close label, no computed
        /// text.
        /// </summary>
        public static Alert CreateAlreadyMaxStamina(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.RECOVERY_STAMINA), ToMessage(AlertDefinition.Message.ALREADY_MAX_STAMINA), callback, "關閉");
        }

        /// <summary>
        /// Page-not-found notice. The caller supplies the title, and the message is the NOT_FOUND
        /// template.
        /// </summary>
        public static Alert CreateNotFoundWebPage(pumpkin.display.DisplayObjectContainer parent_mc, string title, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, title, ToMessage(AlertDefinition.Message.NOT_FOUND), callback, "關閉");
        }

        /// <summary>
        /// Confirms that something was copied to the clipboard. Single close button.
        /// </summary>
        public static Alert CreateClipboardCopy(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CLIPBOARD_COPY), ToMessage(AlertDefinition.Message.CLIPBOARD_COPY), callback, "關閉");
        }

        /// <summary>
        /// Tells the user that assets were modified. The single button carries the download label,
        /// so the callback is where any re-download starts.
        /// </summary>
        public static Alert CreateAssetModified(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.ASSET_MODIFIED), ToMessage(AlertDefinition.Message.ASSET_MODIFIED), callback, ToLabel(AlertDefinition.Label.DOWNLOAD));
        }

        /// <summary>
        /// Yes/no question about opening the mail app, shown without a title (null). The callback
        /// tells the two answers apart.
        /// </summary>
        public static Alert CreateConfirmMailApp(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, null, ToMessage(AlertDefinition.Message.CONFIRM_MAIL_APP), ToLabel(AlertDefinition.Label.YES), ToLabel(AlertDefinition.Label.NO), callback: callback);
        }

        /// <summary>
        /// Shows an image asset in its own alert class. The path, name and size go to
        /// AssetDisplayAlert, and closeButtonOffset shifts the close button (default 0). The alert
        /// is built first and then attached with ShowAt, so it is already on screen when returned.
        /// </summary>
        public static AssetDisplayAlert CreateAssetDisplay(pumpkin.display.DisplayObjectContainer parent_mc, string assetPath, string assetName, float assetSizeW, float assetSizeH, float closeButtonOffset = 0.0f, Action<IAlert, int> callback = null)
        {
            var alert = new AssetDisplayAlert(assetPath, assetName, assetSizeW, assetSizeH, closeButtonOffset, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Push-token failure. The caller's reason string is the body, unchanged.
        /// </summary>
        public static Alert CreatePushTokenFailure(pumpkin.display.DisplayObjectContainer parent_mc, string reason, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.PUSH_TOKEN), reason, callback, "關閉");
        }

        /// <summary>
        /// Storage shortage warning with one close button.
        /// </summary>
        public static Alert CreateShortStorage(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SHORT_STORAGE), ToMessage(AlertDefinition.Message.SHORT_STORAGE), callback, "關閉");
        }

        /// <summary>
        /// Wraps the SDK error in an APIError and delegates, so both error sources share the same
        /// layout and close handling.
        /// </summary>
        public static Alert CreateSakashoError(pumpkin.display.DisplayObjectContainer parent_mc, SakashoError sakashoError, Action<IAlert, int> callback = null, string closeLabel = "關閉")
        {
            var apiError = new APIError(sakashoError);
            return CreateAPIError(parent_mc, apiError, callback, closeLabel);
        }

        /// <summary>
        /// Entry point for server/API errors. Debug mode switches to a layout with an extra
        /// debug-mail button. In every mode the close goes through OnAPIErrorAlertClosed, which
        /// decides whether to quit before the caller's callback would run.
        /// </summary>
        public static Alert CreateAPIError(pumpkin.display.DisplayObjectContainer parent_mc, APIError apiError, Action<IAlert, int> callback = null, string closeLabel = "關閉")
        {
            // Checked before the status switch, so in debug mode the status cases below are never
            // reached.
            if (StaticData.Instance.EnabledDebugMode)
            {
                return CreateAPIError_Debug(parent_mc, apiError, callback, closeLabel);
            }

            Alert alert = null;
            // Both the WEB_EXCEPTION case and the default build the same single-button alert with
            // no title, apiError.Message as the body, and closeLabel on the button.
            switch (apiError.Status)
            {
                case APIStatus.WEB_EXCEPTION:
                    // The lambda captures apiError and callback, so the close handler can see
                    // which error was shown and forward to the original caller.
                    alert = Alert.Create(parent_mc, null, apiError.Message, (sender, index) => OnAPIErrorAlertClosed(apiError, sender, index, callback), closeLabel);
                    break;

                default:
                    alert = Alert.Create(parent_mc, null, apiError.Message, (sender, index) => OnAPIErrorAlertClosed(apiError, sender, index, callback), closeLabel);
                    break;
            }
            return alert;
        }

        /// <summary>
        /// Debug layout for API errors. A debug-mail button is placed before the close label, which
        /// makes it the positive choice that OnAPIErrorAlertClosed looks for.
        /// </summary>
        private static Alert CreateAPIError_Debug(pumpkin.display.DisplayObjectContainer parent_mc, APIError apiError, Action<IAlert, int> callback = null, string closeLabel = "關閉")
        {
            Alert alert = null;
            switch (apiError.Status)
            {
                case APIStatus.WEB_EXCEPTION:
                    // Two labels precede the callback here, unlike the release path, so this uses
                    // the two-button overload.
                    alert = Alert.Create(parent_mc, null, apiError.Message, ToLabel(AlertDefinition.Label.DEBUG_MAIL), closeLabel, (sender, index) => OnAPIErrorAlertClosed(apiError, sender, index, callback));
                    break;

                default:
                    alert = Alert.Create(parent_mc, null, apiError.Message, ToLabel(AlertDefinition.Label.DEBUG_MAIL), closeLabel, (sender, index) => OnAPIErrorAlertClosed(apiError, sender, index, callback));
                    break;
            }
            return alert;
        }

        /// <summary>
        /// Runs when any API error alert closes. First, in debug mode, a positive choice mails
        /// apiError.ToString(). Then the status decides the rest. System errors end the app and
        /// never call the caller's callback. All other errors pass the alert and the selected index
        /// straight to the callback, if one was given.
        /// </summary>
        private static void OnAPIErrorAlertClosed(APIError apiError, IAlert alert, int selectedIndex, Action<IAlert, int> callback)
        {
            // Debug mode is re-read at close time rather than captured at creation, so a change in
            // between affects whether the mail opens.
            if (StaticData.Instance.EnabledDebugMode)
            {
                if (alert.IsSelectPositive)
                    ApplicationUtils.OpenDebugMail(apiError.ToString());
            }

            // The status classification comes from APIStatusHelper. Only system errors reach the
            // quit path.
            if (APIStatusHelper.IsSystemError(apiError.Status))
            {
                // For this one status, all stored user preferences are deleted before quitting.
                // The next launch then starts without the saved values.
                if (apiError.Status == APIStatus.ERRORS_CREATEUUID_ALREADYEXISTUSERID)
                {
                    UserPrefs.DeleteAll();
                }
                // Guarded because ApplicationMain.Instance can be null. In that case nothing quits
                // and the callback is still skipped.
                if (ApplicationMain.Instance != null)
                {
                    ApplicationMain.Instance.Quit();
                }
            }
            else
            {
                // A null callback is allowed: the alert then closes with no further action.
                if (callback != null)
                    callback(alert, selectedIndex);
            }
        }

        /// <summary>
        /// Account-ban notice showing the server message. It has inquire and quit buttons, and the
        /// callback has to act on them.
        /// </summary>
        public static Alert CreateAccountBan(pumpkin.display.DisplayObjectContainer parent_mc, APIError apiError, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.ACCOUNT_BAN), apiError.Message, ToLabel(AlertDefinition.Label.INQUIRE), ToLabel(AlertDefinition.Label.QUIT), callback);
        }

        /// <summary>
        /// Maintenance notice with the server message and a single quit-labelled button.
        /// </summary>
        public static Alert CreateMaintenance(pumpkin.display.DisplayObjectContainer parent_mc, APIError apiError, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.MAINTENANCE), apiError.Message, callback, ToLabel(AlertDefinition.Label.QUIT));
        }

        /// <summary>
        /// Invalid-session notice with a single quit-labelled button. The text comes from the
        /// server error.
        /// </summary>
        public static Alert CreateSessionInvalid(pumpkin.display.DisplayObjectContainer parent_mc, APIError apiError, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SESSION), apiError.Message, callback, ToLabel(AlertDefinition.Label.QUIT));
        }

        /// <summary>
        /// Session in use elsewhere. Continue and quit buttons let the callback choose whether to
        /// proceed.
        /// </summary>
        public static Alert CreateSessionExistOther(pumpkin.display.DisplayObjectContainer parent_mc, APIError apiError, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SESSION), apiError.Message, ToLabel(AlertDefinition.Label.CONTINUE), ToLabel(AlertDefinition.Label.QUIT), callback);
        }

        /// <summary>
        /// Asset download failure. retryLevel chooses the message severity and the buttons, and
        /// progress is shown as an error code when it is partial.
        /// </summary>
        public static Alert CreateAssetBundleError(pumpkin.display.DisplayObjectContainer parent_mc, int retryLevel = 0, int progress = 0, Action<IAlert, int> callback = null)
        {
            AlertDefinition.Message becauseMessage;
            // Levels 0 to 3 map to their own messages. Every other value, including negatives and
            // anything from 4 up, uses ERROR4.
            switch (retryLevel)
            {
                case 0:
                    becauseMessage = AlertDefinition.Message.ASSET_DOWNLOAD_ERROR;
                    break;
                case 1:
                    becauseMessage = AlertDefinition.Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR1;
                    break;
                case 2:
                    becauseMessage = AlertDefinition.Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR2;
                    break;
                case 3:
                    becauseMessage = AlertDefinition.Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR3;
                    break;
                default:
                    becauseMessage = AlertDefinition.Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR4;
                    break;
            }
            string message = ToMessage(becauseMessage);
            // The code is appended only for progress from 1 to 99. Progress 45 adds "[...:45]" on
            // a new line, while 0 and 100 add nothing.
            if (0 < progress && progress < 100)
            {
                message += "\n[エラーコード:" + progress + "]";
            }

            // Below level 4, the alert offers a single retry button. At level 4 and above it
            // switches to inquire/quit. Example: retryLevel 2, progress 45 gives the ERROR2 text
            // plus code 45 and a retry button. retryLevel 6, progress 100 gives ERROR4 text, no
            // code, and inquire/quit. A negative retryLevel gets ERROR4 text but still the retry
            // button.
            if (retryLevel < 4)
            {
                return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DOWNLOAD_ERROR), message, callback, ToLabel(AlertDefinition.Label.RETRY));
            }
            else
            {
                return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DOWNLOAD_ERROR), message, ToLabel(AlertDefinition.Label.INQUIRE), ToLabel(AlertDefinition.Label.QUIT), callback);
            }
        }

        /// <summary>
        /// Asks yes/no about clearing the cache on the next launch. The callback is required here
        /// (no default), so the choice is always reported.
        /// </summary>
        public static Alert CreateClearCacheOnNextLaunch(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CLEAR_CACHE_ON_NEXT_LAUNCH), ToMessage(AlertDefinition.Message.CLEAR_CACHE_ON_NEXT_LAUNCH), ToLabel(AlertDefinition.Label.YES), ToLabel(AlertDefinition.Label.NO), callback);
        }

        /// <summary>
        /// Forced update. It shows the required version and a single update button, so the user
        /// cannot defer.
        /// </summary>
        public static Alert CreateAppUpdateForce(pumpkin.display.DisplayObjectContainer parent_mc, bool isFirstOfficialUpdate, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.APP_UPDATE), GetAppUpdateMessage(isFirstOfficialUpdate, AppAPI.AppRequiredVersion), callback, ToLabel(AlertDefinition.Label.UPDATE));
        }

        /// <summary>
        /// Optional update. It shows the latest version with update and later buttons.
        /// </summary>
        public static Alert CreateAppUpdateManual(pumpkin.display.DisplayObjectContainer parent_mc, bool isFirstOfficialUpdate, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.APP_UPDATE), GetAppUpdateMessage(isFirstOfficialUpdate, AppAPI.AppLatestVersion), ToLabel(AlertDefinition.Label.UPDATE), ToLabel(AlertDefinition.Label.LATER), callback);
        }

        /// <summary>
        /// Builds the update text. A first official update fills only {0} with the fixed app-name
        /// literal. Every other update fills {0} with that name, {1} with newVersion and {2} with a
        /// fixed version literal.
        /// </summary>
        private static string GetAppUpdateMessage(bool isFirstOfficialUpdate, string newVersion)
        {
            string message = null;
            if (isFirstOfficialUpdate)
            {
                message = string.Format(ToMessage(AlertDefinition.Message.APP_FIRST_OFFICIAL_UPDATE), "逆轉奧賽羅尼亞");
            }
            else
            {
                message = string.Format(ToMessage(AlertDefinition.Message.APP_UPDATE), "逆轉奧賽羅尼亞", newVersion, "2.9.4");
            }
            return message;
        }

        /// <summary>
        /// Player-ID mismatch. There is no caller callback: the built-in handler opens a contact
        /// mail with the session's user id when the positive button is chosen, then quits the app
        /// whichever button was pressed.
        /// </summary>
        public static Alert CreateMismatchPlayerId(pumpkin.display.DisplayObjectContainer parent_mc, APIError apiError)
        {
            return Alert.Create(parent_mc, null, apiError.Message, ToLabel(AlertDefinition.Label.INQUIRE), ToLabel(AlertDefinition.Label.QUIT),
                (alert, index) =>
                {
                    if (alert.IsSelectPositive)
                    {
                        // Reads UserManager.Instance.Session at close time, so a session must
                        // still exist when the user responds.
                        ApplicationUtils.OpenMailAppForContact(UserManager.Instance.Session.UserId, null);
                    }
                    // Runs after the optional mail launch, so the app quits even after the inquire
                    // choice.
                    ApplicationMain.Instance.Quit();
                });
        }

        /// <summary>
        /// Gold shortage. shortGold (long) fills {0}, and the sell and close buttons let the
        /// callback open the sell flow.
        /// </summary>
        public static Alert CreateShortGold(pumpkin.display.DisplayObjectContainer parent_mc, long shortGold, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SHORT_GOLD), string.Format(ToMessage(AlertDefinition.Message.SHORT_GOLD), shortGold), ToLabel(AlertDefinition.Label.SELL), ToLabel(AlertDefinition.Label.CLOSE), callback);
        }

        /// <summary>
        /// The event coin name goes into both the title template and the message template.
        /// </summary>
        public static Alert CreateShortEventCoinGacha(pumpkin.display.DisplayObjectContainer parent_mc, string eventCoinName, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, string.Format(ToTitle(AlertDefinition.Title.SHORT_EVENTCOIN), eventCoinName), string.Format(ToMessage(AlertDefinition.Message.SHORT_EVENTCOIN_GACHA), eventCoinName), callback, "關閉");
        }

        /// <summary>
        /// Card box is full. Normal and reinforce counts and the maximum go to the dedicated alert
        /// class, which is then shown on parent_mc.
        /// </summary>
        public static MaxBoxSlotAlert CreateMaxBoxSlot(pumpkin.display.DisplayObjectContainer parent_mc, int currentNormalCard, int currentReinforceCard, int maxBoxSlot, Action<IAlert, int> callback = null)
        {
            MaxBoxSlotAlert alert;
            alert = new MaxBoxSlotAlert(currentNormalCard, currentReinforceCard, maxBoxSlot, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Error in the device-change flow. Fixed error title and message with one close button.
        /// </summary>
        public static Alert CreateChangeDeviceFlowError(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.ERROR), ToMessage(AlertDefinition.Message.CHANGE_DEVICE_FLOW_ERROR), callback, "關閉");
        }

        /// <summary>
        /// Remaining device-change count. A negative restCount means no limit, 0 means the maximum
        /// has been reached, and a positive value is formatted into the rest template. For example,
        /// 3 gives the REST message with 3 in it.
        /// </summary>
        public static Alert CreateChangeDeviceRestInfo(pumpkin.display.DisplayObjectContainer parent_mc, int restCount, Action<IAlert, int> callback = null)
        {
            string messase = null;
            if (restCount >= 0)
            {
                messase = restCount == 0 ? ToMessage(AlertDefinition.Message.CHANGE_DEVICE_MAX) : string.Format(ToMessage(AlertDefinition.Message.CHANGE_DEVICE_REST), restCount);
            }
            else
            {
                messase = ToMessage(AlertDefinition.Message.CHANGE_DEVICE_NO_LIMIT);
            }
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_DEVICE), messase, callback, "關閉");
        }

        /// <summary>
        /// Point display with numeric current and maximum values. The overload below takes a
        /// preformatted sub-message instead.
        /// </summary>
        public static PointAlert CreatePoint(pumpkin.display.DisplayObjectContainer parent_mc, string title, string message, int currentPoint, int maxPoint, Action<IAlert, int> callback = null)
        {
            var alert = new PointAlert(title, message, currentPoint, maxPoint, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Same PointAlert flow, but it is given subMessage text rather than numbers.
        /// </summary>
        public static PointAlert CreatePoint(pumpkin.display.DisplayObjectContainer parent_mc, string title, string message, string subMessage, Action<IAlert, int> callback = null)
        {
            var alert = new PointAlert(title, message, subMessage, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Purchase-recovery confirmation. No title and a single OK button.
        /// </summary>
        public static Alert CreateRecoveryPurchaseConfirm(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, null, ToMessage(AlertDefinition.Message.RECOVERY_PURCHASE_CONFIRM), callback, ToLabel(AlertDefinition.Label.OK));
        }

        /// <summary>
        /// Notice that a purchase sync is incomplete. No title and a single OK button.
        /// </summary>
        public static Alert CreateUncompletePurchaseSync(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, null, ToMessage(AlertDefinition.Message.UNCOMPLETE_PURCHASE_SYNC), callback, ToLabel(AlertDefinition.Label.OK));
        }

        /// <summary>
        /// Confirms that a problem report was sent.
        /// </summary>
        public static Alert CreateProblemReportSuccess(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.PROBLEM_REPORT), ToMessage(AlertDefinition.Message.PROBLEM_REPORT_SUCCESS), callback, "關閉");
        }

        /// <summary>
        /// Shows an inbox message. Messages with an image link get an ImageLinkAlert, and the rest
        /// get a plain text Alert. Both are attached to CameraHelper.AlertLayer, not to parent_mc,
        /// which the method does not use.
        /// </summary>
        public static AbstractAlert CreateMessage(pumpkin.display.DisplayObjectContainer parent_mc, ImmutableMessageModel message, Action<IAlert, int> selectCallback = null)
        {
            AbstractAlert alert = null;
            // HasImageLink alone picks the alert type. ImageUrl, LinkUrl and ButtonText are only
            // read in this branch.
            if (message.HasImageLink)
            {
                alert = new ImageLinkAlert(null, message.Text, message.ImageUrl, message.LinkUrl, message.ButtonText, (sender, index) => {
                    if (sender.IsSelectPositive)
                    {
                        // The "{$session}" token in the link is replaced with the current session
                        // value before the link is logged or opened.
                        string linkUrl = UrlUtils.Replace(message.LinkUrl, "{$session}", UserManager.Instance.Session.Session);
                        // The view is logged for every positive choice, including internal links
                        // that are not opened below.
                        WebPageViewLogger.SendIfPossible("message", linkUrl);
                        // External links go to the OS browser through Unity's Application.OpenURL.
                        // Internal links are not opened here, so the selectCallback must handle
                        // them.
                        if (!message.IsInternalLinkUrl)
                            UnityEngine.Application.OpenURL(linkUrl);
                    }
                    // Runs for both buttons and after any link handling, so the caller sees the
                    // choice once the browser has already been asked to open the link.
                    if (selectCallback != null)
                        selectCallback(sender, index);
                }, "閉じる");
            }
            else
            {
                // The text-only branch passes selectCallback straight through, with no link
                // handling.
                alert = new Alert(null, message.Text, selectCallback, "關閉");
            }
            alert.ShowAt(Main.Helpers.CameraHelper.AlertLayer);
            return alert;
        }

        /// <summary>
        /// The colosseum has already been cleared. One close button.
        /// </summary>
        public static Alert CreateAlreadyClearColosseum(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CLEAR_COLOSSEUM), ToMessage(AlertDefinition.Message.CLEAR_COLOSSEUM), callback, "關閉");
        }

        /// <summary>
        /// Class-limited event. needClassName fills the template, and a PositiveEmphasisAlert shows
        /// a go-to-class-match button next to a close button.
        /// </summary>
        public static IAlert CreateShortClassId(pumpkin.display.DisplayObjectContainer parent_mc, string needClassName, Action<IAlert, int> callback = null)
        {
            var alert = new PositiveEmphasisAlert(ToTitle(AlertDefinition.Title.CLASS_LIMITED_EVENT), string.Format(ToMessage(AlertDefinition.Message.SHORT_CLASS_ID), needClassName), ToLabel(AlertDefinition.Label.TO_CLASS_MATCH), ToLabel(AlertDefinition.Label.CLOSE), callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Event no longer active. A null areaName is replaced by a fixed literal in the same
        /// DEACTIVE_EVENT template, so the message always has text for the placeholder.
        /// </summary>
        public static Alert CreateDeactiveEvent(pumpkin.display.DisplayObjectContainer parent_mc, string areaName = null, Action<IAlert, int> callback = null)
        {
            string message = areaName == null ? string.Format(ToMessage(AlertDefinition.Message.DEACTIVE_EVENT), "指定されたイベント") : string.Format(ToMessage(AlertDefinition.Message.DEACTIVE_EVENT), areaName);
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DEACTIVE_EVENT), message, callback, "關閉");
        }

        /// <summary>
        /// Explains why battling is unavailable in the current schedule term. The displayed time is
        /// derived from currentTermToTime, and the wording is chosen by the term.
        /// </summary>
        public static Alert CreateOutOfBattleScheduleTerm(pumpkin.display.DisplayObjectContainer parent_mc, string battleName, BattleScheduleTerm currentTerm, double currentTermToTime, Action<IAlert, int> callback = null)
        {
            // Only TOTALIZATION shows the raw end time. Every other term shows it 1000 units
            // earlier, so 5000 becomes 4000 for TRUCE while TOTALIZATION keeps 5000.
            double utime = (currentTerm == BattleScheduleTerm.TOTALIZATION) ? currentTermToTime : currentTermToTime - 1000;
            // Formatted even for terms whose message does not use it.
            string time = DateTimeUtils.Format24LongFromUnixTime(utime, true);

            string message = string.Empty;
            // The three known terms append the formatted time. Any other term gets a fixed message
            // without it.
            switch (currentTerm)
            {
                case BattleScheduleTerm.TRUCE:
                    message = "休戰期間的緣故無法戰鬥。\n" + time + "前";
                    break;
                case BattleScheduleTerm.TOTALIZATION:
                    message = "對戰期間已經結束了，結果發表將在\n" + time + "！";
                    break;
                case BattleScheduleTerm.RESULT:
                    message = "結果掲載期間中的緣故無法戰鬥。\n" + time + "前";
                    break;
                default:
                    message = "現在不在可以戰鬥的期間。";
                    break;
            }

            return Alert.Create(parent_mc, battleName, message, callback, "關閉");
        }

        /// <summary>
        /// Truce notice. When nextScheduleTime is non-null it is appended between line breaks. When
        /// it is null, only the base line is shown.
        /// </summary>
        public static Alert CreateBattleScheduleTermTrunc(pumpkin.display.DisplayObjectContainer parent_mc, string battleName, string nextScheduleTime, Action<IAlert, int> callback = null)
        {
            string message = "現在為休戰期間。\n";
            if (nextScheduleTime != null)
            {
                message += "下次為\n" + nextScheduleTime + "\n開始!";
            }

            return Alert.Create(parent_mc, battleName, message, callback, "關閉");
        }

        /// <summary>
        /// Daily battle limit in a cup. daynum indexes a three-entry label array. The next day's
        /// start is appended only when the index leaves room for a following day.
        /// </summary>
        public static Alert CreateTodayBattleLimitTerm(pumpkin.display.DisplayObjectContainer parent_mc, string battleName, int daynum, string nextScheduleTime, Action<IAlert, int> callback = null)
        {
            // Clamps daynum into 0..2, so the array index below cannot go out of range. For
            // example, 5 becomes 2 and -3 becomes 0.
            if (daynum < 0)
                daynum = 0;
            else if (daynum > 2)
                daynum = 2;

            string[] daynumstr = new string[] { "1日", "2日", "最終日" };

            string message = string.Format(ToMessage(AlertDefinition.Message.PVP_CUP_TODAY_BATTLE_LIMIT), daynumstr[daynum]);
            // daynum < 2 keeps daynum + 1 within the array. At daynum 0 the suffix uses the second
            // label, and at daynum 2 no suffix is added even if a time is given.
            if (nextScheduleTime != null && daynum < 2)
            {
                message += string.Format("\n{0}為\n" + nextScheduleTime + "\n開始。", daynumstr[daynum + 1]);
            }

            return Alert.Create(parent_mc, battleName, message, callback, "關閉");
        }

        /// <summary>
        /// No battles remain. resultScheduleTime fills the template, and the caller-supplied
        /// battleName becomes the title.
        /// </summary>
        public static Alert CreateNoBattleAvailableTerm(pumpkin.display.DisplayObjectContainer parent_mc, string battleName, string resultScheduleTime, Action<IAlert, int> callback = null)
        {
            string message = string.Format(ToMessage(AlertDefinition.Message.PVP_CUP_NO_BATTLE_AVAILABLE), resultScheduleTime);
            return Alert.Create(parent_mc, battleName, message, callback, "關閉");
        }

        /// <summary>
        /// The special deck cannot be edited now. Fixed literal message, no title.
        /// </summary>
        public static Alert CreateCantEditEventDeck(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, null, "現在、無法編輯專用編組。", callback, "關閉");
        }

        /// <summary>
        /// The special deck cannot be fetched. eventName is used as the title.
        /// </summary>
        public static Alert CreateCantRetrieveEventDeck(pumpkin.display.DisplayObjectContainer parent_mc, string eventName, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, eventName, "現在、無法取得專用編組。", callback, "關閉");
        }

        /// <summary>
        /// The event deck is empty. The regulation text goes to EventDeckEmptyAlert, which is shown
        /// on parent_mc.
        /// </summary>
        public static EventDeckEmptyAlert CreateEventDeckEmpty(pumpkin.display.DisplayObjectContainer parent_mc, string reguration, Action<IAlert, int> callback = null)
        {
            var alert = new EventDeckEmptyAlert(reguration, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Derives the special-rule flag from the deck type through DeckHelper, then builds the
        /// same alert as the bool overload below.
        /// </summary>
        public static DeckRuleAlert CreateDeckRule(pumpkin.display.DisplayObjectContainer parent_mc, DeckType deckType, string reguration, Action<IAlert, int> callback = null)
        {
            var alert = new DeckRuleAlert(DeckHelper.IsSpecialDeck(deckType), reguration, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Takes the special-rule flag directly, for callers that already know it.
        /// </summary>
        public static DeckRuleAlert CreateDeckRule(pumpkin.display.DisplayObjectContainer parent_mc, bool isSpecialRule, string reguration, Action<IAlert, int> callback = null)
        {
            var alert = new DeckRuleAlert(isSpecialRule, reguration, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Stamina shortage. requireStamina fills {0} of the message.
        /// </summary>
        public static Alert CreateShortStamina(pumpkin.display.DisplayObjectContainer parent_mc, int requireStamina, Action<IAlert, int> callback = null)
        {
            string message = string.Format(ToMessage(AlertDefinition.Message.SHORT_STAMINA), requireStamina);
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SHORT_STAMINA), message, callback, "關閉");
        }

        /// <summary>
        /// No opponent is available.
        /// </summary>
        public static Alert CreateEmptyOpponent(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.BATTLE), ToMessage(AlertDefinition.Message.EMPTY_OPPONENT), callback, "關閉");
        }

        /// <summary>
        /// The opponent is offline. username fills the template.
        /// </summary>
        public static Alert CreateOfflineOpponent(pumpkin.display.DisplayObjectContainer parent_mc, string username, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.BATTLE), string.Format(ToMessage(AlertDefinition.Message.OFFLINE_OPPONENT), username), callback, "關閉");
        }

        /// <summary>
        /// Searching for one's own ID is not allowed.
        /// </summary>
        public static IAlert CreateCantSearchOwnId(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SEARCH_OPPONENT), ToMessage(AlertDefinition.Message.CANNOT_SEARCH_OWN_ID), callback, "關閉");
        }

        /// <summary>
        /// PvP penalty: battle against AI.
        /// </summary>
        public static IAlert CreatePvPPenaltyBattleAI(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.PVP_PENALTY_NOW), ToMessage(AlertDefinition.Message.PVP_PENALTY_BATTLE_AI), callback, "關閉");
        }

        /// <summary>
        /// Current PvP penalty. While the battle end time is still ahead, the remaining time is
        /// formatted. Once it has passed, a fixed literal replaces the duration.
        /// </summary>
        public static IAlert CreatePvPPenaltyNow(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            var title = ToTitle(AlertDefinition.Title.PVP_PENALTY_NOW);
            // Compared against APIClock, not the device clock, so both the check and the remaining
            // time use server-synchronised time.
            var isPenalty = APIClock.Instance.Now >= BattleStatusHelper.BattleEndTime;
            string rest = isPenalty ? "還差一點點" : DateTimeUtils.RestTime(APIClock.Instance.Now, BattleStatusHelper.BattleEndTime, true);
            string message = string.Format(ToMessage(AlertDefinition.Message.PVP_PENALTY_NOW), rest);
            return Alert.Create(parent_mc, title, message, callback, "關閉");
        }

        /// <summary>
        /// Penalty finished. The view-result button is emphasised next to close, through
        /// PositiveEmphasisAlert.
        /// </summary>
        public static IAlert CreatePvPPenaltyComplete(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            var alert = new PositiveEmphasisAlert(ToTitle(AlertDefinition.Title.PVP_PENALTY_COMPLETE), ToMessage(AlertDefinition.Message.PVP_PENALTY_COMPLETE), ToLabel(AlertDefinition.Label.VIEW_RESULT), ToLabel(AlertDefinition.Label.CLOSE), callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// There is an unfinished battle. Single OK button, and the callback decides how to resume.
        /// </summary>
        public static IAlert CreateExistUncompleteBattle(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EXIST_UNCOMPLETE_BATTLE), ToMessage(AlertDefinition.Message.EXIST_UNCOMPLETE_BATTLE), callback, ToLabel(AlertDefinition.Label.OK));
        }

        /// <summary>
        /// Tower floor already cleared.
        /// </summary>
        public static IAlert CreateTowerFloorCleard(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.TOWER), ToMessage(AlertDefinition.Message.CLEAR_TOWER_FLOOR), callback, ToLabel(AlertDefinition.Label.CLOSE));
        }

        /// <summary>
        /// stageNo fills the next-possible-stage template.
        /// </summary>
        public static IAlert CreateNextPossibleStage(pumpkin.display.DisplayObjectContainer parent_mc, int stageNo, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.TOWER), string.Format(ToMessage(AlertDefinition.Message.NEXT_POSSIBLE_STAGE), stageNo), callback, ToLabel(AlertDefinition.Label.CLOSE));
        }

        /// <summary>
        /// Class-limited tower stage. The class name fills {0}. {1} gets an empty string for DI_0
        /// and a fixed suffix literal for any other class.
        /// </summary>
        public static IAlert CreateLimitClassStage(pumpkin.display.DisplayObjectContainer parent_mc, ClassMatchId limitClassId, Action<IAlert, int> callback = null)
        {
            string after = limitClassId == ClassMatchId.DI_0 ? string.Empty : "以上";
            string message = string.Format(ToMessage(AlertDefinition.Message.CLASS_LIMITED_TOWER), CommonDefinition.GetClassName(limitClassId), after);
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.TOWER), message, callback, ToLabel(AlertDefinition.Label.CLOSE));
        }

        /// <summary>
        /// Recommended rank. The caller's recommandRank string is the whole body, with challenge
        /// and close buttons.
        /// </summary>
        public static IAlert CreateRecommendEntryRank(pumpkin.display.DisplayObjectContainer parent_mc, string recommandRank, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.RECOMMEND_ENTRY_RANK), recommandRank, ToLabel(AlertDefinition.Label.CHALLENGE), ToLabel(AlertDefinition.Label.CLOSE), callback);
        }

        /// <summary>
        /// The card is already at max level, so it cannot be powered up.
        /// </summary>
        public static Alert CreatePowerUpMaxLevelAlready(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.POWER_UP_MAX_LEVEL_ALREADY), callback, "關閉");
        }

        /// <summary>
        /// A reinforce-type card cannot be powered up.
        /// </summary>
        public static Alert CreatePowerUpReinforeceType(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.POWER_UP_REINFORCE_TYPE), callback, "關閉");
        }

        /// <summary>
        /// Warns that the card would be at max level after the power-up.
        /// </summary>
        public static Alert CreateMaxLevelAfterPowerUp(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.POWER_UP_MAX_LEVEL_AFTER), callback, "關閉");
        }

        /// <summary>
        /// Confirms a power-up that includes A-rank normal cards, with power-up and suspend
        /// buttons.
        /// </summary>
        public static Alert CreatePowerUpARankNormalCards(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP_CONFIRM), ToMessage(AlertDefinition.Message.POWER_UP_A_RANK_NORMAL_CARDS), ToLabel(AlertDefinition.Label.POWER_UP), ToLabel(AlertDefinition.Label.SUSPEND), callback);
        }

        /// <summary>
        /// num fills {0} of the too-many-materials message.
        /// </summary>
        public static Alert CreateCantPowerUpForTooMany(pumpkin.display.DisplayObjectContainer parent_mc, int num, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), string.Format(ToMessage(AlertDefinition.Message.CANT_POWER_UP_FOR_TOO_MANY), num), callback, "關閉");
        }

        /// <summary>
        /// usingDeckName names the deck where the card is the leader.
        /// </summary>
        public static Alert CreateCantPowerUpForUsingLeaderCard(pumpkin.display.DisplayObjectContainer parent_mc, string usingDeckName, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), string.Format(ToMessage(AlertDefinition.Message.CANT_POWER_UP_FOR_LEADER_CARD), usingDeckName), callback, "關閉");
        }

        /// <summary>
        /// Favorite cards are blocked from being used as material.
        /// </summary>
        public static Alert CreateCantPowerUpForFavoriteCard(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.CANT_POWER_UP_FOR_FAVORITE_CARD), callback, "關閉");
        }

        /// <summary>
        /// Cards in use by a deck are blocked.
        /// </summary>
        public static Alert CreateCantPowerUpForDeckCreate(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.CANT_POWER_UP_FOR_DECK_CREATE), callback, "關閉");
        }

        /// <summary>
        /// Invalid power-up target.
        /// </summary>
        public static Alert CreateCantPowerUpForTarget(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.CANT_POWER_UP_FOR_TARGET), callback, "關閉");
        }

        /// <summary>
        /// Protected material is blocked.
        /// </summary>
        public static Alert CreateCantPowerUpForProtectedMaterial(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.CANT_POWER_UP_FOR_PROTECTED_MATERIAL), callback, "關閉");
        }

        /// <summary>
        /// The caller's message fills the useless-skill template under the skill power-up title.
        /// </summary>
        public static Alert CreateCantPowerUpUseless(pumpkin.display.DisplayObjectContainer parent_mc, string message, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP_SKILL), string.Format(ToMessage(AlertDefinition.Message.CANT_POWER_UP_USELESS), message), callback, "關閉");
        }

        /// <summary>
        /// State-check confirmation. The only label given is POSITIVE_LABEL, which reuses
        /// AbstractAlert's constant.
        /// </summary>
        public static Alert CreatePowerUpStateCheck(pumpkin.display.DisplayObjectContainer parent_mc, string message, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), string.Format(ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_STATE_CHECK), message), AbstractAlert.POSITIVE_LABEL, callback: callback);
        }

        /// <summary>
        /// Evolution confirmation. The type word is one literal for COMBAT and another for all
        /// other types, and it appears in the title and the message. A tribe warning is appended
        /// only when the user owns the base card and the evolved card's tribe differs.
        /// </summary>
        public static Alert CreateConfirmEvolution(pumpkin.display.DisplayObjectContainer parent_mc, ImmutableCardModel baseCard, ImmutableEvolutionCardModel evolutionCard, string fromName, string toName, Action<IAlert, int> callback = null)
        {
            var hasBaseCard = UserManager.Instance.User.Helper.IsExist(baseCard);
            var isTribeChanged = baseCard.Tribe != evolutionCard.Card.Tribe;
            // Both conditions are needed. A tribe change on a card the user does not own adds no
            // warning.
            var isTribeWarning = hasBaseCard && isTribeChanged;
            string evolutionTypeStr = evolutionCard.EvoType == EvolutionType.COMBAT ? "鬥化" : "進化";
            string title = string.Format(ToTitle(AlertDefinition.Title.EVOLUTION_CONFIRM), evolutionTypeStr);
            string message = string.Format(ToMessage(AlertDefinition.Message.CONFIRM_EVOLUTION), fromName, toName, evolutionTypeStr);
            if (isTribeWarning)
            {
                message += "\n※用其他的屬性進行鬥化的話、將會從協力角色指定移除。";
            }
            return Alert.Create(parent_mc, title, message, AbstractAlert.POSITIVE_LABEL, callback: callback);
        }

        /// <summary>
        /// The card cannot evolve.
        /// </summary>
        public static Alert CreateCannotEvolutionCard(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), ToMessage(AlertDefinition.Message.CANT_EVOLUTION), callback, "關閉");
        }

        /// <summary>
        /// num fills the too-many-items template.
        /// </summary>
        public static Alert CreateCantEvolutionForTooManyItem(pumpkin.display.DisplayObjectContainer parent_mc, int num, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), string.Format(ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_TOO_MANY_ITEM), num), callback, "關閉");
        }

        /// <summary>
        /// Invalid evolution target.
        /// </summary>
        public static Alert CreateCantEvolutionForTarget(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_TARGET), callback, "關閉");
        }

        /// <summary>
        /// Item mismatch.
        /// </summary>
        public static Alert CreateCantEvolutionForMismatchItem(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_MISMATCH_ITEM), callback, "關閉");
        }

        /// <summary>
        /// usingDeckName names the deck where the card leads.
        /// </summary>
        public static Alert CreateCantEvolutionForUsingLeaderCard(pumpkin.display.DisplayObjectContainer parent_mc, string usingDeckName, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), string.Format(ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_LEADER_CARD), usingDeckName), callback, "關閉");
        }

        /// <summary>
        /// Favorite cards are blocked from evolving.
        /// </summary>
        public static Alert CreateCantEvolutionForFavoriteCard(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_FAVORITE_CARD), callback, "關閉");
        }

        /// <summary>
        /// Cards in a deck being created are blocked.
        /// </summary>
        public static Alert CreateCantEvolutionForCreateDeck(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_CREATE_DECK), callback, "關閉");
        }

        /// <summary>
        /// Protected cards are blocked.
        /// </summary>
        public static Alert CreateCantEvolutionForProtect(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_PROTECT), callback, "關閉");
        }

        /// <summary>
        /// message fills {0} and typeName fills {1}.
        /// </summary>
        public static Alert CreateEvolutionStateCheck(pumpkin.display.DisplayObjectContainer parent_mc, string message, string typeName, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), string.Format(ToMessage(AlertDefinition.Message.EVOLUTION_STATE_CHECK), message, typeName), AbstractAlert.POSITIVE_LABEL, callback: callback);
        }

        /// <summary>
        /// maxNum fills the too-many-to-sell template.
        /// </summary>
        public static Alert CreateCantSaleForTooMany(pumpkin.display.DisplayObjectContainer parent_mc, int maxNum, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), string.Format(ToMessage(AlertDefinition.Message.CANT_SALE_FOR_TOO_MANY), maxNum), callback, "關閉");
        }

        /// <summary>
        /// deckDescription names the deck that uses the card as leader.
        /// </summary>
        public static Alert CreateCantSaleForUsingLeaderCard(pumpkin.display.DisplayObjectContainer parent_mc, string deckDescription, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), string.Format(ToMessage(AlertDefinition.Message.CANT_SALE_FOR_LEADER_CARD), deckDescription), callback, "關閉");
        }

        /// <summary>
        /// Favorite cards cannot be sold.
        /// </summary>
        public static Alert CreateCantSaleForFavoriteCard(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), ToMessage(AlertDefinition.Message.CANT_SALE_FOR_FAVORITE_CARD), callback, "關閉");
        }

        /// <summary>
        /// Cards in a deck being created cannot be sold.
        /// </summary>
        public static Alert CreateCantSaleForCreateDeck(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), ToMessage(AlertDefinition.Message.CANT_SALE_FOR_CREATE_DECK), callback, "關閉");
        }

        /// <summary>
        /// Protected cards cannot be sold.
        /// </summary>
        public static Alert CreateCantSaleForProtect(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), ToMessage(AlertDefinition.Message.CANT_SALE_FOR_PROTECT), callback, "關閉");
        }

        /// <summary>
        /// Nothing is selected to sell.
        /// </summary>
        public static Alert CreateCantSaleForEmpty(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), ToMessage(AlertDefinition.Message.CANT_SALE_FOR_EMPTY), callback, "關閉");
        }

        /// <summary>
        /// Sell confirmation with sell and suspend buttons.
        /// </summary>
        public static Alert CreateSaleCard(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL_CONFIRM), ToMessage(AlertDefinition.Message.SALE_CARD), ToLabel(AlertDefinition.Label.SELL), ToLabel(AlertDefinition.Label.SUSPEND), callback);
        }

        /// <summary>
        /// Sell confirmation when A-rank normal cards are included.
        /// </summary>
        public static Alert CreateIncludeARankNormalCardsSale(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL_CONFIRM), ToMessage(AlertDefinition.Message.INCLUDE_A_RANK_NORMAL_CARDS_SALE), ToLabel(AlertDefinition.Label.SELL), ToLabel(AlertDefinition.Label.SUSPEND), callback);
        }

        /// <summary>
        /// Sale result. count is turned into a string by concatenating with string.Empty. Gold and
        /// coin go through HtmlUtils formatting. Passing null for the label and a sound name plays
        /// a sound effect when the result appears.
        /// </summary>
        public static Alert CreateSaleCardCompleted(pumpkin.display.DisplayObjectContainer parent_mc, int count, long getGold, long getReverseCoin, global::System.Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.SELL_COMPLETE);
            string message = string.Format
            (
                ToMessage(AlertDefinition.Message.CARD_SALE_AFTER),
                HtmlUtils.CardName("角色棋"),
                count + string.Empty,
                HtmlUtils.Gold(getGold),
                HtmlUtils.ReverseCoin(getReverseCoin)
            );
            return Alert.Create(parent_mc, title, message, callback, null, "sfx_sys009");
        }

        /// <summary>
        /// Input dialog for the evo item quantity. Built with the item name, unit price and 1 as
        /// the third constructor value.
        /// </summary>
        public static SaleEvoItemInputAlert CreateSaleEvoItemInput(pumpkin.display.DisplayObjectContainer parent_mc, string name, long price, Action<IAlert, int> callback = null)
        {
            var alert = new SaleEvoItemInputAlert(name, price, 1, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// The explicit cast on null chooses the overload that takes a callback before the label. A
        /// bare null could match either the string or the delegate parameter, so it would be
        /// ambiguous.
        /// </summary>
        public static IAlert CreateInvalidInputEvoItem(pumpkin.display.DisplayObjectContainer parent_mc)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SALE_EVO_ITEM), ToMessage(AlertDefinition.Message.INVALID_INPUT_EVO_ITEM), (Action<IAlert, int>)null, "關閉");
        }

        /// <summary>
        /// Sale result for evolution items. The gold shown is goldAfter minus goldBefore, so 1200
        /// before and 1500 after shows 300.
        /// </summary>
        public static Alert CreateSaleEvolutionItemResult(pumpkin.display.DisplayObjectContainer parent_mc, string itemName, int count, long goldBefore, long goldAfter, global::System.Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.SELL_COMPLETE);
            string message = string.Format(ToMessage(AlertDefinition.Message.SALE_EVOLUTION_ITEM_RESULT),
                HtmlUtils.EvoItemName(itemName),
                count,
                HtmlUtils.Gold(goldAfter - goldBefore)
            );
            return Alert.Create(parent_mc, title, message, callback, null, "sfx_sys009");
        }

        /// <summary>
        /// Card sale confirmation with gold and reverse-coin amounts. Uses a dedicated alert class
        /// shown on parent_mc.
        /// </summary>
        public static IAlert CreateSaleCardConfirm(pumpkin.display.DisplayObjectContainer parent_mc, string name, long gold, long reverseCoin, Action<IAlert, int> callback = null)
        {
            var alert = new SaleCardConfirmAlert(name, gold, reverseCoin, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Confirmation when selling a normal card of A rank or above.
        /// </summary>
        public static Alert CreateSaleOverARankNormalCard(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL_CONFIRM), ToMessage(AlertDefinition.Message.SALE_OVER_A_RANK_NORMAL_CARD), ToLabel(AlertDefinition.Label.SELL), ToLabel(AlertDefinition.Label.SUSPEND), callback);
        }

        /// <summary>
        /// confirmMessages fills the state-check template, and POSITIVE_LABEL is the only label
        /// given.
        /// </summary>
        public static Alert CreateSaleCardStateCheck(pumpkin.display.DisplayObjectContainer parent_mc, string confirmMessages, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), string.Format(ToMessage(AlertDefinition.Message.SALE_CARD_STATE_CHECK), confirmMessages), AbstractAlert.POSITIVE_LABEL, callback: callback);
        }

        /// <summary>
        /// limitCount fills the registration notice.
        /// </summary>
        public static Alert CreateEventNotificationRegister(pumpkin.display.DisplayObjectContainer parent_mc, int limitCount, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVENT_NOTIFICATION), string.Format(ToMessage(AlertDefinition.Message.EVENT_NOTIFICATION_REGISTER), limitCount), callback, "關閉");
        }

        /// <summary>
        /// Warning before registering. string.Format is called with no arguments, so the template
        /// comes back unchanged unless it has malformed braces.
        /// </summary>
        public static Alert CreateEventNotificationRegisterWarning(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVENT_NOTIFICATION), string.Format(ToMessage(AlertDefinition.Message.EVENT_NOTIFICATION_REGISTER_WARNING)), ToLabel(AlertDefinition.Label.REGISTER), ToLabel(AlertDefinition.Label.CLOSE), callback);
        }

        /// <summary>
        /// limitCount fills {0} and setCount fills {1}, with list and close buttons.
        /// </summary>
        public static Alert CreateEventNotificationReachLimit(pumpkin.display.DisplayObjectContainer parent_mc, int limitCount, int setCount, Action<IAlert, int> callback)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVENT_NOTIFICATION), string.Format(ToMessage(AlertDefinition.Message.EVENT_NOTIFICATION_REACH_LIMIT), limitCount, setCount), ToLabel(AlertDefinition.Label.LIST), ToLabel(AlertDefinition.Label.CLOSE), callback);
        }

        /// <summary>
        /// Auto-deck confirmation. Only the callback is named, so default labels apply.
        /// </summary>
        public static Alert CreateAutoDeckConfirm(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            string message = ToMessage(AlertDefinition.Message.AUTO_DECK_CONFIRM);

            var alert = Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT_AUTO), message, callback: callback);
            return alert;
        }

        /// <summary>
        /// The caller passes the message key directly, so one method covers every auto-deck failure
        /// reason.
        /// </summary>
        public static Alert CreateAutoDeckFailure(pumpkin.display.DisplayObjectContainer parent_mc, AlertDefinition.Message errCode, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), ToMessage(errCode), callback, "關閉");
        }

        /// <summary>
        /// deckName fills the removal confirmation.
        /// </summary>
        public static Alert CreateRemoveDeckConfirm(pumpkin.display.DisplayObjectContainer parent_mc, string deckName, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), string.Format(ToMessage(AlertDefinition.Message.REMOVE_DECK_CONFIRM), deckName), AbstractAlert.POSITIVE_LABEL, callback: callback);
        }

        /// <summary>
        /// no fills the invalid deck number message.
        /// </summary>
        public static Alert CreateInvalidDeckNo(pumpkin.display.DisplayObjectContainer parent_mc, int no, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), string.Format(ToMessage(AlertDefinition.Message.INVALID_DECK_NO), no), callback, "關閉");
        }

        /// <summary>
        /// The deck cost limit has been reached.
        /// </summary>
        public static Alert CreateCantEditDeckReasonMaxCostMax(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), ToMessage(AlertDefinition.Message.CANT_EDIT_DECK_REASON_COST_MAX), callback, "關閉");
        }

        /// <summary>
        /// Deck master restriction. The master's description comes first. The three
        /// attribute-limited masters and DECK then append a fixed literal reason. Any other value
        /// replaces the whole text with a generic literal, because it assigns rather than appends.
        /// </summary>
        public static Alert CreateCantEditDeckReasonDeckMaster(pumpkin.display.DisplayObjectContainer parent_mc, DeckMaster deckMaster, Action<IAlert, int> callback = null)
        {
            string message = DeckMasterHelper.GetDescription(deckMaster);
            switch (deckMaster)
            {
                case DeckMaster.COMBINATION:
                    message += "由於已選擇六個以上除神屬性之外的棋子，因此無法選擇。";
                    break;
                case DeckMaster.CONTROL:
                    message += "由於已選擇六個以上除魔屬性之外的棋子，因此無法選擇。";
                    break;
                case DeckMaster.BEATDOWN:
                    message += "由於已選擇六個以上除龍屬性之外的棋子，因此無法選擇。";
                    break;
                case DeckMaster.DECK:
                    message += "所選擇的棋子無法使用。";
                    break;
                default:
                    message = "因為編組的屬性限制的緣故無法選擇。";
                    break;
            }
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), message, callback, "關閉");
        }

        /// <summary>
        /// The caller's message is shown as-is under the deck-edit title.
        /// </summary>
        public static Alert CreateInvalidDeckAssist(pumpkin.display.DisplayObjectContainer parent_mc, string message, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), message, callback, "關閉");
        }

        /// <summary>
        /// Deck is incomplete because it exceeds the cost limit.
        /// </summary>
        public static Alert CreateIncompleteDeckReasonCostOver(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), ToMessage(AlertDefinition.Message.INCOMPLETE_DECK_REASON_COSTOVER), callback, "關閉");
        }

        /// <summary>
        /// Deck is busy and cannot be edited.
        /// </summary>
        public static Alert CreateCantEditDeckReasonBusy(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), ToMessage(AlertDefinition.Message.CANT_EDIT_DECK_REASON_BUSY), callback, "關閉");
        }

        /// <summary>
        /// sameCardLimit fills the duplicate-card limit message.
        /// </summary>
        public static Alert CreateCantEditDeckReasonSameCardLimit(pumpkin.display.DisplayObjectContainer parent_mc, int sameCardLimit, Action<IAlert, int> callback = null)
        {
            string message = string.Format(ToMessage(AlertDefinition.Message.CANT_EDIT_DECK_REASON_SAME_CARD_LIMIT), sameCardLimit);
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), message, callback, "關閉");
        }

        /// <summary>
        /// maxDeckCount fills the deck-full message.
        /// </summary>
        public static Alert CreateCantEditDeckReasonFull(pumpkin.display.DisplayObjectContainer parent_mc, int maxDeckCount, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), string.Format(ToMessage(AlertDefinition.Message.CANT_EDIT_DECK_REASON_FULL), maxDeckCount), callback, "關閉");
        }

        /// <summary>
        /// Deck has too few cards. maxDeckCount fills the template.
        /// </summary>
        public static Alert CreateCantEditDeckReasonShortCard(pumpkin.display.DisplayObjectContainer parent_mc, int maxDeckCount, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), string.Format(ToMessage(AlertDefinition.Message.CANT_EDIT_DECK_REASON_SHORT_CARD), maxDeckCount), callback, "關閉");
        }

        /// <summary>
        /// The leader cannot be changed.
        /// </summary>
        public static Alert CreateCantChangeLeader(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_LEADER), ToMessage(AlertDefinition.Message.CANT_CHANGE_LEADER), callback, "關閉");
        }

        /// <summary>
        /// Shows a trial deck's description image. Returns null without showing anything when the
        /// deck or its bundle name is null. The image is 1024x1024 from the "trialdeck" path, with
        /// the close button offset by -65 scaled by LayoutUtils.MIN_SCALE.
        /// </summary>
        public static AssetDisplayAlert CreateTrialDeckDescription(pumpkin.display.DisplayObjectContainer parent_mc, Main.Models.ICardDeck deck)
        {
            if (deck == null || deck.DescriptionAssetBundleName == null) return null;
            return CreateAssetDisplay(parent_mc, "trialdeck", deck.DescriptionAssetBundleName, 1024.0f, 1024.0f, -65.0f * LayoutUtils.MIN_SCALE);
        }

        /// <summary>
        /// Deck name input, seeded with the current deckName.
        /// </summary>
        public static InputDeckNameAlert CreateChangeDeckName(pumpkin.display.DisplayObjectContainer parent_mc, string deckName, Action<IAlert, int> callback = null)
        {
            InputDeckNameAlert alert;
            alert = new InputDeckNameAlert(deckName, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// The item is unavailable. No title.
        /// </summary>
        public static Alert CreateUnavailableItem(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, null, ToMessage(AlertDefinition.Message.UNAVAILABLE_ITEM), callback, "關閉");
        }

        /// <summary>
        /// Star-piece stamina recovery confirmation. A BATTLE reason swaps in the battle-specific
        /// template. requireStarPiece fills {0}. LawAlert gets null labels, which leaves label
        /// choice to it, and a sound effect name.
        /// </summary>
        public static Alert CreateRecoveryStaminaConfirm(pumpkin.display.DisplayObjectContainer parent_mc, int requireStarPiece, StaminaRecoveryReason reason, Action<IAlert, int> callback = null)
        {
            var message = AlertDefinition.Message.RECOVERY_STAMINA_CONFIRM;
            if (reason == StaminaRecoveryReason.BATTLE) { message = AlertDefinition.Message.RECOVERY_STAMINA_FOR_BATTLE_CONFIRM; }
            return LawAlert.Create(parent_mc, ToTitle(AlertDefinition.Title.RECOVERY_STAMINA), string.Format(ToMessage(message), requireStarPiece), null, null, callback, "sfx_sys005");
        }

        /// <summary>
        /// Card box expansion. The format arguments fill {0}..{6} in order: cost, addCount twice,
        /// then normal and upgrade box counts, each followed by maxBoxSlot.
        /// </summary>
        public static Alert CreateAddCardBoxConfirm(pumpkin.display.DisplayObjectContainer parent_mc, int requireStarPiece, int addCount, int normalBoxCount, int upgradeBoxCount, int maxBoxSlot, Action<IAlert, int> callback = null)
        {
            return LawAlert.Create
            (
                parent_mc,
                ToTitle(AlertDefinition.Title.ADD_CARD_BOX),
                string.Format(ToMessage(AlertDefinition.Message.ADD_CARD_BOX_CONFIRM),
                    requireStarPiece,
                    addCount, addCount,
                    normalBoxCount, maxBoxSlot,
                    upgradeBoxCount, maxBoxSlot
                ),
                null,
                null,
                callback,
                "sfx_sys005"
            );
        }

        /// <summary>
        /// Continue confirmation. requireStarPiece fills {0} and haveStarPiece fills {1}.
        /// </summary>
        public static Alert CreateContinueGameConfirm(pumpkin.display.DisplayObjectContainer parent_mc, int requireStarPiece, int haveStarPiece, Action<IAlert, int> callback = null)
        {
            return LawAlert.Create(parent_mc, ToTitle(AlertDefinition.Title.BATTLE), string.Format(ToMessage(AlertDefinition.Message.CONTINUE_GAME_CONFIRM), requireStarPiece, haveStarPiece), null, null, callback, "sfx_sys005");
        }

        /// <summary>
        /// Stamina has been recovered.
        /// </summary>
        public static Alert CreateRecoveryStamina(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.RECOVERY_STAMINA), ToMessage(AlertDefinition.Message.RECOVERY_STAMINA), callback, "關閉");
        }

        /// <summary>
        /// newMaxBoxSlot fills the new box size.
        /// </summary>
        public static Alert CreateAddCardBox(pumpkin.display.DisplayObjectContainer parent_mc, int newMaxBoxSlot, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.ADD_CARD_BOX), string.Format(ToMessage(AlertDefinition.Message.ADD_CARD_BOX), newMaxBoxSlot), callback, "關閉");
        }

        /// <summary>
        /// The game continued.
        /// </summary>
        public static Alert CreateContinueGame(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.BATTLE), ToMessage(AlertDefinition.Message.CONTINUE_GAME), callback, "關閉");
        }

        /// <summary>
        /// Star pieces purchased. A null label and a sound name make the dialog play a purchase
        /// sound.
        /// </summary>
        public static Alert CreateStarPiecePurchased(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STAR_PIECE), ToMessage(AlertDefinition.Message.STAR_PIECE_PURCHASED), callback, null, "sfx_sys008");
        }

        /// <summary>
        /// A null packName falls back to a fixed literal. The resulting name is both the title and
        /// the template argument.
        /// </summary>
        public static Alert CreateSpecialPackPurchased(pumpkin.display.DisplayObjectContainer parent_mc, string packName, Action<IAlert, int> callback = null)
        {
            string title = packName ?? "記念包";
            string message = string.Format(ToMessage(AlertDefinition.Message.SPECIAL_PACK_PURCHASED), title);
            return Alert.Create(parent_mc, title, message, callback, null, "sfx_sys008");
        }

        /// <summary>
        /// Purchase recovery succeeded, with a sound and no title.
        /// </summary>
        public static Alert CreateRecoveryPurchaseSuccess(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, null, ToMessage(AlertDefinition.Message.RECOVERY_PURCHASE_SUCCESS), callback, null, "sfx_sys008");
        }

        /// <summary>
        /// A leftover purchase receipt is invalid.
        /// </summary>
        public static Alert CreateRemainingPurchasedReceiptInvalid(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STAR_PIECE), ToMessage(AlertDefinition.Message.REMAINING_PURCHASED_RECEIPT_INVALID), callback, "關閉");
        }

        /// <summary>
        /// A leftover purchase receipt needs confirmation.
        /// </summary>
        public static Alert CreateRemainingPurchasedReceiptConfirm(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STAR_PIECE), ToMessage(AlertDefinition.Message.REMAINING_PURCHASED_RECEIPT_CONFIRM), callback, ToLabel(AlertDefinition.Label.CONFIRM));
        }

        /// <summary>
        /// Age-range notice. Title and body come from the model. The wrapper lambda makes a null
        /// callback a no-op.
        /// </summary>
        public static Alert CreateAgeRangeAlert(pumpkin.display.DisplayObjectContainer parent_mc, ImmutablePurchaseAgeRangeModel ageRange, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ageRange.GetAgeZoneTitle(), ageRange.GetAgeZoneDescription(), (sender, index) => {
                if (callback != null) callback(sender, index);
            }, ToLabel(AlertDefinition.Label.OK));
        }

        /// <summary>
        /// Purchase limit exceeded. Fixed literal title and the age zone description as the body.
        /// Same null-safe wrapper as above.
        /// </summary>
        public static Alert CreatePurchaseProductLimitOverAlert(pumpkin.display.DisplayObjectContainer parent_mc, ImmutablePurchaseAgeRangeModel ageRange, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, "無法購入", ageRange.GetAgeZoneDescription(), (sender, index) => {
                if (callback != null) callback(sender, index);
            }, ToLabel(AlertDefinition.Label.OK));
        }

        /// <summary>
        /// Friend removal confirmation with release and cancel buttons.
        /// </summary>
        public static Alert CreateFriendDelete(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND_DELETE), ToMessage(AlertDefinition.Message.FRIEND_DELETE), ToLabel(AlertDefinition.Label.RELEASE), ToLabel(AlertDefinition.Label.CANCEL), callback);
        }

        /// <summary>
        /// friendName is the first parameter here, before parent_mc, unlike most methods.
        /// </summary>
        public static Alert CreateFriendDeleteResult(string friendName, pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND_DELETE), string.Format(ToMessage(AlertDefinition.Message.FRIEND_DELETE_RESULT), friendName), callback, "關閉");
        }

        /// <summary>
        /// Friend request sent.
        /// </summary>
        public static Alert CreateFriendApplySuccess(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND), ToMessage(AlertDefinition.Message.FRIEND_APPLY_SUCCESS), callback, "關閉");
        }

        /// <summary>
        /// Friend request limit reached.
        /// </summary>
        public static Alert CreateFriendApplyMax(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND), ToMessage(AlertDefinition.Message.FRIEND_APPLY_MAX), callback, "關閉");
        }

        /// <summary>
        /// Friend acceptance limit reached.
        /// </summary>
        public static Alert CreateFriendAgreeMax(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND), ToMessage(AlertDefinition.Message.FRIEND_AGREE_MAX), callback, "關閉");
        }

        /// <summary>
        /// friendName fills the acceptance result. The parameter order is name first.
        /// </summary>
        public static Alert CreateFriendAgreeResult(string friendName, pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND), string.Format(ToMessage(AlertDefinition.Message.FRIEND_AGREE_RESULT), friendName), callback, "關閉");
        }

        /// <summary>
        /// friendName fills the decline result. The parameter order is name first.
        /// </summary>
        public static Alert CreateFriendDisagreeResult(string friendName, pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND), string.Format(ToMessage(AlertDefinition.Message.FRIEND_DISAGREE_RESULT), friendName), callback, "關閉");
        }

        /// <summary>
        /// Introduction text copied.
        /// </summary>
        public static Alert CreateFriendIntroduceCopy(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND_INTRODUCE), ToMessage(AlertDefinition.Message.FRIEND_INTRODUCE_COPY), callback, "關閉");
        }

        /// <summary>
        /// Introduction code sent.
        /// </summary>
        public static Alert CreateSendIntroduceCode(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND_INTRODUCE_CODE), ToMessage(AlertDefinition.Message.SEND_INTRODUCE_CODE), callback, "關閉");
        }

        /// <summary>
        /// Premium gacha confirmation. The Lilia gacha uses its own template without the cost, and
        /// any other gacha formats requireStarPieces into its template.
        /// </summary>
        public static Alert CreateConfirmPremiumGacha(pumpkin.display.DisplayObjectContainer parent_mc, bool isLiliaGacha, int requireStarPieces, Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.GACHA_CONFIRM);
            string message = isLiliaGacha ? ToMessage(AlertDefinition.Message.LILIA_GACHA_CONFIRM) : string.Format(ToMessage(AlertDefinition.Message.PREMIUM_GACHA_CONFIRM), requireStarPieces);
            return Alert.Create(parent_mc, title, message, AbstractAlert.POSITIVE_LABEL, callback: callback);
        }

        /// <summary>
        /// eventCoinName fills {0} and requireEventCoin fills {1}.
        /// </summary>
        public static Alert CreateConfirmEventCoinGacha(pumpkin.display.DisplayObjectContainer parent_mc, string eventCoinName, int requireEventCoin, Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.GACHA_CONFIRM);
            string message = string.Format(ToMessage(AlertDefinition.Message.EVENTCOIN_GACHA_CONFIRM), eventCoinName, requireEventCoin);
            return Alert.Create(parent_mc, title, message, AbstractAlert.POSITIVE_LABEL, callback: callback);
        }

        /// <summary>
        /// requireGold fills the gold gacha template.
        /// </summary>
        public static Alert CreateConfirmGoldGacha(pumpkin.display.DisplayObjectContainer parent_mc, int requireGold, Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.GACHA_CONFIRM);
            string message = string.Format(ToMessage(AlertDefinition.Message.GOLD_GACHA_CONFIRM), requireGold);
            return Alert.Create(parent_mc, title, message, AbstractAlert.POSITIVE_LABEL, callback: callback);
        }

        /// <summary>
        /// price fills the gacha template.
        /// </summary>
        public static Alert CreateConfirmOthellotoGacha(pumpkin.display.DisplayObjectContainer parent_mc, int price, Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.GACHA_CONFIRM);
            string message = string.Format(ToMessage(AlertDefinition.Message.OTHELLOTO_GACHA_CONFIRM), price);
            return Alert.Create(parent_mc, title, message, AbstractAlert.POSITIVE_LABEL, callback: callback);
        }

        /// <summary>
        /// Gacha limit reached. resetTime fills the template. Takes no callback and uses the
        /// cast-null overload.
        /// </summary>
        public static Alert CreateGachaLimitError(pumpkin.display.DisplayObjectContainer parent_mc, string resetTime)
        {
            string title = ToTitle(AlertDefinition.Title.GACHA);
            string message = string.Format(ToMessage(AlertDefinition.Message.DREAM_GACHA_LIMITED), resetTime);
            return Alert.Create(parent_mc, title, message, (Action<IAlert, int>)null, "關閉");
        }

        /// <summary>
        /// Username input seeded with the current name.
        /// </summary>
        public static InputUsernameAlert CreateInputUsername(pumpkin.display.DisplayObjectContainer parent_mc, string username, Action<IAlert, int> callback = null)
        {
            InputUsernameAlert alert;
            alert = new InputUsernameAlert(username, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Combined username and terms input. The callback is required.
        /// </summary>
        public static InputUsernameAndTermsAlert CreateInputUsernameAndTerms(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback)
        {
            InputUsernameAndTermsAlert alert;
            alert = new InputUsernameAndTermsAlert(callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Name change confirmation. newName fills the template. The two literal labels are given
        /// directly, not through ToLabel.
        /// </summary>
        public static Alert CreateUsernameConfirm(pumpkin.display.DisplayObjectContainer parent_mc, string newName, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.USER_NAME_CONFIRM), string.Format(ToMessage(AlertDefinition.Message.USER_NAME_CONFIRM), newName), "是", "否", callback);
        }

        /// <summary>
        /// Username changed.
        /// </summary>
        public static Alert CreateChangeUsernameSuccess(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_SUCCESS), ToMessage(AlertDefinition.Message.CHANGE_USER_NAME_SUCCESS), callback, "關閉");
        }

        /// <summary>
        /// Comment input with the complete label. 30 is passed as the fourth constructor value.
        /// </summary>
        public static InputCommentAlert CreateInputUserComment(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            InputCommentAlert alert;
            alert = new InputCommentAlert(ToTitle(AlertDefinition.Title.INPUT_USER_COMMENT), ToMessage(AlertDefinition.Message.INPUT_USER_COMMENT), ToLabel(AlertDefinition.Label.INPUT_COMPLETE), 30, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// newComment fills the confirmation. It uses literal yes/no labels like the username
        /// confirmation.
        /// </summary>
        public static Alert CreateInputUserCommentConfirm(pumpkin.display.DisplayObjectContainer parent_mc, string newComment, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.INPUT_USER_COMMENT_CONFIRM), string.Format(ToMessage(AlertDefinition.Message.INPUT_USER_COMMENT_CONFIRM), newComment), "是", "否", callback);
        }

        /// <summary>
        /// Comment changed.
        /// </summary>
        public static Alert CreateChangeUserCommentSuccess(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_SUCCESS), ToMessage(AlertDefinition.Message.CHANGE_USER_COMMENT_SUCCESS), callback, "關閉");
        }

        /// <summary>
        /// User ID copied.
        /// </summary>
        public static Alert CreateUserIdCopy(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.USER_ID_COPY), ToMessage(AlertDefinition.Message.USER_ID_COPY), callback, "關閉");
        }

        /// <summary>
        /// The message list is empty.
        /// </summary>
        public static Alert CreateMessageListEmpty(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.MESSAGE_LIST), ToMessage(AlertDefinition.Message.MESSAGE_LIST_EMPTY), callback, "關閉");
        }

        public static Alert CreateHistoryEmpty(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.HISTORY), ToMessage(AlertDefinition.Message.HISTORY_EMPTY), callback, "關閉");
        }

        /// <summary>
        /// Resource download notice. The title and body are fixed literals, not AlertDefinition
        /// keys.
        /// </summary>
        public static Alert DownloadFile(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, "資源更新", "將會下載遊戲更新資源檔，推薦連接wifi進行下載，否則有可能產生額外的流量費用\n下載檔案大小：約253MB", callback, "關閉");
        }

        /// <summary>
        /// Star-piece breakdown showing the paid and free counts.
        /// </summary>
        public static StarPieceInfoAlert CreateStarPieceInfo(pumpkin.display.DisplayObjectContainer parent_mc, int paid, int free, Action<IAlert, int> callback = null)
        {
            var alert = new StarPieceInfoAlert(paid, free, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Shows the device-change passcode for userId with its expire value.
        /// </summary>
        public static DisplayPasscodeAlert CreateDisplayPasscode(pumpkin.display.DisplayObjectContainer parent_mc, string userId, string passcode, double expire, Action<IAlert, int> callback = null)
        {
            var alert = new DisplayPasscodeAlert(userId, passcode, expire, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// SNS link confirmation. The SNS display name from SNSLinkHelper fills the template.
        /// </summary>
        public static IAlert CreateConfirmSNSLink(pumpkin.display.DisplayObjectContainer parent_mc, SNSType snsType, Action<IAlert, int> callback = null)
        {
            string snsName = SNSLinkHelper.GetSNSName(snsType);
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_DEVICE), string.Format(ToMessage(AlertDefinition.Message.CONFIRM_SNS_LINK), snsName), AbstractAlert.POSITIVE_LABEL, callback: callback);
        }

        /// <summary>
        /// The SNS name fills both the title and the message templates.
        /// </summary>
        public static IAlert CreateSNSLinkCompleted(pumpkin.display.DisplayObjectContainer parent_mc, SNSType snsType, Action<IAlert, int> callback = null)
        {
            string snsName = SNSLinkHelper.GetSNSName(snsType);
            return Alert.Create(parent_mc, string.Format(ToTitle(AlertDefinition.Title.SNS_LINK), snsName), string.Format(ToMessage(AlertDefinition.Message.SNS_LINK_COMPLETED), snsName), callback, "關閉");
        }

        /// <summary>
        /// The SNS account is already linked. Only the callback is named, so default labels apply.
        /// </summary>
        public static IAlert CreateCantSNSLinkForAlready(pumpkin.display.DisplayObjectContainer parent_mc, SNSType type, Action<IAlert, int> callback = null)
        {
            string snsName = SNSLinkHelper.GetSNSName(type);
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_DEVICE), string.Format(ToMessage(AlertDefinition.Message.CANT_SNS_LINK_FOR_ALREADY), snsName), callback: callback);
        }

        /// <summary>
        /// SNS unlink confirmation. The SNS name goes only into the title.
        /// </summary>
        public static IAlert CreateConfirmSNSUnlink(pumpkin.display.DisplayObjectContainer parent_mc, SNSType snsType, Action<IAlert, int> callback = null)
        {
            string snsName = SNSLinkHelper.GetSNSName(snsType);
            return Alert.Create(parent_mc, string.Format(ToTitle(AlertDefinition.Title.SNS_UNLINK), snsName), ToMessage(AlertDefinition.Message.CONFIRM_SNS_UNLINK), AbstractAlert.POSITIVE_LABEL, callback: callback);
        }

        /// <summary>
        /// Unlink completed. The SNS name appears in both the title and the message.
        /// </summary>
        public static IAlert CreateSNSUnlinkCompleted(pumpkin.display.DisplayObjectContainer parent_mc, SNSType snsType, Action<IAlert, int> callback = null)
        {
            string snsName = SNSLinkHelper.GetSNSName(snsType);
            return Alert.Create(parent_mc, string.Format(ToTitle(AlertDefinition.Title.SNS_UNLINK), snsName), string.Format(ToMessage(AlertDefinition.Message.SNS_UNLINK_COMPLETED), snsName), callback, "關閉");
        }

        /// <summary>
        /// Region restriction notice. No title.
        /// </summary>
        public static Alert CreateAreaLimit(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, null, ToMessage(AlertDefinition.Message.AREA_LIMIT), callback, "關閉");
        }

        /// <summary>
        /// Not enough reverse coin for an exchange. Sell and close buttons let the callback lead to
        /// selling.
        /// </summary>
        public static IAlert CreateCantBuyShortReverseCoin(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc,
                ToTitle(AlertDefinition.Title.CHANGE_NOT),
                ToMessage(AlertDefinition.Message.PURCHASE_SHORT_REVERSE_COIN),
                ToLabel(AlertDefinition.Label.SELL),
                ToLabel(AlertDefinition.Label.CLOSE),
                callback
            );
        }

        /// <summary>
        /// The sale is outside its schedule.
        /// </summary>
        public static IAlert CreateBuyCardSaleError(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc,
                ToTitle(AlertDefinition.Title.SALE_OUT_OF_SCHEDULE),
                ToMessage(AlertDefinition.Message.PURCHASE_SALE_ERROR),
                callback, "關閉");
        }

        /// <summary>
        /// Entering the sale.
        /// </summary>
        public static IAlert CreateBuyCardSaleEnter(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc,
                ToTitle(AlertDefinition.Title.SALE_ENTER),
                ToMessage(AlertDefinition.Message.PURCHASE_SALE_ENTER),
                callback, "關閉");
        }

        /// <summary>
        /// Item card exchange confirmation. The shop type, name, coin amount and event coin id go
        /// to a dedicated alert.
        /// </summary>
        public static IAlert CreateShopItemCardConfirm(pumpkin.display.DisplayObjectContainer parent_mc, ShopType shopType, string name, long coin, string eventCoinId, Action<IAlert, int> callback = null)
        {
            var alert = new ShopItemCardConfirmAlert(shopType, name, coin, eventCoinId, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Quantity input for a shop item. The title is the type name plus a fixed literal suffix,
        /// and 1 is passed before eventCoinId.
        /// </summary>
        public static ShopItemInputCountAlert CreateShopItemInputCount(pumpkin.display.DisplayObjectContainer parent_mc, string ShopItemTypeName, string shopItemName, long price, string eventCoinId, Action<IAlert, int> callback = null)
        {
            string title = ShopItemTypeName + "交換";

            var alert = new ShopItemInputCountAlert(title, shopItemName, price, 1, eventCoinId, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Event exchange confirmation with a reverse-coin cost.
        /// </summary>
        public static IAlert CreateBuyEventConfirm(pumpkin.display.DisplayObjectContainer parent_mc, string name, long reverseCoin, Action<IAlert, int> callback = null)
        {
            var alert = new ShopItemEventConfirmAlert(name, reverseCoin, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Purchase result. The total cost is the current price times the bought count. The shop
        /// type picks how the cost is written, and the item type picks the message template.
        /// </summary>
        public static IAlert CreateBuyShopItemCompleted(pumpkin.display.DisplayObjectContainer parent_mc, ShopType shopType, Main.Models.IShopItem shopItem, int buyShopItemCount, string usedCoinName, Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.BUY_SHOP_ITEM);
            string name = shopItem.Name;
            // For example, a price of 300 with 3 bought gives 900.
            int usedCoin = shopItem.CurrentPrice * buyShopItemCount;

            string usedCoinStr = string.Empty;
            // Shop types not listed leave usedCoinStr empty.
            switch (shopType)
            {
                case ShopType.REVERSE_COIN:
                    usedCoinStr = HtmlUtils.ReverseCoin(usedCoin) + "逆転幣";
                    break;
                case ShopType.BATTLE_COIN:
                    usedCoinStr = HtmlUtils.BattleCoin(usedCoin, false) + "對戰幣";
                    break;
                case ShopType.EVENT_COIN:
                    // A null usedCoinName falls back to a fixed literal. Here the name comes
                    // before the amount, while the other two types put the amount first.
                    usedCoinStr = (usedCoinName ?? "活動幣") + HtmlUtils.EventCoin(usedCoin);
                    break;
                default:
                    break;
            }


            string message = string.Empty;
            // Item types not listed leave message empty, so the alert shows only the title.
            switch (shopItem.GetItemType())
            {
                case ShopItemType.CARD:
                    message = string.Format(ToMessage(AlertDefinition.Message.BUY_CARD), HtmlUtils.EvoItemName(name), buyShopItemCount, usedCoinStr);
                    break;
                case ShopItemType.EVOITEM:
                    message = string.Format(ToMessage(AlertDefinition.Message.BUY_EVOITEM), HtmlUtils.EvoItemName(name), buyShopItemCount, usedCoinStr);
                    break;
                case ShopItemType.GOLD:
                case ShopItemType.REVERSE_COIN:
                case ShopItemType.BATTLE_COIN:
                    // These three item types are expected to implement IShopItemCoin. The short
                    // name already includes the bought amount, so the count is not a separate
                    // argument.
                    var itemNameStr = (shopItem as Main.Models.IShopItemCoin).GetShortNameWithAmount(buyShopItemCount);
                    message = string.Format(ToMessage(AlertDefinition.Message.BUY_COIN), HtmlUtils.EvoItemName(itemNameStr), usedCoinStr);
                    break;
                default:
                    break;
            }

            return Alert.Create(parent_mc, title, message, callback, "關閉");
        }

        /// <summary>
        /// Event exchange completed. The event name and the reverse coin spent are HTML-formatted,
        /// with challenge and close buttons.
        /// </summary>
        public static IAlert CreateBuyEventCompleted(pumpkin.display.DisplayObjectContainer parent_mc, string name, long usedReverseCoin, Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.BUY_SHOP_ITEM);
            string message = string.Format(ToMessage(AlertDefinition.Message.PURCHASED_EVENT), HtmlUtils.EventName(name), HtmlUtils.ReverseCoin(usedReverseCoin));

            return Alert.Create(parent_mc, title, message, ToLabel(AlertDefinition.Label.CHALLENGE), ToLabel(AlertDefinition.Label.CLOSE), callback);
        }

        /// <summary>
        /// The event was already exchanged.
        /// </summary>
        public static IAlert CreateBuyEventAlreadyExchanged(pumpkin.display.DisplayObjectContainer parent_mc, string name, Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.CHANGE_EVENT_UNAVAILABLE);
            string message = string.Format(ToMessage(AlertDefinition.Message.PURCHASED_EVENT_ALREADY_EXCHANGED), HtmlUtils.EventName(name));

            return Alert.Create(parent_mc, title, message, callback, "關閉");
        }

        /// <summary>
        /// The event is outside its schedule.
        /// </summary>
        public static IAlert CreateBuyEventOutOfSchedule(pumpkin.display.DisplayObjectContainer parent_mc, string name, Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.CHANGE_EVENT_UNAVAILABLE);
            string message = string.Format(ToMessage(AlertDefinition.Message.PURCHASED_EVENT_OUT_OF_SCHEDULE), HtmlUtils.EventName(name));

            return Alert.Create(parent_mc, title, message, callback, "關閉");
        }

        /// <summary>
        /// Not enough battle coin.
        /// </summary>
        public static IAlert CreateCantBuyShortBattleCoin(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc,
                ToTitle(AlertDefinition.Title.CHANGE_NOT),
                ToMessage(AlertDefinition.Message.PURCHASE_SHORT_BATTLE_COIN),
                callback, "關閉"
            );
        }

        /// <summary>
        /// The class requirement is not met. The card name (HTML-formatted) and needClassName fill
        /// the template.
        /// </summary>
        public static IAlert CreateCantBuyNotReachClass(pumpkin.display.DisplayObjectContainer parent_mc, string cardName, string needClassName, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_NOT), string.Format(ToMessage(AlertDefinition.Message.PURCHASE_NOT_REACH_CLASS), HtmlUtils.CardName(cardName), needClassName), callback, "關閉");
        }

        /// <summary>
        /// Not enough event coin. The coin name is prefixed to a fixed literal, not a template.
        /// </summary>
        public static IAlert CreateCantBuyShortEventCoin(pumpkin.display.DisplayObjectContainer parent_mc, string eventCoinName, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_NOT), eventCoinName + "不足的緣故無法交換。", callback, "關閉");
        }

        /// <summary>
        /// Mission change confirmation with literal yes/no labels.
        /// </summary>
        public static IAlert CreateComfirmChangeMission(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.MISSION_CHANGE), ToMessage(AlertDefinition.Message.MISSION_CHANGE), "是", "否", callback);
        }

        /// <summary>
        /// Mission reward received. The reward name is HTML-formatted, and a sound plays.
        /// </summary>
        public static IAlert CreateReceiveMissionReward(pumpkin.display.DisplayObjectContainer parent_mc, string name, Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.MISSION_GET_REWARD);
            string message = string.Format(ToMessage(AlertDefinition.Message.MISSION_GET_REWARD), HtmlUtils.EvoItemName(name));

            return Alert.Create(parent_mc, title, message, callback, null, "sfx_sys075_s");
        }

        /// <summary>
        /// The mission is outside its schedule.
        /// </summary>
        public static IAlert CreateMissionOutOfSchedule(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.MISSION_OUT_OF_SCHEDULE);
            string message = ToMessage(AlertDefinition.Message.MISSION_OUT_OF_SCHEDULE);
            return Alert.Create(parent_mc, title, message, callback, "關閉");
        }

        /// <summary>
        /// The saved-deck slots are full. deckName fills the template, with yes/no buttons.
        /// </summary>
        public static Alert CreateStockDeckMax(pumpkin.display.DisplayObjectContainer parent_mc, string deckName, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_SAVE), string.Format(ToMessage(AlertDefinition.Message.STOCK_DECK_MAX), deckName), ToLabel(AlertDefinition.Label.YES), ToLabel(AlertDefinition.Label.NO), callback);
        }

        /// <summary>
        /// All saved decks are favorites, with list and close buttons.
        /// </summary>
        public static Alert CreateStockDeckAllFavorite(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_SAVE), ToMessage(AlertDefinition.Message.STOCK_DECK_ALL_FAVORITE), ToLabel(AlertDefinition.Label.LIST), ToLabel(AlertDefinition.Label.CLOSE), callback);
        }

        /// <summary>
        /// Comment input for saving a deck, seeded with deckname.
        /// </summary>
        public static InputStockDeckCommentAlert CreateInputStockDeckComment(pumpkin.display.DisplayObjectContainer parent_mc, string deckname, Action<IAlert, int> callback = null)
        {
            InputStockDeckCommentAlert alert;
            alert = new InputStockDeckCommentAlert(deckname, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Deck saved.
        /// </summary>
        public static Alert CreateStockDeckSaved(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_SAVE), ToMessage(AlertDefinition.Message.STOCK_DECK_SAVED), callback, "關閉");
        }

        /// <summary>
        /// deckType, deckName and stockDeckname fill {0}, {1} and {2} for the read confirmation.
        /// </summary>
        public static IAlert CreateStockDeckRead(pumpkin.display.DisplayObjectContainer parent_mc, string deckType, string deckName, string stockDeckname, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STOCK_DECK_READ), string.Format(ToMessage(AlertDefinition.Message.STOCK_DECK_READ), deckType, deckName, stockDeckname), ToLabel(AlertDefinition.Label.YES), ToLabel(AlertDefinition.Label.NO), callback);
        }

        /// <summary>
        /// Saved-deck deletion with delete and close buttons.
        /// </summary>
        public static IAlert CreateStockDeckRemove(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STOCK_DECK_READ), ToMessage(AlertDefinition.Message.STOCK_DECK_DELETE), ToLabel(AlertDefinition.Label.DELETE), ToLabel(AlertDefinition.Label.CLOSE), callback);
        }

        /// <summary>
        /// Saved-deck comment change. Same InputCommentAlert as the user comment, but with the save
        /// label.
        /// </summary>
        public static InputCommentAlert CreateStockDeckChangeComment(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            var alert = new InputCommentAlert(ToTitle(AlertDefinition.Title.STOCK_DECK_COMMENT_CHANGE), ToMessage(AlertDefinition.Message.STOCK_DECK_COMMENT_CHANGE), ToLabel(AlertDefinition.Label.SAVE), 30, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// text fills the how-to-obtain template.
        /// </summary>
        public static Alert CreateHowToGetThisStamp(pumpkin.display.DisplayObjectContainer parent_mc, string text, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.HOWTOGET_STAMP), string.Format(ToMessage(AlertDefinition.Message.HOWTOGET_STAMP), text), callback, "關閉");
        }

        /// <summary>
        /// topage fills {0} and frompage fills {1}.
        /// </summary>
        public static Alert CreateChangeStampOtherPage(pumpkin.display.DisplayObjectContainer parent_mc, int topage, int frompage, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_STAMP_OTHERPAGE), string.Format(ToMessage(AlertDefinition.Message.CHANGE_STAMP_OTHERPAGE), topage, frompage), ToLabel(AlertDefinition.Label.YES), ToLabel(AlertDefinition.Label.NO), callback);
        }

        /// <summary>
        /// Stamp is on the same page, with yes/no buttons.
        /// </summary>
        public static Alert CreateChangeStampSamePage(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_STAMP_SAMEPAGE), ToMessage(AlertDefinition.Message.CHANGE_STAMP_SAMEPAGE), ToLabel(AlertDefinition.Label.YES), ToLabel(AlertDefinition.Label.NO), callback);
        }

        /// <summary>
        /// maxNum fills the select-limit template.
        /// </summary>
        public static Alert CreateCantSelectStampForTooMany(pumpkin.display.DisplayObjectContainer parent_mc, int maxNum, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STAMP_SETTINGS), string.Format(ToMessage(AlertDefinition.Message.SELECT_AT_ONCE), maxNum), callback, "關閉");
        }

        /// <summary>
        /// The favorite-selection template is always filled with 1.
        /// </summary>
        public static Alert CreateSelectFavoriteShort(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELECT_FAVORITE), string.Format(ToMessage(AlertDefinition.Message.SHORT_FAVORITE_SELECTED), 1), callback, "關閉");
        }

        /// <summary>
        /// maxNum fills the favorite limit template.
        /// </summary>
        public static Alert CreateCantFavoriteForTooMany(pumpkin.display.DisplayObjectContainer parent_mc, int maxNum, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELECT_FAVORITE), string.Format(ToMessage(AlertDefinition.Message.CANT_FAVORITE_FOR_TOO_MANY), maxNum), callback, "關閉");
        }

        public static Alert CreateBattleJoin(pumpkin.display.DisplayObjectContainer parent_mc, string battleName, int betBattleCoin, Action<IAlert, int> callback = null)
        {
            // A bet of zero or less uses the free template with only battleName. Otherwise the
            // coin template takes betBattleCoin as {0} and battleName as {1}.
            string message = (betBattleCoin <= 0) ? string.Format(ToMessage(AlertDefinition.Message.BATTLE_JOIN_FREE), battleName) : string.Format(ToMessage(AlertDefinition.Message.BATTLE_JOIN_COIN), betBattleCoin, battleName);
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.BATTLE_JOIN), message, ToLabel(AlertDefinition.Label.YES), ToLabel(AlertDefinition.Label.NO), callback);
        }

        /// <summary>
        /// Password input. The message key is passed to the alert, which resolves the text itself.
        /// </summary>
        public static InputPasswordAlert CreateInputPasswordAlert(pumpkin.display.DisplayObjectContainer parent_mc, AlertDefinition.Message messageType, Action<IAlert, int> callback = null)
        {
            InputPasswordAlert alert;
            alert = new InputPasswordAlert(messageType, callback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Clearing the unused cache, with default labels.
        /// </summary>
        public static IAlert CreateClearCacheUnused(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CLEAR_CACHE_UNUSED), ToMessage(AlertDefinition.Message.CLEAR_CACHE_UNUSED), callback: callback);
        }

        /// <summary>
        /// isConfirmation picks the confirmation template over the plain cache-clear template. Both
        /// use default labels.
        /// </summary>
        public static IAlert CreateClearCache(pumpkin.display.DisplayObjectContainer parent_mc, bool isConfirmation, Action<IAlert, int> callback = null)
        {
            AlertDefinition.Message message;
            if (isConfirmation)
            {
                message = AlertDefinition.Message.CLEAR_CACHE_CONFIRMATION;
            }
            else
            {
                message = AlertDefinition.Message.CLEAR_CACHE;
            }
            return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CLEAR_CACHE), ToMessage(message), callback: callback);
        }

        /// <summary>
        /// Support menu alert. The callback is required.
        /// </summary>
        public static SupportAlert CreateSupport(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> selectCallback)
        {
            var alert = new SupportAlert(selectCallback);
            alert.ShowAt(parent_mc);
            return alert;
        }

        /// <summary>
        /// Purchase recovery check finished without interruption.
        /// </summary>
        public static IAlert CreatePurchaseRecoveryCheckCompleted(pumpkin.display.DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
        {
            string title = ToTitle(AlertDefinition.Title.PURCHASE_COMPLETED);
            string message = ToMessage(AlertDefinition.Message.PURCHASE_UNINTERRUPTED);

            return Alert.Create(parent_mc, title, message, callback, "關閉");
        }

        /// <summary>
        /// Private wrapper kept so the factory methods stay short. It resolves a title key through
        /// AlertDefinition.
        /// </summary>
        private static string ToTitle(AlertDefinition.Title title)
        {
            return AlertDefinition.EnumToTitle(title);
        }

        /// <summary>
        /// Resolves a button label key through AlertDefinition.
        /// </summary>
        private static string ToLabel(AlertDefinition.Label label)
        {
            return AlertDefinition.EnumToLabel(label);
        }

        /// <summary>
        /// Resolves a message key. The result is often used as a string.Format template, so its
        /// placeholders must match the arguments each caller supplies.
        /// </summary>
        private static string ToMessage(AlertDefinition.Message message)
        {
            return AlertDefinition.EnumToMessage(message);
        }
    }
}
