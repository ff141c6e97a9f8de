/*
 * Loads a timing table once and wraps battle presentation routines so each records its stage code
 * in CurrentAt and runs for a long or short time picked from the battle state. Initialize reads
 * the "Jsons/animation" resource into Data, keyed by each row's "at" value. AttachEndTime reads
 * Data, so Initialize must run first. From the row, the rich-effect setting and the
 * RoutingVisitor's turn and skill flags, it picks a time and gives it to the routine's EndTime.
 * Serialize writes the table back out as a JSON array.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Bridge;
using SimpleJSON;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public class AnimationData
    {

	    /// <summary>
	    /// An empty constructor, so rows are filled through the property setters.
	    /// </summary>
	    public AnimationData()
	    {

	    }
	    public string At { get; set; }
	    
	    public float Time_long { get; set; }

	    public float Time_short {get; set;}

	    public string Comment {get; set;}

        public bool HasShort {get; set;}

        public JSONClass ToJSON()
        {
            JSONClass data = new JSONClass();
            data["at"] = At;
            data["long"].AsFloat = Time_long;
            // A row read without a "short" key keeps HasShort false, so the key is left out here
            // too.
            if(HasShort)
            {
                data["short"].AsFloat = Time_short;
            }
            data["comment"] = Comment;
            return data;
        }
    }

    public static class BattleAnimationScheduler
    {
	    public static Dictionary<string, AnimationData> Data { get; private set; }

        public static bool WithRichEffect { get; set; }

        public static string CurrentAt {get; private set;}

        public static void Initialize()
        {
            WithRichEffect = MainBattleBridge.GetSettingBattleEffect();
            CurrentAt = string.Empty;
            // Data is loaded only once per run. Later calls only refresh WithRichEffect and clear
            // CurrentAt.
            if(Data == null)
            {
                var json = Resources.Load("Jsons/animation") as TextAsset;
                var table = json == null || string.IsNullOrEmpty(json.text) ? null : JSON.Parse(json.text);
                if(table == null)
                {
                    // Without the timing table every presentation keeps its own length
                    // (AttachEndTime leaves a routine whose "at" has no row unchanged).
                    Debug.LogWarning("animation json's not found: the presentations run untimed.");
                    Data = new Dictionary<string, AnimationData>();
                    return;
                }

                // ToDictionary throws if two rows share the same "at" value.
                Data = table.Childs
                .Select(node =>
                {
                    var item = new AnimationData();
                    var hasShort = node["short"] != null;
                    item.HasShort = hasShort;
                    item.At = node["at"].Value;
                    item.Time_long = node["long"].AsFloat;
                    if(hasShort)
                    {
                        item.Time_short = node["short"].AsFloat;
                    }
                    item.Comment = node["comment"].Value;
                    return item;
                })
                .ToDictionary(
                    adata => adata.At,
                    adata => adata);
            }
        }

        public static string Serialize()
        {
            var jarray = new JSONArray();
            Data.Values.ToList().ForEach(data=>jarray.Add(data.ToJSON()));
            return jarray.ToString();
        }

        public static IEnumerator AttachEndTime(string at, IEnumerator i, bool noSkill, RoutingVisitor visitor)
        {
            Routine2 r = i as Routine2;
            // Enumerators that are not Routine2 come back unchanged, and CurrentAt is not set for
            // them.
            if (r == null) return i;

            // "END" is never timed, even when it has a row, but it still sets CurrentAt.
            if (at == "END")
            {
                return Routine2.Parallel(
                    Routine2.Func(()=>CurrentAt = at),r);
            }

            // A stage with no row keeps its own length and does not update CurrentAt.
            if (!Data.ContainsKey(at)) return r;

            var target = Data[at];
            // Short timing applies when rich effects are off, on the opponent's turn, or with
            // noSkill. For example, with effects on and the player's turn, a noSkill call gives
            // Time_short for "4A" but Time_long for "3D", because the "3D" rule below ignores
            // noSkill.
            var isShort = (!WithRichEffect || !visitor.IsPlayersTurn || noSkill);
            if (at == "3D")
            {
                isShort = (!WithRichEffect || !visitor.IsPlayersTurn);
            }
            // The short time is used only if the row has one. Otherwise the long time is used even
            // in the short case.
            float time = isShort && target.HasShort
                ? target.Time_short
                : target.Time_long;
            if (at == "3H" && visitor.Invoke_3H_Reason == Reason.HAS_CELL_SAVOID)
            {
                time = 0.5f;
            }
            if (at == "4A" && isShort)
            {
                time = 0.01f;
            }
            if (at == "4B" && isShort && noSkill)
            {
                return Routine2.Parallel(
                    Routine2.Func(()=>CurrentAt = at),r); ;
            }
            if (at == "5A" && visitor.ShootEnd)
            {
                return Routine2.Parallel(
                    Routine2.Func(()=>CurrentAt = at),r);
            }

            // A placed skill trap on the opponent's turn lengthens "3D" by 0.3 (a long time of 1.2
            // becomes 1.5) and cuts "4B" and "4C" to 0.01.
            if (visitor.IsPlacedSkillTrap && !visitor.IsPlayersTurn)
            {
                if (at == "3D")
                {
                    time = time + 0.3f;
                }
                else if (at == "4B" || at == "4C")
                {
                    time = 0.01f;
                }
            }

            // This runs after the trap rule, so a buff skill that can still be invoked raises "4C"
            // from 0.01 to 0.1.
            if (at == "4C" && IsSKillBuff(visitor.Invoked_4C) && visitor.CanInvokePlacedSkill)
            {
                time = 0.1f;
            }

            if (at == "4E" && IsComboBuff(visitor))
            {
                time = 0.1f;
            }

            // A zero time returns the routine without EndTime, so it keeps its own length.
            if (ReversidUtils.IsEqualsDouble(time, 0))
            {
                return Routine2.Parallel(
                    Routine2.Func(()=>CurrentAt = at),r);
            }
            return Routine2.Parallel(
                    Routine2.Func(()=>CurrentAt = at), r.EndTime(time));
        }

        private static bool IsComboBuff(RoutingVisitor visitor)
        {
            // Only the last invoked combo decides.
            return HasCombo(visitor) && IsSKillBuff(visitor.Invoked_Combos.Last());
        }

        private static bool IsSKillBuff(ISkill skill)
        {
            if (skill == null) return false;

            // ClockBombDef is excluded before its type is checked, even if that type is a buff.
            if(skill.SkillDef is ClockBombDef)
            {
                // タイムボムだけスルー
                return false;
            }
            return
                skill.Type == SkillType.BUFF
                || skill.Type == SkillType.PENETRATE
                || skill.Type == SkillType.EXPAND_HP;
        }

        private static bool HasCombo(RoutingVisitor visitor)
        {
            return visitor.Invoked_Combos != null && visitor.Invoked_Combos.Count > 0; 
        }
    }
}
