/*
 * Builds a user-facing network error message from a WebException. The message starts from a
 * default text, is replaced for some WebExceptionStatus values, and always ends with the status
 * name in brackets. The default text is the same string that SakashoErrorTable uses for
 * NETWORK_ERROR and INTERNAL_CLIENT_ERROR.
 */
using System;
using System.Net;

/// <summary>
/// WebException用メッセージ
/// </summary>
public static class WebExceptionMessage
{
    // ネットワークVer2 //
    public const string NETWORK_ERROR_MESSAGE = "通信發生錯誤\n請確認網路環境，若網路環境正常，請稍後再試。";

    /// <summary>
    /// ネットワークエラーを取得する
    /// </summary>
    /// <param name="exception">The Exception for Web request access failure.</param>
    public static string Get(WebException exception)
    {
        // Starts from the default, so any status with no case below, or with a case that only
        // breaks, keeps it.
        string message = NETWORK_ERROR_MESSAGE;
        // Statuses split into three groups: keep the default, use the short message, or use the
        // message that adds a suggestion to try another network.
        switch (exception.Status)
        {
            // CacheEntryNotFound, ConnectFailure, NameResolutionFailure, Pending, PipelineFailure,
            // ProxyNameResolutionFailure, Timeout and UnknownError only break, so they keep the
            // default text.
            case WebExceptionStatus.CacheEntryNotFound:
                break;
            case WebExceptionStatus.ConnectFailure:
                break;
            case WebExceptionStatus.ConnectionClosed:
                // ConnectionClosed, MessageLengthLimitExceeded, ProtocolError, ReceiveFailure,
                // RequestCanceled, SecureChannelFailure, SendFailure, ServerProtocolViolation and
                // TrustFailure share this shorter message.
                message = "通信エラーが発生しました。";
                break;
            case WebExceptionStatus.KeepAliveFailure:
                // KeepAliveFailure and the two RequestProhibited statuses share the message that
                // suggests another network.
                message = "通信エラーが発生しました。別のネットワーク環境でお試しください。";
                break;
            case WebExceptionStatus.MessageLengthLimitExceeded:
                message = "通信エラーが発生しました。";
                break;
            case WebExceptionStatus.NameResolutionFailure:
                break;
            case WebExceptionStatus.Pending:
                break;
            case WebExceptionStatus.PipelineFailure:
                break;
            case WebExceptionStatus.ProtocolError:
                message = "通信エラーが発生しました。";
                break;
            case WebExceptionStatus.ProxyNameResolutionFailure:
                break;
            case WebExceptionStatus.ReceiveFailure:
                message = "通信エラーが発生しました。";
                break;
            case WebExceptionStatus.RequestCanceled:
                message = "通信エラーが発生しました。";
                break;
            case WebExceptionStatus.RequestProhibitedByCachePolicy:
                message = "通信エラーが発生しました。別のネットワーク環境でお試しください。";
                break;
            case WebExceptionStatus.RequestProhibitedByProxy:
                message = "通信エラーが発生しました。別のネットワーク環境でお試しください。";
                break;
            case WebExceptionStatus.SecureChannelFailure:
                message = "通信エラーが発生しました。";
                break;
            case WebExceptionStatus.SendFailure:
                message = "通信エラーが発生しました。";
                break;
            case WebExceptionStatus.ServerProtocolViolation:
                message = "通信エラーが発生しました。";
                break;
            case WebExceptionStatus.Timeout:
                break;
            case WebExceptionStatus.TrustFailure:
                message = "通信エラーが発生しました。";
                break;
            case WebExceptionStatus.UnknownError:
                break;
        }

        // メッセージ //
        message += "\n\n[" + exception.Status.ToString() + "]";

        // The status name is appended after a blank line, so a Timeout returns the default text
        // followed by "\n\n[Timeout]".
        return message;
    }
}
