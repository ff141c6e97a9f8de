/*
 * Sends JSON requests to the game server over WWW and routes each reply to a subclass hook, a
 * registered callback or a static event. Send starts the Request coroutine, which posts the form
 * body and retries failed or empty replies after TimeoutWait. The reply text is decoded on a
 * thread pool worker, and WaitParsedJSON polls each frame until CheckJSON can run in the
 * coroutine. Successful replies update shared static state (server time, live maintenance, app
 * versions) before the subclass OnSucceed sees the data node. Subclasses set mPath and fill
 * mRequestData before calling Send.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using System.Text;

public class APIFirstPlayStatusEventArgs : EventArgs {
    public APIFirstPlayStatusEventArgs(FirstPlayStatus newStatus) {
        FirstPlayStatus = newStatus;
    }

    public FirstPlayStatus FirstPlayStatus { get; private set; }
}

public class APISessionExpiredEventArgs : EventArgs {
    public APISessionExpiredEventArgs(AppAPI api, APIError apiError) {
        API = api;
        APIError = apiError;
    }

    public AppAPI API { get; private set; }
    public APIError APIError { get; private set; }
}

public class SakashoTokenExpiredEventArgs : EventArgs {
    public SakashoTokenExpiredEventArgs(AppAPI api, APIError apiError) {
        API = api;
        APIError = apiError;
    }

    public AppAPI API { get; private set; }
    public APIError APIError { get; private set; }
}

public class APISakashoTokenOtherIdEventArgs : EventArgs {
    public APISakashoTokenOtherIdEventArgs(AppAPI api, APIError apiError) {
        API = api;
        APIError = apiError;
    }

    public AppAPI API { get; private set; }
    public APIError APIError { get; private set; }
}

public class APISessionInvalidEventArgs : EventArgs {
    public APISessionInvalidEventArgs(AppAPI api, APIError apiError) {
        API = api;
        APIError = apiError;
    }

    public AppAPI API { get; private set; }
    public APIError APIError { get; private set; }
}

public class APIAccountBanEventArgs : EventArgs {
    public APIAccountBanEventArgs(AppAPI api, APIError apiError) {
        API = api;
        APIError = apiError;
    }

    public AppAPI API { get; private set; }
    public APIError APIError { get; private set; }
}

public class APILiveStatusEventArgs : EventArgs {
    public APILiveStatusEventArgs(bool isMaintenance, AppAPI api) {
        IsLiveMaintenance = isMaintenance;
        API = api;
    }

    public bool IsLiveMaintenance { get; private set; }
    public AppAPI API { get; private set; }
}

public class APIAppMaintenanceEventArgs : EventArgs {
    public APIAppMaintenanceEventArgs(AppAPI api, APIError apiError) {
        API = api;
        APIError = apiError;
    }

    public AppAPI API { get; private set; }
    public APIError APIError { get; private set; }
}

public class APIAppUpdateEventArgs : EventArgs {
    /// <summary>
    /// CheckAppVersions raises this with IsForceUpdate true and a null ContinueCallback.
    /// </summary>
    public APIAppUpdateEventArgs(AppAPI api, bool isForce, bool isFirstOfficialUpdate, System.Action continueCallback) {
        API = api;
        IsForceUpdate = isForce;
        IsFirstOfficialUpdate = isFirstOfficialUpdate;
        ContinueCallback = continueCallback;
    }

    public AppAPI API { get; private set; }
    public bool IsFirstOfficialUpdate { get; private set; }
    public bool IsForceUpdate { get; private set; }
    public System.Action ContinueCallback { get; private set; }
}

public abstract class AppAPI {

    /// <summary>
    /// Retry delay that holds the coroutine only while the device reports no network and the
    /// deadline has not passed. With a connection it releases at once, so the retry goes out
    /// immediately. For example, a duration of 1.0 with no network waits at most one second.
    /// </summary>
    private class TimeoutWait : CustomYieldInstruction {
        private double duration;
        private DateTime timeoutTime;

        public TimeoutWait(double duration) {
            this.duration = duration;
        }

        public override bool keepWaiting {
            get { return Application.internetReachability == NetworkReachability.NotReachable && timeoutTime.CompareTo(DateTime.Now) > 0; }
        }

        /// <summary>
        /// Must be called before each yield. Otherwise timeoutTime is the default DateTime, which
        /// is always in the past, and the wait ends at once. It returns this so Request can yield
        /// it directly.
        /// </summary>
        public TimeoutWait ResetTimeout() {
            timeoutTime = DateTime.Now.AddSeconds(duration);
            return this;
        }
    }

    private TimeoutWait mTimeoutWait;
    /// <summary>
    /// Set to true only by the session constructor; SendWithNewSession returns without sending
    /// unless it is true.
    /// </summary>
    protected bool mRequireSession = false;

    /// <summary>
    /// The outer request envelope (os, version, session and the nested data object), serialized
    /// into the data= form field.
    /// </summary>
    private JSONClass mRequestParams;
    /// <summary>
    /// mAllowedPlainText lets a plain JSON reply pass CheckJSON. mAllowedRequestPlainText keeps the
    /// outgoing body unencoded even when the API mode encrypts.
    /// </summary>
    protected bool mAllowedPlainText = false;
    protected bool mAllowedRequestPlainText = false;
    protected bool mIsMathingAPI = false;
    /// <summary>
    /// mIgnoreAppAPIEvent sends every error reply down the failure path instead of raising the
    /// static events, and also lets forced updates reach OnSucceed. mIgnoreAppVersionUpdate does
    /// only the latter.
    /// </summary>
    protected bool mIgnoreAppAPIEvent = false;
    protected bool mIgnoreAppVersionUpdate = false;
    protected bool mUseSSL = false;
    /// <summary>
    /// Counts retries after the first attempt, so the default of 3 allows up to four requests
    /// before OnAPIFailure.
    /// </summary>
    protected int MaxRetryCount = 3;

    protected string mPath;
    /// <summary>
    /// Init nests this under the envelope's data key, so values that subclasses write here are sent
    /// without copying.
    /// </summary>
    protected JSONClass mRequestData;

    /// <summary>
    /// The request's data object (mRequestData), for subclasses that fill it through base.
    /// </summary>
    protected JSONClass RequestData { get { return mRequestData; } }

    /// <summary>
    /// Non-null while a request is in flight; Send treats it as a busy flag and Abort clears it.
    /// </summary>
    private WWW mWWWRequest;
    private string mResponseText;
    /// <summary>
    /// Handed from the worker-thread decode to the coroutine. WaitParsedJSON resets it to null
    /// after use so the next attempt waits again.
    /// </summary>
    private JSONNode mParsedJSON;
    private APIError mWebError;
    private int mRetryCount = 0;
    private bool mUseTransaction = false;
    /// <summary>
    /// Volatile because DecodeJSON sets it on a worker thread while WaitParsedJSON reads it each
    /// frame.
    /// </summary>
    private volatile bool mDecodeFailed = false;

    protected System.Action<AppAPI, APIError> mFailureCallback;

    protected ImmutableSessionModel mSession;

    /// <summary>
    /// Each event starts with an empty handler, so the Invoke calls never meet a null delegate even
    /// when nothing has subscribed.
    /// </summary>
    public static event EventHandler<APIAppMaintenanceEventArgs> AppMaintenanceEvent = (sender, args) => { };
    public static event EventHandler<APILiveStatusEventArgs> LiveStatusEvent = (sender, args) => { };
    public static event EventHandler<APIFirstPlayStatusEventArgs> FirstPlayStatusEvent = (sender, args) => { };
    public static event EventHandler<APISessionExpiredEventArgs> SessionExpiredEvent = (sender, args) => { };
    public static event EventHandler<APISessionInvalidEventArgs> SessionInvalidEvent = (sender, args) => { };
    public static event EventHandler<SakashoTokenExpiredEventArgs> SakashoTokenExpiredEvent = (sender, args) => { };
    public static event EventHandler<APIAccountBanEventArgs> AccountBanEvent = (sender, args) => { };
    public static event EventHandler<APISakashoTokenOtherIdEventArgs> SakashoTokenOtherIdEvent = (sender, args) => { };
    public static event EventHandler<APIAppUpdateEventArgs> AppUpdateEvent = (sender, args) => { };

    public string ResponseText {
        get { return mResponseText; }
    }

    public static string AppRequiredVersion { get; private set; }
    public static string AppLatestVersion { get; private set; }

    /// <summary>
    /// Static, so every API instance shares the latest server time, live status and version
    /// strings.
    /// </summary>
    public static double LastServerTime { get; private set; }
    public static bool IsLiveMaintenance { get; private set; }

    static AppAPI() {
        ApplicationSettings.UpdateAPIModeInstance();
    }

    public AppAPI() {
        Init();
        mRequireSession = false;
    }

    /// <summary>
    /// A session request throws on a null model. A null session string is replaced with an empty
    /// one, so the envelope always carries the session key.
    /// </summary>
    public AppAPI(ImmutableSessionModel session) {
        if (session == null) {
            throw new Exception("no session.");
        }

        Init();
        mSession = session;
        mRequestParams["session"] = mSession?.Session;
        if (mRequestParams["session"] == null) {
            mRequestParams["session"] = string.Empty;
        }
        mRequireSession = true;
    }

    protected virtual double RetryIntervalSeconds { get { return 1.0; } }

    /// <summary>
    /// Swaps in a new session and sends again with the same request data. APIs built without a
    /// session ignore the call.
    /// </summary>
    public void SendWithNewSession(ImmutableSessionModel newSession) {
        if (!mRequireSession) {
            return;
        }
        if(mSession.Session == null) {
        }
        mWWWRequest = null;
        mResponseText = null;
        mSession = newSession;

        mRequestParams["session"] = mSession?.Session;
        if (mRequestParams["session"] == null) {
            mRequestParams["session"] = string.Empty;
        }
        Send();
    }

    public void Abort() {
        if (mWWWRequest == null) {
            return;
        }
        mWWWRequest.Dispose();
        mWWWRequest = null;
    }

    /// <summary>
    /// Aborts first so the in-flight guard in Send passes, then clears the previous error and
    /// reply.
    /// </summary>
    public void Resend() {
        Abort();
        mWebError = null;
        mResponseText = null;
        Send();
    }

    public virtual void Send() {
        mWebError = null;
        // If a request is already in flight, a second Send is dropped rather than starting a
        // parallel one.
        if (mWWWRequest != null) {
            return;
        }

        // Without-account mode reads a canned reply from local files instead of using the network.
        if (IsWithoutAccountMode) {
            UnityUtils.StartCoroutine(LoadDebugJSON());
        }
        else {
            UnityUtils.StartCoroutine(Request());
        }
    }

    private IEnumerator Request() {
        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Content-Type", "application/x-www-form-urlencoded");

        string requestParams = null;
        // Encrypted modes zip and encode the envelope in place before it becomes the data= field;
        // otherwise the raw JSON text is sent.
        if (ApplicationSettings.APIMode.IsCryct && !mAllowedRequestPlainText) {
            string jsonStr = mRequestParams.ToString();
            AESUtils.ToZipAndEncode(ref jsonStr);
            requestParams = string.Format("data={0}", jsonStr);
        }
        else {
            requestParams = string.Format("data={0}", mRequestParams.ToString());
        }
        // The body is the ASCII bytes of the data= string, posted as a form to Path.
        var requestBytes = System.Text.Encoding.ASCII.GetBytes(requestParams);
        mWWWRequest = new WWW(Path, requestBytes, header);
        mWWWRequest.threadPriority = ThreadPriority.Low;

        yield return mWWWRequest;

        // Abort disposes and nulls mWWWRequest during the yield, so a null or unfinished request
        // means the call was cancelled and nothing is reported.
        if (mWWWRequest == null || !mWWWRequest.isDone) {
            yield break;
        }

        if (!string.IsNullOrEmpty(mWWWRequest.error)) {
            // A transport error becomes WEB_EXCEPTION with a user-facing message; debug mode
            // appends the raw WWW error.
            string message = "通信發生錯誤\n請確認網路環境，若網路環境正常，請稍後再試。";
            if (StaticData.Instance.EnabledDebugMode) {
                message += "\n\n[" + mWWWRequest.error + "]";
            }
            mWebError = new APIError(APIStatus.WEB_EXCEPTION, message, this);
        }
        else {
            mResponseText = mWWWRequest.text;
        }

        // Released before any retry so the in-flight check in Send sees no request.
        mWWWRequest.Dispose();
        mWWWRequest = null;

        // Transport errors and empty replies both wait on TimeoutWait and then retry, ending in
        // OnAPIFailure once retries run out.
        if (mWebError != null) {
            yield return mTimeoutWait.ResetTimeout();
            RetryIfNeed();
            yield break;
        }
        else if (string.IsNullOrEmpty(mResponseText)) {
            mWebError = new APIError(APIStatus.STATUS_EMPTY, null, this);
            yield return mTimeoutWait.ResetTimeout();
            RetryIfNeed();
            yield break;
        }

        // Decoding runs off the main thread. WaitParsedJSON collects the result in a coroutine, so
        // CheckJSON and everything it triggers run there rather than on the worker.
        System.Threading.ThreadPool.QueueUserWorkItem((obj) => DecodeJSON());
        UnityUtils.StartCoroutine(WaitParsedJSON());
    }

    public virtual string Path {
        get {
            if (mPath.IndexOf("http://") >= 0) {
                return mPath;
            }

            string root = mIsMathingAPI ? ApplicationSettings.APIMode.MatchingRootDir : ApplicationSettings.APIMode.RootDir;
            if (mUseSSL) {
                root = root.Replace("http://", "https://");
            }
            return root + mPath;
        }
    }

    public SimpleJSON.JSONNode ReceivedNode { get; private set; }

    /// <summary>
    /// The reply's data child, which is what OnSucceed receives; it is null before any success.
    /// </summary>
    public SimpleJSON.JSONNode Data {
        get {
            if (ReceivedNode == null) {
                return null;
            }
            return ReceivedNode["data"];
        }
    }

    public bool IsCryctResponseText { get; private set; }

    public override string ToString() {
        return string.Format("[ AppAPI ]\nPath = {0}\n\nIN.\n{1}\n\nOUT.\n{2}", Path,
            mRequestParams != null ? mRequestParams.ToString() : "null",
            ReceivedNode != null ? ReceivedNode.ToString() : "null");
    }

    /// <summary>
    /// A reply that does not start with { is treated as encrypted, while text such as {"time":...}
    /// is plain and skips decoding. The result is also recorded in IsCryctResponseText, which
    /// CheckJSON uses to reject plain replies.
    /// </summary>
    private bool CheckCryctResponseText(string responseText) {
        if (responseText == null || responseText.Length == 0) {
            return false;
        }

        IsCryctResponseText = (responseText.Substring(0, 1) != "{");
        return IsCryctResponseText;
    }

    /// <summary>
    /// Setting true stamps a new transaction_id into the request data; setting false leaves any
    /// earlier id in place.
    /// </summary>
    protected bool UseTransaction {
        get {
            return mUseTransaction;
        }
        set {
            mUseTransaction = value;
            if (mUseTransaction) {
                mRequestData["transaction_id"] = GenerateTransactionId();
            }
        }
    }

    private void Init() {
        mTimeoutWait = new TimeoutWait(RetryIntervalSeconds);

        mRequestParams = new JSONClass();
        mRequestParams["os"] = (Application.platform == RuntimePlatform.IPhonePlayer) ? "I" : "A";
        mRequestParams["version"] = "2.9.4";

        mRequestData = new JSONClass();
        mRequestParams["data"] = mRequestData;
    }

    /// <summary>
    /// Retries are counted per instance. Once the limit is reached, the last mWebError goes to
    /// OnAPIFailure.
    /// </summary>
    private void RetryIfNeed() {
        if (mRetryCount < MaxRetryCount) {
            ++mRetryCount;
            if (mWWWRequest != null) {
                Abort();
            }
            Send();
        }
        else {
            OnAPIFailure(mWebError);
        }
    }

    /// <summary>
    /// Runs on a thread pool worker. A decode exception only sets mDecodeFailed, so the coroutine
    /// can report JSON_INVALID and retry.
    /// </summary>
    private void DecodeJSON() {
        string responseText = mResponseText;

        try {
            if (CheckCryctResponseText(responseText)) {
                AESUtils.ToDecodeAndUnzip(ref responseText);
            }
        }
        catch (Exception) {
            mDecodeFailed = true;
            return;
        }

        mParsedJSON = ParseToJSON(responseText);
    }

    /// <summary>
    /// Polls once per frame until the worker publishes a node or a failure. A failed decode is
    /// retried like a transport error.
    /// </summary>
    private IEnumerator WaitParsedJSON() {
        while (mParsedJSON == null && !mDecodeFailed) {
            yield return null;
        }
        if (mDecodeFailed) {
            mDecodeFailed = false;
            mWebError = new APIError(APIStatus.JSON_INVALID, APIStatusHelper.GetAPIErrorMessage(APIStatus.JSON_INVALID), this);
            yield return mTimeoutWait.ResetTimeout();
            RetryIfNeed();
            yield break;
        }
        CheckJSON(mParsedJSON);
        mParsedJSON = null;
    }

    /// <summary>
    /// A parse failure falls back to an empty string node rather than null, so the wait loop in
    /// WaitParsedJSON ends for any text.
    /// </summary>
    private JSONNode ParseToJSON(string text) {
        JSONNode ret = null;
        try {
            ret = JSON.Parse(text);
        }
        catch (Exception) {
        }

        return ret ?? string.Empty;
    }

    /// <summary>
    /// Order matters. A plain reply is rejected unless plain text is allowed or the status is
    /// maintenance, so maintenance notices still get through unencrypted. Error statuses then raise
    /// one static event each unless mIgnoreAppAPIEvent is set; other errors go to the failure path,
    /// and non-error replies go to OnAPISucceed.
    /// </summary>
    private void CheckJSON(JSONNode jsonNode) {
        if (jsonNode != null) {
            APIError apiError = new APIError(jsonNode, this);
            if (!APIStatusHelper.IsMaintanance(apiError.Status) && !mAllowedPlainText && !IsCryctResponseText) {
                OnAPIFailure(new APIError(APIStatus.RESPONSE_TEXT_INVALID, APIStatusHelper.GetAPIErrorMessage(APIStatus.RESPONSE_TEXT_INVALID), this));
            }
            else if (apiError.IsError) {
                if (mIgnoreAppAPIEvent) {
                    OnAPIFailure(apiError);
                }
                else if (APIStatusHelper.IsAccountBan(apiError.Status)) {
                    AppAPI.AccountBanEvent.Invoke(this, new APIAccountBanEventArgs(this, apiError));
                }
                else if (APIStatusHelper.IsSessionExpire(apiError.Status)) {
                    AppAPI.SessionExpiredEvent.Invoke(this, new APISessionExpiredEventArgs(this, apiError));
                }
                else if (APIStatusHelper.IsSessionInvalid(apiError.Status)) {
                    AppAPI.SessionInvalidEvent.Invoke(this, new APISessionInvalidEventArgs(this, apiError));
                }
                else if (APIStatusHelper.IsMaintanance(apiError.Status)) {
                    AppAPI.AppMaintenanceEvent.Invoke(this, new APIAppMaintenanceEventArgs(this, apiError));
                }
                else if (APIStatusHelper.IsSakashoTokenExpired(apiError.Status)) {
                    AppAPI.SakashoTokenExpiredEvent.Invoke(this, new SakashoTokenExpiredEventArgs(this, apiError));
                }
                else if (APIStatusHelper.IsSakashoTokenOtherId(apiError.Status)) {
                    AppAPI.SakashoTokenOtherIdEvent.Invoke(this, new APISakashoTokenOtherIdEventArgs(this, apiError));
                }
                else {
                    OnAPIFailure(apiError);
                }
            }
            else {
                OnAPISucceed(jsonNode);
            }
        }
        else {
            OnAPIFailure(new APIError(APIStatus.JSON_INVALID, APIStatusHelper.GetAPIErrorMessage(APIStatus.JSON_INVALID), this));
        }
    }

    /// <summary>
    /// ReceivedNode is set first because the later checks read it. OnSucceed is reached only
    /// through CheckAppVersions.
    /// </summary>
    private void OnAPISucceed(SimpleJSON.JSONNode node) {
        ReceivedNode = node;

        SimpleJSON.JSONNode data = Data;
        SetLastServerTime();
        CheckLiveMaintenance();
        CheckFirstPlayStatus(data);
        CheckAppVersions(data);
    }

    private void SetLastServerTime() {
        // Pushes the reply's time into APIClock, which GenerateTransactionId reads back.
        LastServerTime = ReceivedNode["time"].AsDouble;
        APIClock.Instance.ChangeLastServerTime(LastServerTime);
    }

    /// <summary>
    /// LiveStatusEvent fires only when the maintenance flag flips, not on every reply.
    /// </summary>
    private void CheckLiveMaintenance() {
        bool was = IsLiveMaintenance;
        var status = AppModel.ParseJSONValue(ReceivedNode, "live_status", string.Empty);
        IsLiveMaintenance = (status == "maintenance");
        if (was != IsLiveMaintenance) {
            AppAPI.LiveStatusEvent.Invoke(this, new APILiveStatusEventArgs(IsLiveMaintenance, this));
        }
    }

    private void CheckFirstPlayStatus(SimpleJSON.JSONNode data) {
        // Raised only when the data node carries firstplay_status; the int is cast straight to the
        // enum.
        if (data["firstplay_status"] != null) {
            FirstPlayStatus status = (FirstPlayStatus)data["firstplay_status"].AsInt;
            AppAPI.FirstPlayStatusEvent.Invoke(this, new APIFirstPlayStatusEventArgs(status));
        }
    }

    /// <summary>
    /// Only a forced update can withhold OnSucceed. Unless an ignore flag is set, AppUpdateEvent
    /// fires instead and the subclass never sees the data.
    /// </summary>
    private void CheckAppVersions(SimpleJSON.JSONNode data) {
        AppRequiredVersion = (string)ReceivedNode["app_version"]["required"];
        AppLatestVersion = (string)ReceivedNode["app_version"]["latest"];

        ApplicationUpdateStatus updateStatus = ApplicationUpdateChecker.Check("2.9.4", AppRequiredVersion, AppLatestVersion);
        bool isManualUpdate = (updateStatus == ApplicationUpdateStatus.MANUAL_UPDATE);
        bool isForceUpdate = (updateStatus == ApplicationUpdateStatus.FORCE_UPDATE);
        bool isFirstOfficialUpdate = ApplicationUpdateChecker.IsFirstOfficialUpdate(AppRequiredVersion, AppLatestVersion);

        if (isManualUpdate) {
            OnSucceed(data);
        }
        else if (isForceUpdate) {
            // On a forced update, static data is still registered before the event can stop
            // OnSucceed.
            if (this is GetStaticDataAPI) {
                StaticData.Instance.RegisterStaticData(data);
            }

            if (mIgnoreAppAPIEvent || mIgnoreAppVersionUpdate) {
                OnSucceed(data);
            }
            else {
                AppAPI.AppUpdateEvent.Invoke(this, new APIAppUpdateEventArgs(this, isForceUpdate, isFirstOfficialUpdate, null));
            }
        }
        else {
            OnSucceed(data);
        }

    }

    /// <summary>
    /// The subclass hook runs before the registered callback.
    /// </summary>
    private void OnAPIFailure(APIError error) {
        OnFailure(error);
        if (mFailureCallback != null) {
            mFailureCallback(this, error);
        }
    }

    private string AbsolutePath {
        get {
            return "/api" + mPath;
        }
    }

    /// <summary>
    /// The canned reply path is streaming assets plus Jsons/Dev/_DummyAPI, mPath and .txt.
    /// mAllowedPlainText is set so the plain JSON passes CheckJSON.
    /// </summary>
    private IEnumerator LoadDebugJSON() {
        mAllowedPlainText = true;
        string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, "Jsons/Dev/_DummyAPI" + this.mPath + ".txt");
        string result = null;
        // Paths with a scheme are fetched through WWW; plain file paths are read directly.
        if (filePath.Contains("://")) {
            WWW www = new WWW(filePath);
            yield return www;
            result = www.text;
        }
        else {
            result = System.IO.File.ReadAllText(filePath);
        }

        yield return new WaitForSeconds(0.1f);
        if (result == null) {
            throw new Exception("Not found json file.\n " + filePath);
        }

        mParsedJSON = ParseToJSON(result);

        yield return UnityUtils.StartCoroutine(WaitParsedJSON());
    }

    protected bool IsWithoutAccountMode {
        get {
            return ApplicationSettings.AppMode == AppMode.WITHOUT_ACCOUNT;
        }
    }

    /// <summary>
    /// For example, an APIClock Now of 1234567 scales to 1235, giving 1235- followed by the first
    /// eight hex digits of a new GUID.
    /// </summary>
    private string GenerateTransactionId() {
        Guid guid = Guid.NewGuid();

        double tspan = APIClock.Instance.Now;
        double to = Math.Round(tspan * 1E-3f);

        string uuid = guid.ToString("N").Substring(0, 8);

        return string.Format("{0}-{1}", to, uuid);
    }

    protected abstract void OnSucceed(SimpleJSON.JSONNode data);
    protected abstract void OnFailure(APIError error);
}
