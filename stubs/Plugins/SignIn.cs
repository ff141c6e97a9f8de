// Stand-ins for the sign-in SDKs of Facebook (Facebook.Unity's FB), Twitter (Twitter Kit for Unity) and LINE (the
// LINE SDK for Unity), as SNSLinkHelper calls them (not their code). Nobody signs in here: a login answers with the
// SDK's error and no token; a logout has nobody to log out.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Every call here finishes before it returns: FB.Init marks the SDK initialized and runs its
    /// callback at once, each login hands back its error result inside the call, FB.IsLoggedIn
    /// stays false, and LINE's Logout always reports success; the real SDKs answer a login only
    /// later, after the user acts in their sign-in screens.
    /// </summary>
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public string TokenString { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogOut() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (callback != null) callback(new LoginResult());
        }

        private class LoginResult : ILoginResult
        {
            public string Error { get { return "not signed in"; } }
            public bool Cancelled { get { return false; } }
            public AccessToken AccessToken { get { return null; } }
        }
    }
}

namespace TwitterKit.Unity
{
    public class TwitterAuthToken
    {
        public string token;
        public string secret;
    }

    public class TwitterSession
    {
        public TwitterAuthToken authToken;
    }

    public class ApiError
    {
        public int code;
        public string message;
    }

    public static class Twitter
    {
        public static void Init() { }

        public static void LogOut() { }

        public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
        {
            if (failureCallback != null) failureCallback(new ApiError { code = 1, message = "not signed in" });
        }
    }
}

namespace Line.LineSDK
{
    public class Error
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }

    public class StoredAccessToken
    {
        public string Value { get; set; }
    }

    public class LoginResult
    {
        public StoredAccessToken AccessToken { get; set; }
    }

    public class Unit
    {
    }

    /// <summary>A value, or the error that took its place.</summary>
    public class Result<T>
    {
        private readonly T mValue;
        private readonly Error mError;

        internal Result(T value, Error error)
        {
            mValue = value;
            mError = error;
        }

        public void Match(Action<T> onSuccess, Action<Error> onFailure)
        {
            if (mError == null) onSuccess(mValue);
            else onFailure(mError);
        }
    }

    public class LineSDK
    {
        public static readonly LineSDK Instance = new LineSDK();

        public void Login(string[] scopes, Action<Result<LoginResult>> action)
        {
            action(new Result<LoginResult>(null, new Error { Code = 1, Message = "not signed in" }));
        }

        public void Logout(Action<Result<Unit>> action)
        {
            action(new Result<Unit>(new Unit(), null));
        }
    }
}
