/*
 * Keeps a static registry of modifiers, each tied to a type string and a variable path, and
 * applies them to skill parameter JSON in place so that a matching value becomes value times Mlt
 * plus Add. Initialize clears all state and loads the modifiers, from server JSON or a copied
 * list; InjectSilverBullet then walks each card's two skills, plus the two skills of any card a
 * SUMMON skill carries, and records every modified skill so HasSilverBullet can report it later.
 * Injection changes the JSON itself, so running it again on the same cards scales the values
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Common.Essentials
{
  public static class SilverBulletRegistry
  {
    private static List<SilverBullet> _silverBullets = new List<SilverBullet>();
    private static List<ISkillDef> _effectedSkills = new List<ISkillDef>();

    public static List<SilverBullet> CreateList(JSONArray def)
    {
      var ret = new List<SilverBullet>();
      if (def == null)
      {
        return ret;
      }

      // Any exception while mapping leaves ret as the empty list created above, so a malformed
      // entry discards the whole definition.
      try
      {
        // The regex drops the braces, turning {a.b} into a.b; var_add is truncated to int, so 2.7
        // adds 2.
        ret = def.Childs.Select(data => new SilverBullet{
          Type = data["effect_id"].Value,
          VariableName = new Regex("\\{(.*)\\}").Replace(data["var"].Value, "$1"),
          Add = (int)data["var_add"].AsFloat,
          Mlt = (decimal)data["var_pow"].AsFloat
        }).ToList();
      }
      catch (Exception) { }

      return ret;
    }

    public static bool IsRegisterSilverBullet(ICard card)
    {

      if (_silverBullets == null || card == null) return false;
      // Either card skill may be null; a missing skill never matches.
      return _silverBullets.Any(silverBullet =>
        (card.Skill_Primary != null && silverBullet.Type == card.Skill_Primary.SilverBulletType)||
        (card.Skill_Secondary != null && silverBullet.Type == card.Skill_Secondary.SilverBulletType)
      );
    }

    public static void Initialize(JSONArray def)
    {
      Reset();
      _silverBullets = CreateList(def);
    }

    public static void Initialize(List<SilverBullet> list)
    {
      Reset();
      if (list == null) return;
      // ToList stores a separate list, so later edits to the caller's list do not reach the
      // registry.
      _silverBullets = list.ToList();
    }

    public static void Reset()
    {
      _silverBullets.Clear();
      _effectedSkills.Clear();
    }

    public static bool HasSilverBullet(ICard card)
    {
      return _effectedSkills.Contains(card.Skill_Primary) || _effectedSkills.Contains(card.Skill_Secondary);
    }

    public static void InjectSilverBullet(List<ICard> cards)
    {
      if (cards == null)
      {
        return;
      }
      cards.ForEach(card => {
        ProcessInject(card.Skill_Primary);
        ProcessInject(card.Skill_Secondary);
        ProcessInject_Summon(card.Skill_Primary);
        ProcessInject_Summon(card.Skill_Secondary);
      });
    }

    private static void ProcessInject(ISkillDef skill)
    {
      if (skill == null)
      {
        return;
      }

      SilverBullet[] silverBullets;
			if (TryToSetSilverBullet(skill.SilverBulletType, out silverBullets))
      {
        _InjectSilverBullet(silverBullets, skill);
      }
    }

    private static void ProcessInject_Summon(ISkillDef skill)
    {
      if (skill == null)
      {
        return;
      }

      // Only SUMMON skills are followed, and only one level: skills of the summoned card are
      // injected but their own summons are not.
      if (skill.Type != SkillType.SUMMON)
      {
        return;
      }

      var card = skill.Summon;
      if (card == null)
      {
        return;
      }

      ProcessInject(card.Skill_Primary);
      ProcessInject(card.Skill_Secondary);
    }

    public static bool TryToSetSilverBullet(string silverBulletType, out SilverBullet[] slverBullets)
    {
      // Returns an empty array, never null, when no modifier has the type, so callers can read
      // Length or enumerate without a check.
      slverBullets = _silverBullets
        .Where(s => s.Type == silverBulletType)
        .ToArray();

      return slverBullets.Length > 0;
    }

    private static void _InjectSilverBullet(SilverBullet[] silverBullets, ISkillDef skill)
    {
      silverBullets.ToList().ForEach(silverBullet => {
        var rootField = silverBullet.VariableName;
        InjectInternal(silverBullet, skill.Id, skill.SilverBulletType, skill.Param, rootField);
        if (skill.MaxParam != null && skill.MaxParam["max_value"] != null)
        {
          var maxParam = new JSONClass();
          maxParam["var"] = skill.MaxParam["max_value"];
          InjectInternal(silverBullet, skill.Id, skill.SilverBulletType, maxParam, rootField);
        }

        // The skill is added once per matching modifier, so two modifiers of one type add it
        // twice.
        _effectedSkills.Add(skill);
      });
    }

    private static void InjectInternal(SilverBullet silverBullet, string skillId, string silverBulletType, JSONNode param, string variableName)
    {
      if (param == null)
      {
        return;
      }

      var node = SkillParamParser.ExtractJsonNode(variableName, param);
      if (node == null)
      {
        return;
      }

      // Computed in decimal and stored back as float: a value of 10 with Mlt 1.5 and Add 2 becomes
      // 17.
      node.AsFloat = (float)((decimal)node.AsFloat * silverBullet.Mlt + silverBullet.Add);
    }
  }
}
