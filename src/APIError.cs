/*
 * Describes the result of an API call as a status plus a message for the user. It is built from a
 * received JSON body, an explicit status, a WebException or a SakashoError. The message comes from
 * APIStatusHelper unless one is passed in or the server sends one during maintenance. IsError is
 * derived only from Status, so a body with status "0" gives a non-error object.
 */
using System;
using System.Net;
using SimpleJSON;

/// <summary>
/// APIから返ることのあるエラー
/// </summary>
public class APIError
{
  public APIError(JSONNode node, AppAPI api)
  {
    API = api;
    Parse(node);
  }

  /// <summary>
  /// A null message falls back to the helper's text for the status.
  /// </summary>
  public APIError(APIStatus status, string message, AppAPI api = null)
  {
    Status = status;
    if (message == null) {
      Message = APIStatusHelper.GetAPIErrorMessage(Status);
    } else {
      Message = message;
    }
    API = api;
  }

  public APIError(WebException ex, AppAPI api)
  {
    Status = APIStatus.WEB_EXCEPTION;
    WebException = ex;
    Message = APIStatusHelper.GetWebExceptionMessage(ex);
    API = api;
  }
  
  /// <summary>
  /// API stays null for this kind of error.
  /// </summary>
  public APIError(SakashoError sakashoError)
  {
    Status = APIStatus.SAKASHO_ERROR;
    Message = APIStatusHelper.GetSakashoErrorMessage(sakashoError);
  }

  public UInt64 UserId { get; protected set; }

  public APIStatus Status { get; private set; }
  
  public string Message { get; private set; }
  
  public AppAPI API { get; private set; }

  public WebException WebException { get; private set; }

  public JSONNode RecievedNode { get; private set; }
  
  public bool IsError { get { return ! APIStatusHelper.IsSuccess(Status); } }
  
  public override string ToString()
  {
    return string.Format("[ APIError ]\nStatus = {0},\nMessage = {1}, \n\n{2},\n\nWebException = {3}\n", 
      Status, Message, (API == null ? "null" : API.ToString()),
      (WebException == null ? "null" : WebException.ToString()));
  }
  
  private void Parse(JSONNode node)
  {
    RecievedNode = node;
    // A missing body, or a body without a status key, is reported as STATUS_EMPTY.
    if (RecievedNode == null || RecievedNode["status"] == null) {
      Status = APIStatus.STATUS_EMPTY;
      Message = APIStatusHelper.GetAPIErrorMessage(Status);
    } else {
      string statusString = RecievedNode["status"];
      if (statusString == "0") {
        Status = APIStatus.SUCCESS;
      } else {
        try {
          if (RecievedNode["user_id"] != null) {
            UserId = UInt64.Parse((string)RecievedNode["user_id"]);
          }
          Status = APIStatusHelper.ConvertStatus(statusString);
          if (APIStatusHelper.IsMaintanance(Status)) {
            Message = (string)RecievedNode["message"];
          } else {
            Message = APIStatusHelper.GetAPIErrorMessage(Status);
          }
        } catch (Exception) {
          // Any failure in the block above becomes UNREGISTER_ERROR with the raw status string
          // appended to the message. One such failure is a user_id that is not an unsigned
          // integer.
          Status = APIStatus.UNREGISTER_ERROR;
          Message = APIStatusHelper.GetAPIErrorMessage(Status) + "\n[" + statusString + "]";
        }

        if (APIStatusHelper.IsAccountBan(Status)) {
          // Replaces the XXXX placeholder with the user id, which is 0 when the body had no
          // user_id.
          Message = Message.Replace("XXXX", UserId.ToString());
        }
      }
    } 
  }
}
