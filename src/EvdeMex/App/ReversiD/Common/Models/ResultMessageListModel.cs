/*
 * Parses a result-message response into an ordered list of message models plus four optional
 * results: cup, class match season, one-match list and custom battle. The constructor runs the
 * parse once; afterwards the list can be read by index, enumerated or filtered by type, and each
 * optional result stays null unless its key passed ValidateJSONValue. Subclasses can override
 * CreateModel to produce their own message type.
 */
namespace EvdeMex.App.ReversiD.Common.Models
{
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using EvdeMex.App.ReversiD.Common.Essentials;
  using EvdeMex.App.ReversiD.Main.Models;
  using SimpleJSON;

  /// <summary>
  /// 結果メッセージリストモデルクラス
  /// </summary>
  public class ResultMessageListModel : AppModel, IEnumerable
  {
    /// <summary>
    /// データリスト
    /// </summary>
    protected List<ResultMessageModel> mList;

    /// <summary>
    /// コンストラクカ
    /// </summary>
    /// <param name="node">JSONデータ</param>
    public ResultMessageListModel(JSONNode node)
    {
      this.Parse(node);
    }

    /// <summary>
    /// メッセージが一件もないか
    /// </summary>
    public bool IsEmptyMessage
    {
      get
      {
        // A cup result alone, with zero messages, already makes this false; it is true only when
        // all five checks hold.
        return this.MessageCount == 0 && this.CupResult == null && this.BWMatchResultList == null && this.ClassMatchLastSeasonResult == null && this.CustomBattleResultList == null;
      }
    }

    /// <summary>
    /// メッセージカウント
    /// </summary>
    public int MessageCount
    {
      // mList is never null once constructed, because Parse creates it before its null check.
      get { return mList.Count; }
    }

    /// <summary>
    /// カップ予選結果
    /// </summary>
    public CupResultModel CupResult { get; private set; }

    /// <summary>
    /// クラスマッチ昇降格結果
    /// </summary>
    public ImmutableClassMatchLastSeasonResultModel ClassMatchLastSeasonResult { get; private set; }

    /// <summary>
    /// バトルワンマッチ結果
    /// </summary>
    public ImmutableBWMatchResultListModel BWMatchResultList { get; private set; }

    /// <summary>
    /// カスタムバトル結果
    /// </summary>
    public ImmutableCustomBattleResultListModel CustomBattleResultList { get; private set; }

    /// <summary>
    /// 要素取得
    /// </summary>
    /// <param name="index">インデックス</param>
    /// <returns>指定の要素</returns>
    public ResultMessageModel this[int index]
    {
      // Out-of-range indexes throw as List does.
      get { return mList[index]; }
    }

    /// <summary>
    /// 列挙子を取得する
    /// </summary>
    /// <returns>列挙子</returns>
    public IEnumerator GetEnumerator()
    {
      // The enumerator is non-generic, so foreach over this model yields object unless the loop
      // variable is typed.
      return new ListEnumerator<ResultMessageModel>(mList);
    }

    /// <summary>
    /// 特定のメッセージリストを取得する
    /// </summary>
    /// <param name="messageType">メッセージタイプ</param>
    /// <returns>該当するメッセージのリスト</returns>
    public List<ResultMessageModel> GetMessageList(ResultMessageType messageType)
    {
      // Returns a new list in the original order, empty when nothing matches.
      return this.mList.Where(message => message.Type == messageType).ToList();
    }

    /// <summary>
    /// モデルを作成する
    /// </summary>
    /// <param name="node">jsonデータ</param>
    /// <returns>モデルインスタンス</returns>
    protected virtual ResultMessageModel CreateModel(JSONNode node)
    {
      // Called while the base constructor runs, so an override executes before the subclass's own
      // constructor body and cannot rely on fields that body assigns.
      return new ResultMessageModel(node);
    }

    /// <summary>
    /// インスタンス定義コマンドのJSONをパース
    /// </summary>
    /// <param name="node">JSONデータ</param>
    private void Parse(JSONNode node)
    {
      // Created first so a null node still yields an empty list with MessageCount 0 and the
      // optional results left null.
      this.mList = new List<ResultMessageModel>();

      if (node == null)
      {
        return;
      }

      var list = node["message"].AsArray;
      // Messages keep the JSON array order, which the indexer and GetMessageList preserve.
      foreach (JSONNode dataObject in list)
      {
        ResultMessageModel model = this.CreateModel(dataObject);
        this.mList.Add(model);
      }

      this.ParseCupResult(node);

      this.ParseClassMatchResult(node);

      this.ParseBWMatchResultList(node);

      this.ParseCustomBattleResultList(node);
    }

    private void ParseCupResult(JSONNode node)
    {
      if (node == null)
      {
        return;
      }

      // When the key fails validation the property keeps its null default, which IsEmptyMessage
      // reads as absent.
      if (ValidateJSONValue(node, "cup_result"))
      {
        this.CupResult = new CupResultModel(node["cup_result"]);
      }
    }

    private void ParseClassMatchResult(JSONNode node)
    {
      if (node == null)
      {
        return;
      }

      if (ValidateJSONValue(node, "class_match_last_season_result"))
      {
        this.ClassMatchLastSeasonResult = new ImmutableClassMatchLastSeasonResultModel(node["class_match_last_season_result"]);
      }
    }

    private void ParseBWMatchResultList(JSONNode node)
    {
      if (node == null)
      {
        return;
      }

      if (ValidateJSONValue(node, "bwmatch_result"))
      {
        this.BWMatchResultList = new ImmutableBWMatchResultListModel(node["bwmatch_result"]);
      }
    }

    private void ParseCustomBattleResultList(JSONNode node)
    {
      if (node == null)
      {
        return;
      }

      if (ValidateJSONValue(node, "custom_battle_result"))
      {
        this.CustomBattleResultList = new ImmutableCustomBattleResultListModel(node["custom_battle_result"]);
      }
    }
  }
}
