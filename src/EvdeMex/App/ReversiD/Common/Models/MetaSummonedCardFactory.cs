/*
 * Builds summoned cards by handing their JSON straight to ImmutableCardModel.InitializeWithJSON,
 * so every summoned card comes back as the read-only model type.
 */
namespace EvdeMex.App.ReversiD.Common.Models
{
  using EvdeMex.App.ReversiD.Common.Essentials;
  using EvdeMex.App.ReversiD.Common.Interfaces;
  using SimpleJSON;

  /// <summary>
  /// 召喚カードインスタンス生成クラス
  /// </summary>
  public class MetaSummonedCardFactory : ISummonedCardFactory
  {
    /// <summary>
    /// カードクラスを作成する
    /// </summary>
    /// <param name="summonJson">カードクラスに展開するデータ</param>
    /// <returns>カードクラス</returns>
    public ICard Create(JSONNode summonJson)
    {
      return ImmutableCardModel.InitializeWithJSON(summonJson);
    }
  }
}
