/*
 * Builds one result message from JSON: type and status as enums, title and text as strings, and an
 * optional list of button links.
 */
namespace EvdeMex.App.ReversiD.Common.Models
{
  using System.Collections.Generic;
  using EvdeMex.App.ReversiD.Common.Essentials;
  using EvdeMex.App.ReversiD.Common.Interfaces;
  using SimpleJSON;

  /// <summary>
  /// 結果メッセージモデル
  /// </summary>
  public class ResultMessageModel : AppModel, IMessage
  {
    /// <summary>
    /// コンストラクターのJSON
    /// </summary>
    /// <param name="node">JSONデータ</param>
    public ResultMessageModel(JSONNode node)
    {
      this.Parse(node);
    }

    /// <summary>
    /// systemかフォローか
    /// </summary>
    public ResultMessageType Type { get; private set; }

    /// <summary>
    /// ステータス
    /// </summary>
    public ResultMessageStatus Status { get; private set; }

    /// <summary>
    /// title
    /// </summary>
    public string Title { get; private set; }

    /// <summary>
    /// message
    /// </summary>
    public string Text { get; private set; }

    /// <summary>
    /// ボタンのリンク記述情報リスト
    /// </summary>
    public List<ButtonLinkInfo> ButtonInfoList { get; private set; }

    /// <summary>
    /// ボタンのリンクを持つかどうか
    /// </summary>
    public bool HasButtonInfoList
    {
      get
      {
        // Also guards against null, though Parse always assigns a list.
        return this.ButtonInfoList != null && this.ButtonInfoList.Count > 0;
      }
    }

    /// <summary>
    /// extra
    /// </summary>
    public JSONNode Extra { get; private set; }

    /// <summary>
    /// インスタンス定義コマンドのJSONをパース
    /// </summary>
    /// <param name="node">JSONデータ</param>
    private void Parse(JSONNode node)
    {
      // UNKNOWN is passed as the fallback value for each enum.
      this.Type = ParseEnum<ResultMessageType>(node, "type", ResultMessageType.UNKNOWN);
      this.Status = ParseEnum<ResultMessageStatus>(node, "status", ResultMessageStatus.UNKNOWN);

      // string.Empty is passed as the fallback for both text fields.
      this.Title = ParseJSONValue(node, "title", string.Empty);
      this.Text = ParseJSONValue(node, "text", string.Empty);

      // The list is created before the key check, so it is never null and HasButtonInfoList is
      // false when no buttons exist.
      this.ButtonInfoList = new List<ButtonLinkInfo>();
      if (ValidateJSONValue(node, "button"))
      {
        var buttonListJson = node["button"].AsArray;

        // Each array entry becomes one ButtonLinkInfo, in array order.
        for (var i = 0; i < buttonListJson.Count; i++)
        {
          this.ButtonInfoList.Add(new ButtonLinkInfo(buttonListJson[i]));
        }
      }
    }
  }
}
