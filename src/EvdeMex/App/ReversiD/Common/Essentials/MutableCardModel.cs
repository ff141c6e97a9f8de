/*
 * Wraps the read-only card model with writable stat, flag, ID, evolution, busy, timestamp and cost
 * properties, each of which reads and writes the same base storage, so a change made here is
 * visible through the base getters. It can be built from JSON or copied from any
 * ImmutableCardModel, adds a boolean view over the protected flag, and extends equality to compare
 * ATK and HP before deferring to the base comparison.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
  using System;
  using EvdeMex.App.ReversiD.Battles.Core.Skills;
  using EvdeMex.App.ReversiD.Common.Interfaces;
  using SimpleJSON;

  /// <summary>
  /// 可変なカードモデル
  /// </summary>
  public class MutableCardModel : ImmutableCardModel
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public MutableCardModel()
    {
    }

    /// <summary>
    /// 引数付コンストラクタジェイソン版
    /// </summary>
    /// <param name="json">JSON</param>
    public MutableCardModel(JSONNode json)
        : base(json)
    {
      // Reads the ATK and HP that the base constructor parsed and writes them back through the
      // setters below, leaving the values unchanged.
      this.ATK = base.ATK;
      this.HP = base.HP;
    }

    /// <summary>
    /// 引数付コンストラクタコピー版
    /// </summary>
    /// <param name="other">コピー元</param>
    public MutableCardModel(ImmutableCardModel other)
        : base(other)
    {
      this.ATK = base.ATK;
      this.HP = base.HP;
    }

    /// <summary>
    /// ATK
    /// </summary>
    public new int ATK
    {
      get
      {
        return base.ATK;
      }

      // Because the property is declared with new, this setter is reachable only through a
      // reference typed as MutableCardModel; code holding the card as ImmutableCardModel binds to
      // the base member.
      set
      {
        base.ATK = value;
      }
    }

    /// <summary>
    /// HP
    /// </summary>
    public new int HP
    {
      get
      {
        return base.HP;
      }

      set
      {
        base.HP = value;
      }
    }

    /// <summary>
    /// レベル
    /// </summary>
    public new int Level
    {
      get
      {
        return base.Level;
      }

      set
      {
        base.Level = value;
      }
    }

    /// <summary>
    /// カードのフラグ
    /// </summary>
    public new CardFlag Flag
    {
      get
      {
        return base.Flag;
      }

      set
      {
        base.Flag = value;
      }
    }

    /// <summary>
    /// ユニークID
    /// </summary>
    public new string UqId
    {
      get
      {
        return base.UqId;
      }

      set
      {
        base.UqId = value;
      }
    }

    /// <summary>
    /// 代わりにやられられるかどうか
    /// </summary>
    public bool IsProtected
    {
      get
      {
        // True only when Flag is exactly PROTECTED; any other flag value reads as false.
        return this.Flag == CardFlag.PROTECTED;
      }

      set
      {
        // Assigning false sets NONE, which overwrites any other flag value too, not just
        // PROTECTED.
        this.Flag = value ? CardFlag.PROTECTED : CardFlag.NONE;
      }
    }

    /// <summary>
    /// 進化可否
    /// </summary>
    public new EvolutionType CanEvolutionType
    {
      get
      {
        return base.CanEvolutionType;
      }

      set
      {
        base.CanEvolutionType = value;
      }
    }

    /// <summary>
    /// ビジーかどうか
    /// </summary>
    public new bool IsBusy
    {
      get
      {
        return base.IsBusy;
      }

      set
      {
        base.IsBusy = value;
      }
    }

    /// <summary>
    /// 取得した日時Timestamp
    /// </summary>
    public new double GetTime
    {
      get
      {
        return base.GetTime;
      }

      set
      {
        base.GetTime = value;
      }
    }

    /// <summary>
    /// コスト
    /// </summary>
    public new int Cost
    {
      get
      {
        return base.Cost;
      }

      set
      {
        base.Cost = value;
      }
    }

    /// <summary>
    /// スキルの詳細を解析する
    /// 修飾子が入っているので仮のデータから解析する必要がある
    /// </summary>
    /// <param name="json">スキルの詳細データ</param>
    public void ParseSkillDetail(JSONNode json)
    {
      this.ParseSkills(json);
    }

    /// <summary>
    /// ハッシュコードを取得する
    /// </summary>
    /// <returns>ハッシュコード</returns>
    public override int GetHashCode()
    {
      // The hash comes from the base alone, so ATK and HP changes do not alter it; cards equal
      // under Equals below still share a hash as long as base.Equals and base.GetHashCode agree.
      return base.GetHashCode();
    }

    /// <summary>
    /// 等価性を判定する
    /// </summary>
    /// <param name="obj">比較対象</param>
    /// <returns>等価ならtrue</returns>
    public override bool Equals(System.Object obj)
    {
      if (obj == null)
      {
        return false;
      }

      // The as cast means a plain ImmutableCardModel never equals a MutableCardModel here, even
      // with identical data.
      MutableCardModel other = obj as MutableCardModel;
      if (other == null)
      {
        return false;
      }

      return other.ATK == this.ATK && other.HP == this.HP && base.Equals(other);
    }
  }
}
