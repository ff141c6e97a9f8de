/*
 * Turns a skill's description template into display text by replacing each {name} or [symbol]
 * placeholder with a value read from the skill's parameter JSON and formatted by kind: integers,
 * decimals, or fixed wording for tribes, targets, ranges, comparisons, cells and picks. Values
 * whose name ends a registered modifier path are wrapped in a colored font tag, so the registry's
 * state at the time of the call decides the highlighting. GenerateMaxText runs the replacement
 * twice, MaxParam first and then Param for whatever remains.
 */
namespace EvdeMex.App.ReversiD.Common.Models
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text.RegularExpressions;
  using EvdeMex.App.ReversiD.Common.Essentials;
  using EvdeMex.App.ReversiD.Common.Interfaces;
  using SimpleJSON;

  /// <summary>
  /// スキルの説明文を生成するヘルパー。
  /// </summary>
  public class SkillDescription
  {
    /// <summary>
    /// Used as the color attribute of the font tag around modified values.
    /// </summary>
    private static readonly string SILVER_BULLET_COLOR = "#9cff00";

    public static string GenerateMaxText(ISkillDef skillDef)
    {
      // Without MaxParam the result matches a single pass over Param.
      if (skillDef.MaxParam == null)
      {
        return GenerateCompText(skillDef);
      }

      // The inner pass fills every placeholder found in MaxParam; those are gone from the text, so
      // the outer pass with Param fills only the rest. If both hold per, the MaxParam value is
      // shown.
      return GenerateCompText(
        GenerateCompText(skillDef.Description, skillDef.MaxParam, skillDef.SilverBulletType),
        skillDef.Param,
        skillDef.SilverBulletType);
    }

    public static string GenerateCompText(ISkillDef skillDef)
    {
      return GenerateCompText(skillDef.Description, skillDef.Param, skillDef.SilverBulletType);
    }

    /// <summary>
    /// 完全なるスキルの説明文を取得する
    /// </summary>
    /// <param name="desc">スキルテキスト</param>
    /// <param name="param">スキルパラメータ</param>
    /// <returns>完全なスキルの説明文</returns>
    private static string GenerateCompText(string desc, JSONNode param, string silverBulletType)
    {
      // Null or empty templates return string.Empty; param must be non-null once the template has
      // a placeholder, since param.Childs is read for each match.
      if (string.IsNullOrEmpty(desc))
      {
        return string.Empty;
      }

      // Group 2 is the name between an opening { or [ and the nearest closing } or ]; the lazy
      // match splits {a} and {b} into a and b, and the brackets need not pair, so {a] also
      // matches.
      MatchCollection mc = Regex.Matches(desc, "(\\{|\\[)(.+?)(\\}|\\])");
      foreach(Match m in mc) 
      {
        Group _group = m.Groups[2];
        string variable = _group.Value;

        SilverBullet[] silverBullets;
        // The return value is ignored: with no registered type the array is empty and the flag
        // below is false.
        SilverBulletRegistry.TryToSetSilverBullet(silverBulletType, out silverBullets);
        // Only the last dot segment of a modifier's path is compared, so a path stats.per
        // highlights every {per} placeholder.
        var isRegisterSilverBullet = silverBullets.Select(silverBullet => silverBullet.VariableName).Where(variableName => !string.IsNullOrEmpty(variableName)).Any(variableName => variableName.Split('.').Last() == variable);

        // Searches two levels only: the first direct child of param that has the name itself or in
        // one of its own children.
        JSONNode vNode = param.Childs.FirstOrDefault(child => child[variable] != null || child.Childs.Any(c => c[variable] != null));
        if (vNode == null)
        {
          // An unmatched placeholder stays in the text as written.
          continue;
        }

        if (vNode[variable] == null)
        {
          vNode = vNode.Childs.FirstOrDefault(child => child[variable] != null);
        }
        
        // Only symbol is rebuilt with square brackets; any other bracket pairing, such as [per] or
        // {symbol}, has no exact match, so Replace leaves it untouched.
        var str = variable == "symbol" ? "[" + variable + "]" : "{" + variable + "}";
        // Replace swaps every occurrence at once, so a name that appears twice is filled on its
        // first match and the second match finds nothing left to replace.
        desc = desc.Replace(str, isRegisterSilverBullet ? string.Format("<font color={0}>{1}</font>", SILVER_BULLET_COLOR, GetVariableStr(vNode, variable)) : GetVariableStr(vNode, variable));
      }

      return desc;
    }

    /// <summary>
    /// 特定のJSONノードの要素の変数を描画用テキストへ変換する
    /// </summary>
    /// <param name="json">JSON</param>
    /// <param name="variable">置き換えの要素</param>
    /// <returns>再定義した変数</returns>
    private static string GetVariableStr(JSONNode json, string variable)
    {
      string realVariable;
      // The part from @ onward is dropped only to pick the format; the JSON is still read with the
      // full name, so per@2 is formatted as per from json["per@2"].
      if (variable.Contains('@'))
      {
        realVariable = variable.Remove(variable.IndexOf('@'));
      }
      else
      {
        realVariable = variable;
      }

      switch (realVariable)
      {
        case "absl":
        case "absl_cond":
        case "piece":
        case "piece_cond":
        case "flip":
        case "append":
        case "turn":
        case "sacrifice_absl":
        case "flip_cond":
        {
          var f = Math.Truncate(json[variable].AsFloat);
          // Truncates toward zero, then the three-part format prints positives as integers and
          // both zero and negatives as 0: 3.9 gives 3, and -2.7 gives 0.
          return f.ToString("#;\\0;\\0");
        }

        case "piece_long":
        {
          var f = (int)Math.Truncate(json[variable].AsFloat);
          // -1 maps to a fixed word; other values are inserted into the count template, 3 giving
          // 亂數3枚.
          return f == -1 ? "所有" : string.Format("亂數{0}枚", f);
        }

        case "piece_long2":
        {
          var f = (int)Math.Truncate(json[variable].AsFloat);
          // Formatted exactly as piece_long.
          return f == -1 ? "所有" : string.Format("亂數{0}枚", f);
        }

        case "per":
        case "per_cond":
        case "perdown_min":
        case "perdown_max":
        case "mlt":
        case "mlt_max_fx":
        case "mlt_min":
        case "mlt_max":
        case "gain_base":
        case "gain_delta":
        case "gain_max":
        case "mlt_toggle_on":
        case "mlt_toggle_off":
        case "sacrifice_per":
        {
          var f = json[variable].AsFloat;
          // Keeps up to two decimals and prints zero and negatives as 0: 1.256 gives 1.26, 0.5
          // gives 0.5, -0.3 gives 0.
          return f.ToString("0.##;\\0;\\0");
        }

        case "tribe":
        case "tribe_filter":
        case "tribe_cond":
        case "target_tribe":
        case "tribe_fx":
        case "pen_fx":
        {
          // Unknown tribe names give an empty string, as do the other mappers below except the
          // pick mapper.
          return VariableToTribe(json[variable].Value);
        }

        case "target":
        case "target_cond":
        case "target_fx":
        case "turn_cond":
        {
          return VariableToTarget(json[variable].Value);
        }

        case "range":
        case "range_cond":
        {
          return VariableToRange(json[variable].Value);
        }

        case "compare":
        {
          return VariableToCompare(json[variable].Value);
        }

        case "symbol":
        {
          // Read as an array, so the value is expected to be a JSON list of symbol keys.
          return VariableToSymbol(json[variable].AsArray);
        }

        case "bsindex_fx":
        {
          // The float is truncated to int before matching; indexes outside -1 to 3 give an empty
          // string.
          return VariableToBackStageTarget((int)json[variable].AsFloat);
        }

        case "atk_minmax_fx":
        {
          return VariableToBackStageATK(json[variable].Value);
        }

        case "cell_from":
        {
          return VariableToCellFrom(json[variable].Value);
        }

        case "cell_to":
        {
          return VariableToCellTo(json[variable].Value);
        }

        case "pick":
        {
          return VariableToPickRange(json[variable].Value);
        }

        case "cursedPickMode":
        {
          return VariableToCursedPickMode(json[variable].Value);
        }
      }

      // Any name not listed above is shown as its raw string value.
      return json[variable].Value;
    }

    /// <summary>
    /// 種族の変数を文字列に
    /// </summary>
    /// <param name="tribe">種族</param>
    /// <returns>文字列</returns>
    private static string VariableToTribe(string tribe)
    {
      switch (tribe)
      {
        case "god":
          return "神";
        case "demon":
          return "魔";
        case "dragon":
          return "龍";
        case "all":
          return "任意";
      }

      return String.Empty;
    }

    /// <summary>
    /// ターゲットの変数を文字列に
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <returns>文字列</returns>
    private static string VariableToTarget(string target)
    {
      switch (target)
      {
        case "self":
          return "自己";
        case "opponent":
        case "enemy":
          return "敵方";
        case "both":
          return "自己、敵方雙方";
      }

      return String.Empty;
    }

    /// <summary>
    /// レンジの変数を文字列にする
    /// </summary>
    /// <param name="range">レンジ</param>
    /// <returns>文字列</returns>
    private static string VariableToRange(string range)
    {
      switch (range)
      {
        case "board":
          return "盤面";
        case "backstage":
          return "手上的棋";
        case "deck":
          return "棋庫";
      }

      return String.Empty;
    }

    /// <summary>
    /// 比較演算子を文字列に
    /// </summary>
    /// <param name="compare">比較演算子</param>
    /// <returns>文字列</returns>
    private static string VariableToCompare(string compare)
    {
      switch (compare)
      {
        case ">=":
          return "以上";
        case "==":
          return "相等";
        case "<=":
          return "以下";
      }

      return String.Empty;
    }

    /// <summary>
    /// 棋庫番号を対象を文字列にする
    /// </summary>
    /// <param name="target">棋庫番号</param>
    /// <returns>文字列</returns>
    private static string VariableToBackStageTarget(int target)
    {
      switch (target)
      {
        case -1:
          return "所有的";
        case 0:
          return "最左邊的";
        case 1:
          return "左邊第二個";
        case 2:
          return "左邊第三個";
        case 3:
          return "最右邊的";
      }

      return String.Empty;
    }

    /// <summary>
    /// ATKを対象を文字列にする
    /// </summary>
    /// <param name="target">最小か最大か</param>
    /// <returns>文字列</returns>
    private static string VariableToBackStageATK(string target)
    {
      switch (target)
      {
        case "min":
          return "最小ATK的";
        case "max":
          return "最大ATK的";
      }

      return String.Empty;
    }

    /// <summary>
    /// シンボルの変数を文字列に
    /// </summary>
    /// <param name="symbols">シンボル</param>
    /// <returns>文字列</returns>
    private static string VariableToSymbol(JSONNode symbols)
    {
      if (symbols == null)
      {
        return String.Empty;
      }

      var items = symbols.Childs;
      var count = symbols.Count;

      if (count == 0)
      {
        return string.Empty;
      }
      if (count == 1)
      {
        return SymbolToString(items.ElementAt(0).Value);
      }

      // Two or more symbols are joined with ・, so a, b, c becomes a・b・c; Aggregate is safe here
      // because count is at least two.
      return items
        .Select(s => SymbolToString(s.Value))
        .Aggregate((a,b) => string.Format("{0}・{1}", a, b));
    }

    /// <summary>
    /// シンボルを文字列に
    /// </summary>
    /// <param name="symstr">シンボル</param>
    /// <returns>文字列</returns>
    private static string SymbolToString(string symstr)
    {
      if (StaticData.Instance.CardTypeString == null)
      {
        return string.Empty;
      }
      
      // A symbol missing from the table falls back to the text of its unknown entry.
      JSONNode tmpArray = StaticData.Instance.CardTypeString[symstr] == null ?
          StaticData.Instance.CardTypeString["unknown"]["text"] : StaticData.Instance.CardTypeString[symstr]["text"];
      return (string)tmpArray;
    }

    /// <summary>
    /// 対象セル（From)の変数を文字列に
    /// </summary>
    /// <param name="cell">対象セル（From)</param>
    /// <returns>文字列</returns>
    private static string VariableToCellFrom(string cell)
    {
      if (cell == null)
      {
        return String.Empty;
      }

      CellKind kind = new CellKind(cell);
      return kind.ToString();
    }

    /// <summary>
    /// 対象セル（To)の変数を文字列に
    /// </summary>
    /// <param name="cell">対象セル（To)</param>
    /// <returns>文字列</returns>
    private static string VariableToCellTo(string cell)
    {
      if (cell == null)
      {
        return String.Empty;
      }

      CellKind kind = new CellKind(cell);
      // Uses the CellKind wording for a destination cell, while VariableToCellFrom uses its plain
      // ToString.
      return kind.ToStringForCellTo();
    }

    /// <summary>
    /// 対象を文字列に
    /// </summary>
    /// <param name="pick">対象棋</param>
    /// <returns>文字列</returns>
    private static string VariableToPickRange(string pick)
    {
      if (pick == "board")
      {
        return "回合開始時盤面上的棋子、我方的非角色棋";
      }
      if (pick == "flip")
      {
        return "掀開";
      }

      // Any other pick value is returned unchanged rather than emptied.
      return pick;
    }

    /// <summary>
    /// 詛咒抽棋モード文字列に
    /// </summary>
    /// <param name="cursedPickMode">詛咒抽棋ならcursed</param>
    /// <returns>文字列</returns>
    private static string VariableToCursedPickMode(string cursedPickMode)
    {
      switch (cursedPickMode)
      {
        case "cursed":
          return "陷入詛咒狀態的";
        case "uncursed":
          return "無詛咒狀態的";
      }

      return String.Empty;
    }
  }
}
