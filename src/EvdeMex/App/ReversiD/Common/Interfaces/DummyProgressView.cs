/*
 * Stands in for a progress view that draws nothing: it only stores the progress value and fires
 * the completion callback.
 */
namespace EvdeMex.App.ReversiD.Common.Interfaces
{
  using System;
  using pumpkin.display;

  /// <summary>
  /// ダミープログレスビュー
  /// </summary>
  public class DummyProgressView : DisplayObject, IProgressView, IDestroyable
  {
    public DummyProgressView()
    {
      progress = 0f;
    }

    /// <summary>
    /// 進捗割合（0.0 - 1.0）
    /// </summary>
    public float Progress
    {
      get
      {
        return progress;
      }
      set
      {
        progress = value;

        // The callback fires only on an exact 1f, and again on every later assignment of 1f.
        if (progress == 1f && onCompleteEnd != null)
        {
          this.onCompleteEnd(this);
        }
      }
    }

    /// <summary>
    /// 完了時のコールバック
    /// </summary>
    public Action<IProgressView> onCompleteEnd { get; set; }

    /// <summary>
    /// 表示する（ダミーのため何もしない）
    /// </summary>
    /// <param name="target_mc">プログレスバー表示先</param>
    public void ShowAt(DisplayObjectContainer target_mc)
    {
    }

    public void Destroy()
    {
    }

    private float progress;
  }
}
