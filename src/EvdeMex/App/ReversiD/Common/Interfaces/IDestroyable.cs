namespace EvdeMex.App.ReversiD.Common.Interfaces
{
  /// <summary>
  /// 破棄できる表示物
  /// </summary>
  public interface IDestroyable
  {
    void Destroy();
  }
}
