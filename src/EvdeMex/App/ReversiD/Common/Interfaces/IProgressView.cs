namespace EvdeMex.App.ReversiD.Common.Interfaces
{
  using System;
  using pumpkin.display;

  /// <summary>
  /// 進捗を表示するビュー
  /// </summary>
  public interface IProgressView
  {
    /// <summary>
    /// 進捗割合（0.0 - 1.0）
    /// </summary>
    float Progress { get; set; }

    /// <summary>
    /// 完了時のコールバック
    /// </summary>
    Action<IProgressView> onCompleteEnd { get; set; }

    /// <summary>
    /// 表示の高さ
    /// </summary>
    float height { get; }

    void ShowAt(DisplayObjectContainer target_mc);

    void Destroy();
  }
}
